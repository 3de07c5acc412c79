/*
 * Describes one Eris measurement channel by wrapping a ScErisProdMeasureID that is fixed at
 * construction. Each query from ProdMeasType, including the tooltip, switches on that ID. The
 * display name, axis label and log header are the same string for each of the three IDs. Equals,
 * GetHashCode and IsEqual compare only the ID, and IsEqual treats subclasses as compatible. An ID
 * outside the three named members makes every switch throw.
 */
using System;

namespace SensorViewer
{
    /// <summary>
    /// Product Measurment Types for Eris.
    /// </summary>
    public class ScErisProdMeasType : ProdMeasType, ICloneable
    {
        /// <summary>
        /// Only the constructors write this, so an instance keeps its channel for life.
        /// </summary>
        private ScErisProdMeasureID _ID;
        public ScErisProdMeasureID ID
        {
            get
            {
                return _ID;
            }
        }

        /// <summary>
        /// Private, which forces callers to supply an ID or an instance to copy.
        /// </summary>
        private ScErisProdMeasType()
        {
        }

        public ScErisProdMeasType(ScErisProdMeasureID aMeasureID)
        {
            _ID = aMeasureID;
        }

        /// <summary>
        /// Copy constructor used by Clone; it copies the ID, and a null source throws on field
        /// access.
        /// </summary>
        public ScErisProdMeasType(ScErisProdMeasType aScErisProdMeasType)
        {
            _ID = aScErisProdMeasType._ID;
        }

        public override object Clone()
        {
            return new ScErisProdMeasType(this);
        }

        /// <summary>
        /// Subclass instances pass the as-cast and compare by ID; null and other types return
        /// false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            ScErisProdMeasType casted = obj as ScErisProdMeasType;
            if (casted == null)
                return false;
            return (this.ID.Equals(casted.ID));
        }

        /// <summary>
        /// Returns the enum's integer value, which agrees with Equals because equal IDs give equal
        /// integers.
        /// </summary>
        public override int GetHashCode()
        {
            return Convert.ToInt32(_ID);
        }

        /// <summary>
        /// Returns the same text as AxisLable and LogHeader for each ID.
        /// </summary>
        public override String ToString()
        {
            switch (ID)
            {
                case ScErisProdMeasureID.FlowMeasLin: return "Flow linearized";
                case ScErisProdMeasureID.TempMeasLin: return "Temperature linearized";
                case ScErisProdMeasureID.Custom: return "Custom";
                default: throw new Exception("ScErisProdMeasType.ToString: unknown enum value.");
            }
        }

        public override String AxisLable()
        {
            switch (ID)
            {
                case ScErisProdMeasureID.FlowMeasLin: return "Flow linearized";
                case ScErisProdMeasureID.TempMeasLin: return "Temperature linearized";
                case ScErisProdMeasureID.Custom: return "Custom";
                default: throw new Exception("ScErisProdMeasType.ToString: unknown enum value.");
            }
        }

        public override String LogHeader()
        {
            switch (ID)
            {
                case ScErisProdMeasureID.FlowMeasLin: return "Flow linearized";
                case ScErisProdMeasureID.TempMeasLin: return "Temperature linearized";
                case ScErisProdMeasureID.Custom: return "Custom";
                default: throw new Exception("ScErisProdMeasType.ToString: unknown enum value.");
            }
        }

        /// <summary>
        /// Passes for the exact type or a subclass, then compares IDs; a null argument throws at
        /// GetType.
        /// </summary>
        public override bool IsEqual(ProdMeasType aProdMeasType)
        {
            if (aProdMeasType.GetType() != typeof(ScErisProdMeasType) && 
                !aProdMeasType.GetType().IsSubclassOf(typeof(ScErisProdMeasType)))
                return false;
            if (((ScErisProdMeasType)aProdMeasType).ID != ID)
                return false;
            return true;
        }

        /// <summary>
        /// Every Eris channel uses 3 decimals; for example, 0.12345 shown at this count reads
        /// 0.123.
        /// </summary>
        public override  int GetNbrOfDecimals()
        {
            switch (ID)
            {
                case ScErisProdMeasureID.FlowMeasLin: return 3;
                case ScErisProdMeasureID.TempMeasLin: return 3;
                case ScErisProdMeasureID.Custom: return 3;
                default: throw new Exception("ScErisProdMeasType.GetNbrOfDecimals: unknown enum value.");
            }
        }

        /// <summary>
        /// Overrides the base default with a description for each channel, and throws rather than
        /// falling back when the ID is unknown.
        /// </summary>
        public override String GetToolTipString()
        {
            switch (ID)
            {
                case ScErisProdMeasureID.FlowMeasLin: return "Linearized flow measurement.";
                case ScErisProdMeasureID.TempMeasLin: return "Linearized temperature measurement.";
                case ScErisProdMeasureID.Custom: return "Custom signal depends on product and command.";
                default: throw new Exception("ScErisProdMeasType.GetToolTipString: unknown enum value.");
            }
        }
    }
}
