/*
 * Describes one STS2x temperature measurement by wrapping a Sts2xProdMeasureID and mapping it to a
 * display name, an axis label, a log header and a decimal count. Every mapping is a switch that
 * throws for values it does not list. Equals accepts subclasses through an as cast, while IsEqual
 * requires exactly this class, so the two checks can give different answers for a derived instance
 * with the same ID.
 */
using System;

namespace SensorViewer
{
    public class Sts2xProdMeasType : ProdMeasType
    {
        /// <summary>
        /// The only state; set by a constructor and never changed afterwards, so hash and equality
        /// stay stable for the life of the instance.
        /// </summary>
        private Sts2xProdMeasureID _ID;

        public Sts2xProdMeasType(Sts2xProdMeasureID aMeasureID)
        {
            _ID = aMeasureID;
        }

        /// <summary>
        /// Copy constructor behind Clone; copying the ID copies everything the class holds.
        /// </summary>
        public Sts2xProdMeasType(Sts2xProdMeasType aSts2xProdMeasType)
        {
            _ID = aSts2xProdMeasType._ID;
        }

        /// <summary>
        /// Protected so that subclasses can be built without an ID; the field then holds the enum's
        /// default value.
        /// </summary>
        protected Sts2xProdMeasType()
        {
        }

        public override object Clone()
        {
            return new Sts2xProdMeasType(this);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            Sts2xProdMeasType asSts2xProdMeasType = obj as Sts2xProdMeasType;
            if ((object)asSts2xProdMeasType == null)
            {
                return false;
            }

            return ID.Equals(asSts2xProdMeasType.ID);
        }

        /// <summary>
        /// The enum's underlying integer is the hash, so equal IDs always hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return Convert.ToInt32(_ID);
        }

        public override string ToString()
        {
            string ret;
            switch (ID)
            {
                case Sts2xProdMeasureID.TempMeasCelsius:
                    ret = "Temperature Celsius";
                    break;
                case Sts2xProdMeasureID.TempMeasFahrenheit:
                    ret = "Temperature Fahrenheit";
                    break;
                case Sts2xProdMeasureID.TempMeasTickST:
                    ret = "Temp Output ST [Tick]";
                    break;
                default:
                    throw new Exception("Sts2xProdMeasType.ToString: unknown enum value.");
            }

            return ret;
        }

        /// <summary>
        /// Celsius and Fahrenheit both label the axis "Temperature", so the unit is not carried by
        /// the label.
        /// </summary>
        public override string AxisLable()
        {
            string ret;
            switch (ID)
            {
                case Sts2xProdMeasureID.TempMeasCelsius:
                    ret = "Temperature";
                    break;
                case Sts2xProdMeasureID.TempMeasFahrenheit:
                    ret = "Temperature";
                    break;
                case Sts2xProdMeasureID.TempMeasTickST:
                    ret = "Temperatue Raw";
                    break;
                default:
                    throw new Exception("Sts2xProdMeasType.ToString: unknown enum value.");
            }

            return ret;
        }

        /// <summary>
        /// Gives the same text as AxisLable for each of the three IDs.
        /// </summary>
        public override string LogHeader()
        {
            string ret;
            switch (ID)
            {
                case Sts2xProdMeasureID.TempMeasCelsius:
                    ret = "Temperature";
                    break;
                case Sts2xProdMeasureID.TempMeasFahrenheit:
                    ret = "Temperature";
                    break;
                case Sts2xProdMeasureID.TempMeasTickST:
                    ret = "Temperatue Raw";
                    break;
                default:
                    throw new Exception("Sts2xProdMeasType.ToString: unknown enum value.");
            }

            return ret;
        }

        /// <summary>
        /// Exact type match only: an instance of a class derived from Sts2xProdMeasType returns
        /// false here even with the same ID. A null argument throws NullReferenceException from
        /// GetType.
        /// </summary>
        public override bool IsEqual(ProdMeasType aProdMeasType)
        {
            if (aProdMeasType.GetType() != typeof(Sts2xProdMeasType))
            {
                return false;
            }
            Sts2xProdMeasType anSts2xProdMeasType = (Sts2xProdMeasType)aProdMeasType;
            if (anSts2xProdMeasType.ID != ID)
            {
                return false;
            }

            return true;
        }

        // get the number of decimals to display in a gello of the value of the property of a summary item.
        public override int GetNbrOfDecimals()
        {
            // Converted temperatures in either unit show 2 decimals; the raw tick output shows 0.
            int ret = 0;
            switch (ID)
            {
                case Sts2xProdMeasureID.TempMeasCelsius:
                    ret = 2;
                    break;
                case Sts2xProdMeasureID.TempMeasFahrenheit:
                    ret = 2;
                    break;
                case Sts2xProdMeasureID.TempMeasTickST:
                    ret = 0;
                    break;
                default:
                    throw new Exception("Sts2xProdMeasType.GetNbrOfDecimals: unknown enum value.");
            }

            return ret;
        }


        /// <summary>
        /// Read-only view of the stored ID, used by all the switches and by other instances'
        /// equality checks.
        /// </summary>
        public Sts2xProdMeasureID ID
        {
            get { return _ID; }
        }
    }

}
