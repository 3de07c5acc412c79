/*
 * Maps one of five temperature or humidity measurement kinds, held in a single enum ID, to display
 * text and a count of decimals. ToString gives the fullest name, while AxisLable and LogHeader
 * share a shorter wording. Every switch throws for an ID without a case, so a new enum member
 * needs a case in each. Equality, hashing and cloning use the ID alone.
 */
using System;


namespace SensorViewer
{
    public class MonsunProdMeasType : ProdMeasType
    {
        #region Members

        /// <summary>
        /// Only state. A constructor sets it and the read-only ID property exposes it, so an
        /// instance never changes kind.
        /// </summary>
        private MonsunProdMeasureID _ID;

        #endregion


        #region Constructor / Destructor

        public MonsunProdMeasType(MonsunProdMeasureID aMeasureID) : base()
        {
            _ID = aMeasureID;
        }


        /// <summary>
        /// Copy constructor used by Clone; the enum ID is copied by value.
        /// </summary>
        public MonsunProdMeasType(MonsunProdMeasType aMonsunProdMeasType) : base()
        {
            _ID = aMonsunProdMeasType._ID;
        }


        /// <summary>
        /// Leaves ID at the enum's zero default; only subclasses can call it.
        /// </summary>
        protected MonsunProdMeasType(): base()
        {
        }

        #endregion


        #region Methodes / Properties

        public override object Clone()
        {
            return new MonsunProdMeasType(this);
        }


        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            // Equals lets subclass instances through the as cast, so a subclass with the same ID
            // counts as equal here even though IsEqual rejects it.
            MonsunProdMeasType lProdMeas = obj as MonsunProdMeasType;
            if ((object)lProdMeas == null)
                return false;

            return (ID.Equals(lProdMeas.ID));   // Return true if the fields match
        }


        public override int GetHashCode()
        {
            // The enum's integer value is the hash, matching the ID-only comparison in Equals.
            return Convert.ToInt32(_ID);
        }


        public override string ToString()
        {
            string lStr;

            switch (ID)
            {
                case MonsunProdMeasureID.TempMeasCelsius:
                    lStr = "Temperature Celsius";
                    break;

                case MonsunProdMeasureID.TempMeasFahrenheit:
                    lStr = "Temperature Fahrenheit";
                    break;

                case MonsunProdMeasureID.TempMeasTickST:
                    lStr = "Temp Output ST [Tick]";
                    break;

                case MonsunProdMeasureID.HumiMeasPercentRH:
                    lStr = "Humidity Relative";
                    break;

                case MonsunProdMeasureID.HumiMeasTicksRH:
                    lStr = "Humi Output SRH [Tick]";
                    break;

                default:
                    throw new Exception("MonsunProdMeasType.ToString: unknown enum value.");
            }
            return lStr;
        }


        public override string AxisLable()
        {
            string lStr;

            // AxisLable and LogHeader return the same text for every ID; both temperature scales
            // give "Temperature".
            switch (ID)
            {
                case MonsunProdMeasureID.TempMeasCelsius:
                    lStr = "Temperature";
                    break;

                case MonsunProdMeasureID.TempMeasFahrenheit:
                    lStr = "Temperature";
                    break;

                case MonsunProdMeasureID.TempMeasTickST:
                    lStr = "Temperatue Raw";
                    break;

                case MonsunProdMeasureID.HumiMeasPercentRH:
                    lStr = "Relative Humidity";
                    break;

                case MonsunProdMeasureID.HumiMeasTicksRH:
                    lStr = "Humidity Raw";
                    break;

                default:
                    throw new Exception("MonsunProdMeasType.ToString: unknown enum value.");
            }
            return lStr;
        }

        public override string LogHeader()
        {
            string lStr;

            switch (ID)
            {
                case MonsunProdMeasureID.TempMeasCelsius:
                    lStr = "Temperature";
                    break;

                case MonsunProdMeasureID.TempMeasFahrenheit:
                    lStr = "Temperature";
                    break;

                case MonsunProdMeasureID.TempMeasTickST:
                    lStr = "Temperatue Raw";
                    break;

                case MonsunProdMeasureID.HumiMeasPercentRH:
                    lStr = "Relative Humidity";
                    break;

                case MonsunProdMeasureID.HumiMeasTicksRH:
                    lStr = "Humidity Raw";
                    break;

                default:
                    throw new Exception("MonsunProdMeasType.ToString: unknown enum value.");
            }
            return lStr;
        }


        /// <summary>
        /// Accepts only the exact type, so a subclass instance is never equal here, a stricter rule
        /// than in the other measurement classes. A null argument throws NullReferenceException at
        /// GetType.
        /// </summary>
        public override bool IsEqual(ProdMeasType aProdMeasType)
        {
            // check that aProdMeasType is MonsunProdmeasType
            if (aProdMeasType.GetType() != typeof(MonsunProdMeasType))
            {
                return false;
            }

            if (((MonsunProdMeasType)aProdMeasType).ID != this.ID)
            {
                return false;
            }
            return true;
        }


        public override int GetNbrOfDecimals()
        {
            int lNbrOfDecimals;

            // Physical units get 2 decimals and tick outputs 0; a relative humidity of 45.5
            // carries two digits as 45.50, and a tick count stays whole.
            switch (ID)
            {
                case MonsunProdMeasureID.TempMeasCelsius:
                    lNbrOfDecimals = 2;
                    break;

                case MonsunProdMeasureID.TempMeasFahrenheit:
                    lNbrOfDecimals = 2;
                    break;

                case MonsunProdMeasureID.TempMeasTickST:
                    lNbrOfDecimals = 0;
                    break;

                case MonsunProdMeasureID.HumiMeasPercentRH:
                    lNbrOfDecimals = 2;
                    break;

                case MonsunProdMeasureID.HumiMeasTicksRH:
                    lNbrOfDecimals = 0;
                    break;

                default:
                    throw new Exception("MonsunProdMeasType.GetNbrOfDecimals: unknown enum value.");
            }
            return lNbrOfDecimals;
        }


        #endregion


        #region Getter / Setter

        /// <summary>
        /// Read-only; the kind is fixed at construction.
        /// </summary>
        public MonsunProdMeasureID ID
        {
            get
            {
                return _ID;
            }
        }

        #endregion
    }
}
