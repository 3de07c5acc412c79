/*
 * Describes one STS3x temperature measurement by wrapping a Sts3xProdMeasureID and mapping it to a
 * display name, an axis label, a log header and a decimal count. Each mapping is a switch over the
 * same three IDs and throws for any other value. Equality has two forms: Equals lets subclasses
 * match through an as cast, while IsEqual only accepts this exact class.
 */
using System;

namespace SensorViewer
{
    public class Sts3xProdMeasType : ProdMeasType
    {
        /// <summary>
        /// Sole state of the instance; only the constructors write it, so equality and hash stay
        /// fixed once the object exists.
        /// </summary>
        private Sts3xProdMeasureID _ID;

        public Sts3xProdMeasType(Sts3xProdMeasureID aMeasureID)
        {
            _ID = aMeasureID;
        }

        /// <summary>
        /// Copy constructor used by Clone; the ID is all there is to copy. A null argument throws
        /// NullReferenceException.
        /// </summary>
        public Sts3xProdMeasType(Sts3xProdMeasType aSts3xProdMeasType)
        {
            _ID = aSts3xProdMeasType._ID;
        }

        /// <summary>
        /// Protected, so only derived classes can start from it; the ID then stays at the enum's
        /// default value.
        /// </summary>
        protected Sts3xProdMeasType()
        {
        }

        public override object Clone()
        {
            return new Sts3xProdMeasType(this);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            Sts3xProdMeasType asSts3xProdMeasType = obj as Sts3xProdMeasType;
            if ((object)asSts3xProdMeasType == null)
            {
                return false;
            }

            return (ID.Equals(asSts3xProdMeasType.ID));
        }

        /// <summary>
        /// Uses the enum's underlying integer, which keeps the hash consistent with the ID-based
        /// Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return Convert.ToInt32(_ID);
        }

        public override string ToString()
        {
            string ret = null;
            switch (ID)
            {
                case Sts3xProdMeasureID.TempMeasCelsius:
                    ret = "Temperature Celsius";
                    break;
                case Sts3xProdMeasureID.TempMeasFahrenheit:
                    ret = "Temperature Fahrenheit";
                    break;
                case Sts3xProdMeasureID.TempMeasTickST:
                    ret = "Temp Output ST [Tick]";
                    break;
                default:
                    throw new Exception("Sts3xProdMeasType.ToString: unknown enum value.");
            }
            return ret;
        }

        /// <summary>
        /// Celsius and Fahrenheit share the label "Temperature"; only the raw tick value gets its
        /// own label.
        /// </summary>
        public override string AxisLable()
        {
            string ret;
            switch (ID)
            {
                case Sts3xProdMeasureID.TempMeasCelsius:
                    ret = "Temperature";
                    break;
                case Sts3xProdMeasureID.TempMeasFahrenheit:
                    ret = "Temperature";
                    break;
                case Sts3xProdMeasureID.TempMeasTickST:
                    ret = "Temperatue Raw";
                    break;
                default:
                    throw new Exception("Sts3xProdMeasType.ToString: unknown enum value.");
            }
            return ret;
        }

        /// <summary>
        /// Returns the same text as AxisLable for every listed ID.
        /// </summary>
        public override string LogHeader()
        {
            string ret;
            switch (ID)
            {
                case Sts3xProdMeasureID.TempMeasCelsius:
                    ret = "Temperature";
                    break;
                case Sts3xProdMeasureID.TempMeasFahrenheit:
                    ret = "Temperature";
                    break;
                case Sts3xProdMeasureID.TempMeasTickST:
                    ret = "Temperatue Raw";
                    break;
                default:
                    throw new Exception("Sts3xProdMeasType.ToString: unknown enum value.");
            }
            return ret;
        }

        /// <summary>
        /// Compares the exact runtime type, so a subclass instance with the same ID returns false,
        /// unlike Equals. A null argument throws NullReferenceException from GetType.
        /// </summary>
        public override bool IsEqual(ProdMeasType aProdMeasType)
        {
            if (aProdMeasType.GetType() != typeof(Sts3xProdMeasType))
            {
                return false;
            }
            Sts3xProdMeasType anSts3xProdMeasType = (Sts3xProdMeasType)aProdMeasType;
            if (anSts3xProdMeasType.ID != ID)
            {
                return false;
            }

            return true;
        }

        // get the number of decimals to display in a gello of the value of the property of a summary item.
        public override int GetNbrOfDecimals()
        {
            // Both converted temperatures show 2 decimals, while the raw tick output shows 0.
            int ret = 0;
            switch (ID)
            {
                case Sts3xProdMeasureID.TempMeasCelsius:
                    ret = 2;
                    break;
                case Sts3xProdMeasureID.TempMeasFahrenheit:
                    ret = 2;
                    break;
                case Sts3xProdMeasureID.TempMeasTickST:
                    ret = 0;
                    break;
                default:
                    throw new Exception("Sts3xProdMeasType.GetNbrOfDecimals: unknown enum value.");
            }
            return ret;
        }
        /// <summary>
        /// Read-only view of the stored ID, used by the switches above and by other instances when
        /// comparing.
        /// </summary>
        public Sts3xProdMeasureID ID
        {
            get { return _ID; }
        }
    }

}
