/*
 * Describes one Pluto measurement channel as an immutable wrapper around a PlutoProdMeasureID. It
 * turns that ID into the texts and precision the viewer asks for through ProdMeasType. Identity is
 * the ID alone: Equals, GetHashCode and IsEqual all compare it, while Clone builds a new instance
 * through the copy constructor. Each switch covers the five named members and throws for anything
 * else. The tooltip falls back to the base class text.
 */
using System;

namespace SensorViewer
{
    public class PlutoProdMeasType : ProdMeasType, ICloneable
    {
        /// <summary>
        /// Assigned only in the constructors and never changed afterwards.
        /// </summary>
        private PlutoProdMeasureID _ID;
        public PlutoProdMeasureID ID
        {
            get
            {
                return _ID;
            }
        }

        /// <summary>
        /// Protected, so only subclasses can create an instance this way; the ID stays at the enum
        /// default.
        /// </summary>
        protected PlutoProdMeasType()
        {
        }

        public PlutoProdMeasType(PlutoProdMeasureID aMeasureID)
        {
            _ID = aMeasureID;
        }

        /// <summary>
        /// Copies the single field; Clone relies on this to produce an independent but equal
        /// instance.
        /// </summary>
        public PlutoProdMeasType(PlutoProdMeasType aPlutoProdMeasType)
        {
            _ID = aPlutoProdMeasType._ID;
        }

        public override object Clone()
        {
            return new PlutoProdMeasType(this);
        }

        /// <summary>
        /// Uses an as-cast, so a subclass instance with the same ID also counts as equal; null and
        /// unrelated types return false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            PlutoProdMeasType casted = obj as PlutoProdMeasType;
            if (casted == null)
                return false;
            return (this.ID.Equals(casted.ID));
        }

        /// <summary>
        /// Hashes to the enum's integer value, keeping the result consistent with Equals for
        /// dictionary and set lookups.
        /// </summary>
        public override int GetHashCode()
        {
            return Convert.ToInt32(_ID);
        }

        public override String ToString()
        {
            switch (ID)
            {
                case PlutoProdMeasureID.TempMeasCelsius: return "Temperature Celsius";
                case PlutoProdMeasureID.TempMeasFahrenheit: return "Temperature Fahrenheit";
                case PlutoProdMeasureID.TempMeasTick: return "Temp Output [Tick]";
                case PlutoProdMeasureID.HumiMeasPercentRH: return "Humidity Relative";
                case PlutoProdMeasureID.HumiMeasTick: return "Humi Output [Tick]";
            }
            // Thrown for IDs that are not among the five cases, for example an out-of-range
            // integer cast to the enum.
            throw new Exception("PlutoProdMeasType.ToString: unknown enum value.");
        }

        public override String AxisLable()
        {
            switch (ID)
            {
                case PlutoProdMeasureID.TempMeasCelsius: return "Temperature";
                case PlutoProdMeasureID.TempMeasFahrenheit: return "Temperature";
                case PlutoProdMeasureID.TempMeasTick: return "Temperatue Raw";
                case PlutoProdMeasureID.HumiMeasPercentRH: return "Relative Humidity";
                case PlutoProdMeasureID.HumiMeasTick: return "Humidity Raw";
            }
            throw new Exception("PlutoProdMeasType.ToString: unknown enum value.");
        }

        public override String LogHeader()
        {
            switch (ID)
            {
                case PlutoProdMeasureID.TempMeasCelsius: return "Temperature";
                case PlutoProdMeasureID.TempMeasFahrenheit: return "Temperature";
                case PlutoProdMeasureID.TempMeasTick: return "Temperatue Raw";
                case PlutoProdMeasureID.HumiMeasPercentRH: return "Relative Humidity";
                case PlutoProdMeasureID.HumiMeasTick: return "Humidity Raw";
            }
            throw new Exception("PlutoProdMeasType.ToString: unknown enum value.");
        }

        /// <summary>
        /// Requires an exact runtime type match, so unlike Equals it rejects subclasses; passing
        /// null throws when GetType is called.
        /// </summary>
        public override bool IsEqual(ProdMeasType aProdMeasType)
        {
            if (aProdMeasType.GetType() != typeof(PlutoProdMeasType))
                return false;
            if (((PlutoProdMeasType)aProdMeasType).ID != ID)
                return false;
            return true;
        }

        /// <summary>
        /// Raw tick values return 0 decimals, while the converted temperature and humidity values
        /// return 2.
        /// </summary>
        public override int GetNbrOfDecimals()
        {
            switch (ID)
            {
                case PlutoProdMeasureID.TempMeasCelsius: return 2;
                case PlutoProdMeasureID.TempMeasFahrenheit: return 2;
                case PlutoProdMeasureID.TempMeasTick: return 0;
                case PlutoProdMeasureID.HumiMeasPercentRH: return 2;
                case PlutoProdMeasureID.HumiMeasTick: return 0;
            }
            throw new Exception("PlutoProdMeasType.GetNbrOfDecimals: unknown enum value.");
        }
    }
}
