/*
 * Describes one temperature or humidity measurement of a Taifun sensor by wrapping a
 * TaifunProdMeasureID. The ID is mapped by switches to a long name, an axis label, a log header
 * and a decimal count; every switch throws for values outside its five cases. The ID is set only
 * in the constructors and read through the ID property, so Equals, IsEqual and GetHashCode all
 * rest on that one value. Equals lets subclasses match, whereas IsEqual needs this exact class.
 */
using System;

namespace SensorViewer
{
    public class TaifunProdMeasType : ProdMeasType
    {
        /// <summary>
        /// The only state; every override reads it, and no member changes it after construction.
        /// </summary>
        private TaifunProdMeasureID _ID;

        public TaifunProdMeasType(TaifunProdMeasureID aMeasureID)
        {
            _ID = aMeasureID;
        }

        /// <summary>
        /// Copy constructor used by Clone; copying the ID is a full copy. A null argument throws
        /// NullReferenceException.
        /// </summary>
        public TaifunProdMeasType(TaifunProdMeasType aTaifunProdMeasType)
        {
            _ID = aTaifunProdMeasType._ID;
        }

        /// <summary>
        /// Protected so that derived classes can be built without an ID; the field then keeps the
        /// enum's default value.
        /// </summary>
        protected TaifunProdMeasType()
        {
        }

        public override object Clone()
        {
            return new TaifunProdMeasType(this);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            TaifunProdMeasType asTaifunProdMeasType = obj as TaifunProdMeasType;
            if ((object)asTaifunProdMeasType == null)
            {
                return false;
            }

            return (ID.Equals(asTaifunProdMeasType.ID));
        }

        /// <summary>
        /// The enum's underlying integer is the hash, so two instances with the same ID always land
        /// in the same bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return Convert.ToInt32(_ID);
        }

        /// <summary>
        /// Five cases: two converted temperatures, a raw temperature tick, relative humidity and a
        /// raw humidity tick; any other value throws.
        /// </summary>
        public override string ToString()
        {
            string ret = null;
            switch (ID)
            {
                case TaifunProdMeasureID.TempMeasCelsius:
                    ret = "Temperature Celsius";
                    break;
                case TaifunProdMeasureID.TempMeasFahrenheit:
                    ret = "Temperature Fahrenheit";
                    break;
                case TaifunProdMeasureID.TempMeasTickST:
                    ret = "Temp Output ST [Tick]";
                    break;
                case TaifunProdMeasureID.HumiMeasPercentRH:
                    ret = "Humidity Relative";
                    break;
                case TaifunProdMeasureID.HumiMeasTickSRH:
                    ret = "Humi Output SRH [Tick]";
                    break;
                default:
                    throw new Exception("TaifunProdMeasType.ToString: unknown enum value.");
            }
            return ret;
        }

        /// <summary>
        /// Celsius and Fahrenheit share "Temperature", so the unit does not show on the axis; the
        /// raw outputs and humidity have their own labels.
        /// </summary>
        public override string AxisLable()
        {
            string ret;
            switch (ID)
            {
                case TaifunProdMeasureID.TempMeasCelsius:
                    ret = "Temperature";
                    break;
                case TaifunProdMeasureID.TempMeasFahrenheit:
                    ret = "Temperature";
                    break;
                case TaifunProdMeasureID.TempMeasTickST:
                    ret = "Temperatue Raw";
                    break;
                case TaifunProdMeasureID.HumiMeasPercentRH:
                    ret = "Relative Humidity";
                    break;
                case TaifunProdMeasureID.HumiMeasTickSRH:
                    ret = "Humidity Raw";
                    break;
                default:
                    throw new Exception("TaifunProdMeasType.ToString: unknown enum value.");
            }
            return ret;
        }

        /// <summary>
        /// Same text as AxisLable for each of the five IDs.
        /// </summary>
        public override string LogHeader()
        {
            string ret;
            switch (ID)
            {
                case TaifunProdMeasureID.TempMeasCelsius:
                    ret = "Temperature";
                    break;
                case TaifunProdMeasureID.TempMeasFahrenheit:
                    ret = "Temperature";
                    break;
                case TaifunProdMeasureID.TempMeasTickST:
                    ret = "Temperatue Raw";
                    break;
                case TaifunProdMeasureID.HumiMeasPercentRH:
                    ret = "Relative Humidity";
                    break;
                case TaifunProdMeasureID.HumiMeasTickSRH:
                    ret = "Humidity Raw";
                    break;
                default:
                    throw new Exception("TaifunProdMeasType.ToString: unknown enum value.");
            }
            return ret;
        }

        /// <summary>
        /// Requires exactly TaifunProdMeasType; a derived instance with the same ID returns false.
        /// A null argument throws NullReferenceException from GetType.
        /// </summary>
        public override bool IsEqual(ProdMeasType aProdMeasType)
        {
            if (aProdMeasType.GetType() != typeof(TaifunProdMeasType))
            {
                return false;
            }
            TaifunProdMeasType anTaifunProdMeasType = (TaifunProdMeasType)aProdMeasType;
            if (anTaifunProdMeasType.ID != ID)
            {
                return false;
            }

            return true;
        }

        // get the number of decimals to display in a gello of the value of the property of a summary item.
        public override int GetNbrOfDecimals()
        {
            // Converted values (both temperature units and relative humidity) show 2 decimals; the
            // two raw tick outputs show 0.
            int ret = 0;
            switch (ID)
            {
                case TaifunProdMeasureID.TempMeasCelsius:
                    ret = 2;
                    break;
                case TaifunProdMeasureID.TempMeasFahrenheit:
                    ret = 2;
                    break;
                case TaifunProdMeasureID.TempMeasTickST:
                    ret = 0;
                    break;
                case TaifunProdMeasureID.HumiMeasPercentRH:
                    ret = 2;
                    break;
                case TaifunProdMeasureID.HumiMeasTickSRH:
                    ret = 0;
                    break;
                default:
                    throw new Exception("TaifunProdMeasType.GetNbrOfDecimals: unknown enum value.");
            }
            return ret;
        }

        /// <summary>
        /// Read-only view of the stored ID, used by all switches and by other instances' equality
        /// checks.
        /// </summary>
        public TaifunProdMeasureID ID
        {
            get { return _ID; }
        }

    }

}
