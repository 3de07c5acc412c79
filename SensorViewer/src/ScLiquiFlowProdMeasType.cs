/*
 * Describes one LiquiFlow measurement channel by wrapping a ScLiquiFlowProdMeasureID that cannot
 * change after construction. It has four named values: linearized flow, raw flow ticks, linearized
 * Celsius temperature and raw temperature ticks. Each ProdMeasType query switches on the ID.
 * ToString returns a long bracketed name, AxisLable and LogHeader return shorter labels, and the
 * tooltips add detail. Equality and hashing use only the ID, and IsEqual accepts subclasses. An ID
 * outside the four named members throws from every switch.
 */
using System;
namespace SensorViewer
{
    /// <summary>
    /// Product Measurment Types for LiquiFlow.
    /// </summary>
    public class ScLiquiFlowProdMeasType : ProdMeasType, ICloneable
    {
        /// <summary>
        /// Assigned only in the constructors; it is the whole identity of the instance.
        /// </summary>
        private ScLiquiFlowProdMeasureID _ID;
        public ScLiquiFlowProdMeasureID ID
        {
            get
            {
                return _ID;
            }
        }

        /// <summary>
        /// Private, so callers must pass an ID or an instance to copy.
        /// </summary>
        private ScLiquiFlowProdMeasType()
        {
        }

        public ScLiquiFlowProdMeasType(ScLiquiFlowProdMeasureID aMeasureID)
        {
            _ID = aMeasureID;
        }

        /// <summary>
        /// Copy constructor used by Clone; it copies the one field, and a null argument throws.
        /// </summary>
        public ScLiquiFlowProdMeasType(ScLiquiFlowProdMeasType aScLiquiFlowProdMeasType)
        {
            _ID = aScLiquiFlowProdMeasType._ID;
        }

        public override object Clone()
        {
            return new ScLiquiFlowProdMeasType(this);
        }

        /// <summary>
        /// Subclass instances pass the as-cast and compare by ID; null and other types give false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            ScLiquiFlowProdMeasType casted = obj as ScLiquiFlowProdMeasType;
            if (casted == null)
                return false;
            return (this.ID.Equals(casted.ID));
        }

        /// <summary>
        /// Returns the ID's integer value, so the hash stays consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return Convert.ToInt32(_ID);
        }

        public override String ToString()
        {
            switch (ID)
            {
                case ScLiquiFlowProdMeasureID.FlowMeasLin: return "Flow [Linearized]";
                case ScLiquiFlowProdMeasureID.FlowMeasTickRaw: return "Flow [Raw Ticks]";
                case ScLiquiFlowProdMeasureID.TempMeasLinCelsius: return "Temperature [Linearized °C]";
                case ScLiquiFlowProdMeasureID.TempMeasTickRaw: return "Temperature [Raw Ticks]";
                default: throw new Exception("ScLiquiFlowProdMeasType.ToString: unknown enum value.");
            }
        }

        /// <summary>
        /// For linearized flow the axis reads "Flow Rate" while LogHeader writes "Flow"; the other
        /// three IDs have the same text in both methods.
        /// </summary>
        public override String AxisLable()
        {
            switch (ID)
            {
                case ScLiquiFlowProdMeasureID.FlowMeasLin: return "Flow Rate";
                case ScLiquiFlowProdMeasureID.FlowMeasTickRaw: return "Flow raw";
                case ScLiquiFlowProdMeasureID.TempMeasLinCelsius: return "Temperature lin";
                case ScLiquiFlowProdMeasureID.TempMeasTickRaw: return "Temperature raw";
                default: throw new Exception("ScLiquiFlowProdMeasType.ToString: unknown enum value.");
            }
        }

        public override String LogHeader()
        {
            switch (ID)
            {
                case ScLiquiFlowProdMeasureID.FlowMeasLin: return "Flow";
                case ScLiquiFlowProdMeasureID.FlowMeasTickRaw: return "Flow raw";
                case ScLiquiFlowProdMeasureID.TempMeasLinCelsius: return "Temperature lin";
                case ScLiquiFlowProdMeasureID.TempMeasTickRaw: return "Temperature raw";
                default: throw new Exception("ScLiquiFlowProdMeasType.ToString: unknown enum value.");
            }
        }

        /// <summary>
        /// Accepts the exact type or any subclass and then compares IDs; a null argument throws at
        /// GetType.
        /// </summary>
        public override bool IsEqual(ProdMeasType aProdMeasType)
        {
            if (aProdMeasType.GetType() != typeof(ScLiquiFlowProdMeasType) &&
                !aProdMeasType.GetType().IsSubclassOf(typeof(ScLiquiFlowProdMeasType)))
                return false;
            if (((ScLiquiFlowProdMeasType)aProdMeasType).ID != ID)
                return false;
            return true;
        }

        /// <summary>
        /// Linearized flow returns 3 decimals, Celsius temperature returns 2, and both raw tick
        /// counts return 0; for example, 24.567 °C is shown as 24.57.
        /// </summary>
        public override int GetNbrOfDecimals()
        {
            switch (ID)
            {
                case ScLiquiFlowProdMeasureID.FlowMeasLin: return 3;
                case ScLiquiFlowProdMeasureID.FlowMeasTickRaw: return 0;
                case ScLiquiFlowProdMeasureID.TempMeasLinCelsius: return 2;
                case ScLiquiFlowProdMeasureID.TempMeasTickRaw: return 0;
                default: throw new Exception("ScLiquiFlowProdMeasType.GetNbrOfDecimals: unknown enum value.");
            }
        }

        /// <summary>
        /// The \n characters break the tooltip into lines, giving three for linearized flow and two
        /// for temperature. An unknown ID throws instead of returning the base default.
        /// </summary>
        public override String GetToolTipString()
        {
            switch (ID)
            {
                case ScLiquiFlowProdMeasureID.FlowMeasLin: return "Linearized flow measurement\ncorrected by offset and scaling\nfactor.";
                case ScLiquiFlowProdMeasureID.FlowMeasTickRaw: return "Raw flow ticks.";
                case ScLiquiFlowProdMeasureID.TempMeasLinCelsius: return "Linearized temperature measurement\nin °C.";
                case ScLiquiFlowProdMeasureID.TempMeasTickRaw: return "Raw temperature ticks";
                default: throw new Exception("ScLiquiFlowProdMeasType.GetToolTipString: unknown enum value.");
            }
        }
    }
}
