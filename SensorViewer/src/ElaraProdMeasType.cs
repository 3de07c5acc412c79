/*
 * Describes one Elara measurement channel by wrapping a single ElaraProdMeasureID and translating
 * it into the display name, axis label, log column header and decimal count that the ProdMeasType
 * contract asks for. The ID is fixed when the object is built and only read afterwards, so the
 * object's whole state is that one value. Equals, GetHashCode and IsEqual compare by that ID. The
 * lookup methods throw when the ID is not one of the five named members. GetToolTipString is not
 * overridden, so callers get the base text "No additional information".
 */
using System;

namespace SensorViewer
{
    public class ElaraProdMeasType : ProdMeasType, ICloneable
    {
        /// <summary>
        /// Written only by the constructors; nothing changes it afterwards.
        /// </summary>
        private ElaraProdMeasureID _ID;
        public ElaraProdMeasureID ID
        {
            get
            {
                return _ID;
            }
        }

        /// <summary>
        /// Leaves _ID at the enum's default value; being protected, it can only be reached from
        /// derived classes.
        /// </summary>
        protected ElaraProdMeasType()
        {
        }

        public ElaraProdMeasType(ElaraProdMeasureID aMeasureID)
        {
            _ID = aMeasureID;
        }

        /// <summary>
        /// Copy constructor used by Clone; copying the ID copies the entire state, and a null
        /// argument throws on the field access.
        /// </summary>
        public ElaraProdMeasType(ElaraProdMeasType aElaraProdMeasType)
        {
            _ID = aElaraProdMeasType._ID;
        }

        public override object Clone()
        {
            return new ElaraProdMeasType(this);
        }

        /// <summary>
        /// The as-cast accepts subclasses too, so two objects match whenever their IDs match; null
        /// or any other type yields false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            ElaraProdMeasType casted = obj as ElaraProdMeasType;
            if (casted == null)
                return false;
            return (this.ID.Equals(casted.ID));
        }

        /// <summary>
        /// Returns the ID's underlying integer, so instances that Equals calls equal always hash
        /// alike.
        /// </summary>
        public override int GetHashCode()
        {
            return Convert.ToInt32(_ID);
        }

        public override String ToString()
        {
            switch (ID)
            {
                case ElaraProdMeasureID.TempMeasCelsius: return "Temperature Celsius";
                case ElaraProdMeasureID.TempMeasFahrenheit: return "Temperature Fahrenheit";
                case ElaraProdMeasureID.TempMeasTickST: return "Temp Output ST [Tick]";
                case ElaraProdMeasureID.HumiMeasPercentRH: return "Humidity Relative";
                case ElaraProdMeasureID.HumiMeasTickSRH: return "Humi Output SRH [Tick]";
            }
            // Only reached for a value outside the five cases, such as an arbitrary integer cast
            // to the enum.
            throw new Exception("ElaraProdMeasType.ToString: unknown enum value.");
        }

        public override String AxisLable()
        {
            switch (ID)
            {
                case ElaraProdMeasureID.TempMeasCelsius: return "Temperature";
                case ElaraProdMeasureID.TempMeasFahrenheit: return "Temperature";
                case ElaraProdMeasureID.TempMeasTickST: return "Temperatue Raw";
                case ElaraProdMeasureID.HumiMeasPercentRH: return "Relative Humidity";
                case ElaraProdMeasureID.HumiMeasTickSRH: return "Humidity Raw";
            }
            throw new Exception("ElaraProdMeasType.ToString: unknown enum value.");
        }

        public override String LogHeader()
        {
            switch (ID)
            {
                case ElaraProdMeasureID.TempMeasCelsius: return "Temperature";
                case ElaraProdMeasureID.TempMeasFahrenheit: return "Temperature";
                case ElaraProdMeasureID.TempMeasTickST: return "Temperatue Raw";
                case ElaraProdMeasureID.HumiMeasPercentRH: return "Relative Humidity";
                case ElaraProdMeasureID.HumiMeasTickSRH: return "Humidity Raw";
            }
            throw new Exception("ElaraProdMeasType.ToString: unknown enum value.");
        }

        /// <summary>
        /// Stricter than Equals: the runtime type must be exactly ElaraProdMeasType, so a subclass
        /// carrying the same ID gives false; a null argument throws at GetType.
        /// </summary>
        public override bool IsEqual(ProdMeasType aProdMeasType)
        {
            if (aProdMeasType.GetType() != typeof(ElaraProdMeasType))
                return false;
            if (((ElaraProdMeasType)aProdMeasType).ID != ID)
                return false;
            return true;
        }

        /// <summary>
        /// Tick outputs are whole counts and get 0 digits; Celsius, Fahrenheit and relative
        /// humidity get 2.
        /// </summary>
        public override int GetNbrOfDecimals()
        {
            switch (ID)
            {
                case ElaraProdMeasureID.TempMeasCelsius: return 2;
                case ElaraProdMeasureID.TempMeasFahrenheit: return 2;
                case ElaraProdMeasureID.TempMeasTickST: return 0;
                case ElaraProdMeasureID.HumiMeasPercentRH: return 2;
                case ElaraProdMeasureID.HumiMeasTickSRH: return 0;
            }
            throw new Exception("ElaraProdMeasType.GetNbrOfDecimals: unknown enum value.");
        }
    }
}
