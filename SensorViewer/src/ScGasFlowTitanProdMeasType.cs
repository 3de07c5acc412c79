/*
 * Describes one GasFlow Titan measurement channel as an immutable wrapper around a
 * ScGasFlowTitanProdMeasureID with four named values. These cover linearized flow, raw flow ticks,
 * linearized Kelvin temperature and raw temperature ticks. Every ProdMeasType query switches on
 * the ID. ToString returns a detailed name, while AxisLable and LogHeader share a shorter one.
 * Precision and tooltips distinguish linearized from raw channels. Equality, hashing and IsEqual
 * depend only on the ID, with IsEqual also accepting subclasses. An ID outside the four cases
 * throws from each switch.
 */
using System;

namespace SensorViewer
{
    /// <summary>
    /// Product Measurment Types for GasFlow Titan.
    /// </summary>
    public class ScGasFlowTitanProdMeasType : ProdMeasType, ICloneable
    {
        /// <summary>
        /// Set only by the constructors; it fully identifies the channel.
        /// </summary>
        private ScGasFlowTitanProdMeasureID _ID;
        public ScGasFlowTitanProdMeasureID ID
        {
            get
            {
                return _ID;
            }
        }

        /// <summary>
        /// Private, so an instance always starts from an explicit ID or a copy.
        /// </summary>
        private ScGasFlowTitanProdMeasType()
        {
        }

        public ScGasFlowTitanProdMeasType(ScGasFlowTitanProdMeasureID aMeasureID)
        {
            _ID = aMeasureID;
        }

        /// <summary>
        /// Copy constructor behind Clone; the ID is the only state, and a null source throws.
        /// </summary>
        public ScGasFlowTitanProdMeasType(ScGasFlowTitanProdMeasType aScGasFlowTitanProdMeasType)
        {
            _ID = aScGasFlowTitanProdMeasType._ID;
        }

        public override object Clone()
        {
            return new ScGasFlowTitanProdMeasType(this);
        }

        /// <summary>
        /// The as-cast admits subclasses, so matching IDs are equal across them; null or unrelated
        /// objects give false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            ScGasFlowTitanProdMeasType casted = obj as ScGasFlowTitanProdMeasType;
            if (casted == null)
                return false;
            return (this.ID.Equals(casted.ID));
        }

        /// <summary>
        /// Uses the enum's integer value, so equal instances always share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return Convert.ToInt32(_ID);
        }

        /// <summary>
        /// The long form, with the unit or source in brackets, differs from the shorter texts that
        /// AxisLable and LogHeader return.
        /// </summary>
        public override String ToString()
        {
            switch (ID)
            {
                case ScGasFlowTitanProdMeasureID.FlowMeasLin: return "Flow [Linearized]";
                case ScGasFlowTitanProdMeasureID.FlowMeasTickRaw: return "Flow [Raw Ticks]";
                case ScGasFlowTitanProdMeasureID.TempMeasLinKelvin: return "Temperature [Linearized °K]";
                case ScGasFlowTitanProdMeasureID.TempMeasTickRaw: return "Temperature [Raw Ticks]";
                default: throw new Exception("ScGasFlowTitanProdMeasType.ToString: unknown enum value.");
            }
        }

        public override String AxisLable()
        {
            switch (ID)
            {
                case ScGasFlowTitanProdMeasureID.FlowMeasLin: return "Flow";
                case ScGasFlowTitanProdMeasureID.FlowMeasTickRaw: return "Flow raw";
                case ScGasFlowTitanProdMeasureID.TempMeasLinKelvin: return "Temperature lin";
                case ScGasFlowTitanProdMeasureID.TempMeasTickRaw: return "Temperature raw";
                default: throw new Exception("ScGasFlowTitanProdMeasType.ToString: unknown enum value.");
            }
        }

        /// <summary>
        /// Matches AxisLable case by case, so the log column and the chart axis carry the same
        /// name.
        /// </summary>
        public override String LogHeader()
        {
            switch (ID)
            {
                case ScGasFlowTitanProdMeasureID.FlowMeasLin: return "Flow";
                case ScGasFlowTitanProdMeasureID.FlowMeasTickRaw: return "Flow raw";
                case ScGasFlowTitanProdMeasureID.TempMeasLinKelvin: return "Temperature lin";
                case ScGasFlowTitanProdMeasureID.TempMeasTickRaw: return "Temperature raw";
                default: throw new Exception("ScGasFlowTitanProdMeasType.ToString: unknown enum value.");
            }
        }

        /// <summary>
        /// Allows the exact type or a subclass before comparing IDs; null throws at GetType.
        /// </summary>
        public override bool IsEqual(ProdMeasType aProdMeasType)
        {
            if (aProdMeasType.GetType() != typeof(ScGasFlowTitanProdMeasType) &&
                !aProdMeasType.GetType().IsSubclassOf(typeof(ScGasFlowTitanProdMeasType)))
                return false;
            if (((ScGasFlowTitanProdMeasType)aProdMeasType).ID != ID)
                return false;
            return true;
        }

        /// <summary>
        /// Raw tick channels return 0 since ticks are integers; linearized flow returns 3 and
        /// Kelvin temperature returns 2, so 293.156 would be shown as 293.16.
        /// </summary>
        public override int GetNbrOfDecimals()
        {
            switch (ID)
            {
                case ScGasFlowTitanProdMeasureID.FlowMeasLin: return 3;
                case ScGasFlowTitanProdMeasureID.FlowMeasTickRaw: return 0;
                case ScGasFlowTitanProdMeasureID.TempMeasLinKelvin: return 2;
                case ScGasFlowTitanProdMeasureID.TempMeasTickRaw: return 0;
                default: throw new Exception("ScGasFlowTitanProdMeasType.GetNbrOfDecimals: unknown enum value.");
            }
        }

        /// <summary>
        /// The embedded \n characters split the tooltip into lines; the linearized-flow text shows
        /// as three lines. An unknown ID throws instead of using the base default.
        /// </summary>
        public override String GetToolTipString()
        {
            switch (ID)
            {
                case ScGasFlowTitanProdMeasureID.FlowMeasLin: return "Linearized flow measurement\ncorrected by offset and scaling\nfactor.";
                case ScGasFlowTitanProdMeasureID.FlowMeasTickRaw: return "Raw flow ticks.";
                case ScGasFlowTitanProdMeasureID.TempMeasLinKelvin: return "Linearized temperature measurement\nin °K.";
                case ScGasFlowTitanProdMeasureID.TempMeasTickRaw: return "Raw temperature ticks";
                default: throw new Exception("ScGasFlowTitanProdMeasType.GetToolTipString: unknown enum value.");
            }
        }
    }
}
