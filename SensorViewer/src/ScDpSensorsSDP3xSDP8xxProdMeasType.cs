/*
 * Describes one measurement channel of the SDP3x/SDP8xx differential-pressure products by wrapping
 * a ScDpSensorsSDP3xSDP8xxProdMeasureID. The ID is set by a public constructor and is read-only
 * after that. Every ProdMeasType query, including the tooltip, is answered by switching on the ID.
 * ToString, AxisLable and LogHeader return the same text for each of the three IDs. Equality,
 * hashing and IsEqual depend only on the ID, and IsEqual also accepts subclasses. Any value
 * outside the three named members throws from every switch.
 */
using System;

namespace SensorViewer
{
    /// <summary>
    /// Product Measurment Types for SDP3x and SDP8xx.
    /// </summary>
    public class ScDpSensorsSDP3xSDP8xxProdMeasType : ProdMeasType, ICloneable
    {
        /// <summary>
        /// Sole state of the object; only the constructors assign it.
        /// </summary>
        private ScDpSensorsSDP3xSDP8xxProdMeasureID _ID;
        public ScDpSensorsSDP3xSDP8xxProdMeasureID ID
        {
            get
            {
                return _ID;
            }
        }

        /// <summary>
        /// Private, so the class can only be created with an explicit ID or by copying another
        /// instance.
        /// </summary>
        private ScDpSensorsSDP3xSDP8xxProdMeasType()
        {
        }

        public ScDpSensorsSDP3xSDP8xxProdMeasType(ScDpSensorsSDP3xSDP8xxProdMeasureID aMeasureID)
        {
            _ID = aMeasureID;
        }

        /// <summary>
        /// Copy constructor backing Clone; a null argument throws when the source field is read.
        /// </summary>
        public ScDpSensorsSDP3xSDP8xxProdMeasType(ScDpSensorsSDP3xSDP8xxProdMeasType aScDpSensorsSDP3xSDP8xxProdMeasType)
        {
            _ID = aScDpSensorsSDP3xSDP8xxProdMeasType._ID;
        }

        public override object Clone()
        {
            return new ScDpSensorsSDP3xSDP8xxProdMeasType(this);
        }

        /// <summary>
        /// The as-cast lets subclass instances compare equal when the IDs match; null or
        /// non-matching types give false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            ScDpSensorsSDP3xSDP8xxProdMeasType casted = obj as ScDpSensorsSDP3xSDP8xxProdMeasType;
            if (casted == null)
                return false;
            return (this.ID.Equals(casted.ID));
        }

        /// <summary>
        /// Returns the ID's integer value, so two equal instances always yield the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            return Convert.ToInt32(_ID);
        }

        /// <summary>
        /// The name shown to the user; AxisLable and LogHeader below return the identical string
        /// for each ID.
        /// </summary>
        public override String ToString()
        {
            switch (ID)
            {
                case ScDpSensorsSDP3xSDP8xxProdMeasureID.FlowMeasLin: return "Differential pressure linearized";
                case ScDpSensorsSDP3xSDP8xxProdMeasureID.TempMeasLin: return "Temperature linearized";
                case ScDpSensorsSDP3xSDP8xxProdMeasureID.Custom: return "Custom";
                // The default branch turns any unnamed enum value, such as a cast integer, into an
                // exception rather than an empty label.
                default: throw new Exception("ScDpSensorsSDP3xSDP8xxProdMeasType.ToString: unknown enum value.");
            }
        }

        public override String AxisLable()
        {
            switch (ID)
            {
                case ScDpSensorsSDP3xSDP8xxProdMeasureID.FlowMeasLin: return "Differential pressure linearized";
                case ScDpSensorsSDP3xSDP8xxProdMeasureID.TempMeasLin: return "Temperature linearized";
                case ScDpSensorsSDP3xSDP8xxProdMeasureID.Custom: return "Custom";
                default: throw new Exception("ScDpSensorsSDP3xSDP8xxProdMeasType.ToString: unknown enum value.");
            }
        }

        public override String LogHeader()
        {
            switch (ID)
            {
                case ScDpSensorsSDP3xSDP8xxProdMeasureID.FlowMeasLin: return "Differential pressure linearized";
                case ScDpSensorsSDP3xSDP8xxProdMeasureID.TempMeasLin: return "Temperature linearized";
                case ScDpSensorsSDP3xSDP8xxProdMeasureID.Custom: return "Custom";
                default: throw new Exception("ScDpSensorsSDP3xSDP8xxProdMeasType.ToString: unknown enum value.");
            }
        }

        /// <summary>
        /// Accepts the exact type or any subclass, which matches how Equals treats subclasses; a
        /// null argument throws at GetType.
        /// </summary>
        public override bool IsEqual(ProdMeasType aProdMeasType)
        {
            if (aProdMeasType.GetType() != typeof(ScDpSensorsSDP3xSDP8xxProdMeasType) &&
                !aProdMeasType.GetType().IsSubclassOf(typeof(ScDpSensorsSDP3xSDP8xxProdMeasType)))
                return false;
            if (((ScDpSensorsSDP3xSDP8xxProdMeasType)aProdMeasType).ID != ID)
                return false;
            return true;
        }

        /// <summary>
        /// All three channels use 3 decimals, so a reading of 12.34567 would be shown as 12.346
        /// when rounded to this count.
        /// </summary>
        public override int GetNbrOfDecimals()
        {
            switch (ID)
            {
                case ScDpSensorsSDP3xSDP8xxProdMeasureID.FlowMeasLin: return 3;
                case ScDpSensorsSDP3xSDP8xxProdMeasureID.TempMeasLin: return 3;
                case ScDpSensorsSDP3xSDP8xxProdMeasureID.Custom: return 3;
                default: throw new Exception("ScDpSensorsSDP3xSDP8xxProdMeasType.GetNbrOfDecimals: unknown enum value.");
            }
        }

        /// <summary>
        /// Replaces the base class's generic tooltip with a description for each channel; an
        /// unknown ID throws instead of falling back to the base text.
        /// </summary>
        public override String GetToolTipString()
        {
            switch (ID)
            {
                case ScDpSensorsSDP3xSDP8xxProdMeasureID.FlowMeasLin: return "Linearized differential pressure measurement.";
                case ScDpSensorsSDP3xSDP8xxProdMeasureID.TempMeasLin: return "Linearized temperature measurement.";
                case ScDpSensorsSDP3xSDP8xxProdMeasureID.Custom: return "Custom signal depends on product and command.";
                default: throw new Exception("ScDpSensorsSDP3xSDP8xxProdMeasType.GetToolTipString: unknown enum value.");
            }
        }
    }
}
