/*
 * Wraps one TitanProdMeasureID, held by the TitanProdMeasType base class, and maps it to the texts
 * and precision shown for that measurement: a display name, an axis label, a log column header and
 * a number of decimals. Every mapping is a switch on ID, so any ID without a case in a given
 * switch makes that method throw. Clone, Equals and GetHashCode all go through ID alone, so two
 * instances built from the same ID are interchangeable.
 */
using System;

namespace SensorViewer
{
    /// <summary>
    /// GUI representation of the different TITAN measurements.
    /// </summary>
    public class TitanSfm4100ProdMeasType : TitanProdMeasType
    {
        /// <summary>
        /// Kept private so that every instance built from outside is given a measure ID or copied
        /// from another instance.
        /// </summary>
        private TitanSfm4100ProdMeasType()
        {
        }

        /// <summary>
        /// Hands the ID to the base class, and the ID property later reads it back from there.
        /// </summary>
        public TitanSfm4100ProdMeasType(TitanProdMeasureID aMeasureID)
        : base(aMeasureID)
        {
        }

        /// <summary>
        /// Copying is delegated to the base copy constructor, so the new instance gets whatever
        /// state the base constructor sets.
        /// </summary>
        public TitanSfm4100ProdMeasType(TitanSfm4100ProdMeasType aTitanSfm4100ProdMeasType)
        : base(aTitanSfm4100ProdMeasType)
        {
        }

        /// <summary>
        /// Creates a reference-type copy of this object.
        /// </summary>
        /// <returns>Object of exact same type.</returns>
        public override object Clone()
        {
            // Goes through the copy constructor, so the clone has the same runtime type and ID,
            // and Equals between the two returns true.
            return new TitanSfm4100ProdMeasType(this);
        }

        /// <summary>
        /// Do not use this function, use function 'IsEqual'.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // The as cast yields null for any other type, including other TitanProdMeasType
            // subclasses, so those compare unequal even when their ID is the same.
            TitanSfm4100ProdMeasType titanObj = obj as TitanSfm4100ProdMeasType;

            if (titanObj == null)
            {
                return false;
            }

            return this.ID.Equals(titanObj.ID);
        }

        public override int GetHashCode()
        {
            // Hashes by the numeric value of ID, matching Equals, which also compares only ID, so
            // equal objects share a hash code.
            return Convert.ToInt32(this.ID);
        }

        public override string ToString()
        {
            string returnValue;

            // Names put the quantity first and the kind of value in brackets or parentheses, e.g.
            // FlowMeasTickRaw gives "Flow [Raw Ticks]" and VddMeasLin gives "VDD Measurement (Lin
            // V)".
            switch (ID)
            {
                case TitanProdMeasureID.FlowMeasTickRaw:
                    returnValue = "Flow [Raw Ticks]";
                    break;
                case TitanProdMeasureID.TempMeasTickRaw:
                    returnValue = "Temperature [Raw Tick]";
                    break;
                case TitanProdMeasureID.TempMeasLinCelsius:
                    returnValue = "Temp Measurement (Lin °C)";
                    break;
                case TitanProdMeasureID.TempMeasLinFahrenheit:
                    returnValue = "Temp Measurement (Lin °F)";
                    break;
                case TitanProdMeasureID.VddMeasTickRaw:
                    returnValue = "VDD Measurement (Raw Tick)";
                    break;
                case TitanProdMeasureID.VddMeasLin:
                    returnValue = "VDD Measurement (Lin V)";
                    break;
                case TitanProdMeasureID.FlowMeasLin:
                    returnValue = "Flow [Lin]";
                    break;
                default:
                    throw new Exception("TitanSfm4100ProdMeasType.ToString: unknown enum value.");
            }

            return returnValue;
        }

        public override string AxisLable()
        {
            string returnValue;

            // The Celsius and Fahrenheit IDs both yield "Temperature lin", so the label alone
            // cannot tell the two apart.
            switch (ID)
            {
                case TitanProdMeasureID.FlowMeasTickRaw:
                    returnValue = "Flow raw";
                    break;
                case TitanProdMeasureID.TempMeasTickRaw:
                    returnValue = "Temperature raw";
                    break;
                case TitanProdMeasureID.TempMeasLinCelsius:
                    returnValue = "Temperature lin";
                    break;
                case TitanProdMeasureID.TempMeasLinFahrenheit:
                    returnValue = "Temperature lin";
                    break;
                case TitanProdMeasureID.VddMeasTickRaw:
                    returnValue = "VDD raw";
                    break;
                case TitanProdMeasureID.VddMeasLin:
                    returnValue = "VDD lin";
                    break;
                case TitanProdMeasureID.FlowMeasLin:
                    returnValue = "Flow";
                    break;
                default:
                    throw new Exception("TitanSfm4100ProdMeasType.ToString: unknown enum value.");
            }

            return returnValue;
        }

        public override string LogHeader()
        {
            string returnValue;

            // Returns the same strings as AxisLable for every ID, and a change to one list is not
            // carried over to the other.
            switch (ID)
            {
                case TitanProdMeasureID.FlowMeasTickRaw:
                    returnValue = "Flow raw";
                    break;
                case TitanProdMeasureID.TempMeasTickRaw:
                    returnValue = "Temperature raw";
                    break;
                case TitanProdMeasureID.TempMeasLinCelsius:
                    returnValue = "Temperature lin";
                    break;
                case TitanProdMeasureID.TempMeasLinFahrenheit:
                    returnValue = "Temperature lin";
                    break;
                case TitanProdMeasureID.VddMeasTickRaw:
                    returnValue = "VDD raw";
                    break;
                case TitanProdMeasureID.VddMeasLin:
                    returnValue = "VDD lin";
                    break;
                case TitanProdMeasureID.FlowMeasLin:
                    returnValue = "Flow";
                    break;
                default:
                    throw new Exception("TitanSfm4100ProdMeasType.ToString: unknown enum value.");
            }

            return returnValue;
        }

        public override int GetNbrOfDecimals()
        {
            int returnValue;

            // Raw tick values are whole numbers and get 0 decimals, linearized temperatures get 2,
            // and linearized VDD and flow get 3, e.g. a VddMeasLin value is shown with three
            // digits after the point.
            switch (ID)
            {
                case TitanProdMeasureID.FlowMeasTickRaw:
                    returnValue = 0;
                    break;
                case TitanProdMeasureID.TempMeasTickRaw:
                    returnValue = 0;
                    break;
                case TitanProdMeasureID.TempMeasLinCelsius:
                    returnValue = 2;
                    break;
                case TitanProdMeasureID.TempMeasLinFahrenheit:
                    returnValue = 2;
                    break;
                case TitanProdMeasureID.VddMeasTickRaw:
                    returnValue = 0;
                    break;
                case TitanProdMeasureID.VddMeasLin:
                    returnValue = 3;
                    break;
                case TitanProdMeasureID.FlowMeasLin:
                    returnValue = 3;
                    break;
                default:
                    throw new Exception("TitanSfm4100ProdMeasType.GetNbrOfDecimals: unknown enum value.");
            }

            return returnValue;
        }
    }
}
