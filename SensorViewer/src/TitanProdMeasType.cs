/*
 * Maps a TitanProdMeasureID to display text and a decimal count for Titan-based sensors. It is the
 * base of the LiquiFlow and SDP6xx measurement types in this namespace. The ID is held in a
 * private field, set only by the constructors and read through the ID property, which subclasses
 * use to reach it. IsEqual also accepts subclasses, so an instance of a derived type that carries
 * the same base ID matches.
 */
using System;

namespace SensorViewer
{
    public class TitanProdMeasType : ProdMeasType
    {
        /// <summary>
        /// Private, so subclasses read it only through the ID property and set it only through the
        /// constructors below.
        /// </summary>
        private TitanProdMeasureID _ID;
        /// <summary>
        /// Stores the measure as given; an unnamed enum value passes here and only throws once a
        /// text method reaches its default case.
        /// </summary>
        public TitanProdMeasType(TitanProdMeasureID aMeasureID)
        {
            _ID = aMeasureID;
        }

        /// <summary>
        /// Copy constructor used by Clone and by the subclass copy constructors. A null argument
        /// throws NullReferenceException.
        /// </summary>
        public TitanProdMeasType(TitanProdMeasType aTitanProdMeasType)
        {
            _ID = aTitanProdMeasType._ID;
        }

        /// <summary>
        /// Protected so that subclasses can be built without an ID; the field then keeps the enum's
        /// default value.
        /// </summary>
        protected TitanProdMeasType()
        {
        }

        /// <summary>
        /// Always returns a plain TitanProdMeasType; subclasses override Clone to keep their own
        /// type.
        /// </summary>
        public override object Clone()
        {
            return new TitanProdMeasType(this);
        }

        /// <summary>
        /// Equal when the other object is a TitanProdMeasType or a subclass of it and the IDs
        /// match; null or other types give false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            TitanProdMeasType asTitanProdMeasType = obj as TitanProdMeasType;
            if ((object)asTitanProdMeasType == null)
            {
                return false;
            }

            return (ID.Equals(asTitanProdMeasType.ID));
        }

        /// <summary>
        /// Hash is the enum's underlying integer, so equal IDs always hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return Convert.ToInt32(ID);
        }

        /// <summary>
        /// Long names with the unit in parentheses, such as "Temp Measurement (Lin °C)"; any value
        /// outside the seven cases throws.
        /// </summary>
        public override string ToString()
        {
            string ret = null;
            switch (ID)
            {
                case TitanProdMeasureID.FlowMeasTickRaw:
                    ret = "Flow Measurement (Raw Tick)";
                    break;
                case TitanProdMeasureID.TempMeasTickRaw:
                    ret = "Temp Measurement (Raw Tick)";
                    break;
                case TitanProdMeasureID.TempMeasLinCelsius:
                    ret = "Temp Measurement (Lin °C)";
                    break;
                case TitanProdMeasureID.TempMeasLinFahrenheit:
                    ret = "Temp Measurement (Lin °F)";
                    break;
                case TitanProdMeasureID.VddMeasTickRaw:
                    ret = "VDD Measurement (Raw Tick)";
                    break;
                case TitanProdMeasureID.VddMeasLin:
                    ret = "VDD Measurement (Lin V)";
                    break;
                case TitanProdMeasureID.FlowMeasLin:
                    ret = "Flow Measurement (Lin)";
                    break;
                default:
                    throw new Exception("TitanProdMeasType.ToString: unknown enum value.");

            }
            return ret;
        }

        /// <summary>
        /// Both linearized temperature units share "Temperature linearized", so the axis label does
        /// not show the unit.
        /// </summary>
        public override string AxisLable()
        {
            string ret;
            switch (ID)
            {
                case TitanProdMeasureID.FlowMeasTickRaw:
                    ret = "Flow raw";
                    break;
                case TitanProdMeasureID.TempMeasTickRaw:
                    ret = "Temperature raw";
                    break;
                case TitanProdMeasureID.TempMeasLinCelsius:
                    ret = "Temperature linearized";
                    break;
                case TitanProdMeasureID.TempMeasLinFahrenheit:
                    ret = "Temperature linearized";
                    break;
                case TitanProdMeasureID.VddMeasTickRaw:
                    ret = "VDD raw";
                    break;
                case TitanProdMeasureID.VddMeasLin:
                    ret = "VDD lin";
                    break;
                case TitanProdMeasureID.FlowMeasLin:
                    ret = "Flow linearized";
                    break;
                default:
                    throw new Exception("TitanProdMeasType.ToString: unknown enum value.");

            }
            return ret;
        }

        /// <summary>
        /// Differs from AxisLable only for the two linearized temperatures, which are shortened to
        /// "Temperature lin".
        /// </summary>
        public override string LogHeader()
        {
            string ret;
            switch (ID)
            {
                case TitanProdMeasureID.FlowMeasTickRaw:
                    ret = "Flow raw";
                    break;
                case TitanProdMeasureID.TempMeasTickRaw:
                    ret = "Temperature raw";
                    break;
                case TitanProdMeasureID.TempMeasLinCelsius:
                    ret = "Temperature lin";
                    break;
                case TitanProdMeasureID.TempMeasLinFahrenheit:
                    ret = "Temperature lin";
                    break;
                case TitanProdMeasureID.VddMeasTickRaw:
                    ret = "VDD raw";
                    break;
                case TitanProdMeasureID.VddMeasLin:
                    ret = "VDD lin";
                    break;
                case TitanProdMeasureID.FlowMeasLin:
                    ret = "Flow linearized";
                    break;
                default:
                    throw new Exception("TitanProdMeasType.ToString: unknown enum value.");

            }
            return ret;
        }

        /// <summary>
        /// Accepts this class or any subclass, so a TitanLiquiFlowProdMeasType with the same ID
        /// counts as equal. A null argument throws NullReferenceException from GetType.
        /// </summary>
        public override bool IsEqual(ProdMeasType aProdMeasType)
        {
            if ( (aProdMeasType.GetType() != typeof(TitanProdMeasType)) && 
                 (!aProdMeasType.GetType().IsSubclassOf(typeof(TitanProdMeasType))) )
            {   
                return false;
            }
            // Safe by the check above; after the cast, ID is this class's property, even for a
            // subclass that declares its own ID.
            TitanProdMeasType anTitanProdMeasType = (TitanProdMeasType)aProdMeasType;
            if (anTitanProdMeasType.ID != ID)
            {
                return false;
            }

            return true;
        }

        // get the number of decimals to display in a gello of the value of the property of a summary item.
        public override int GetNbrOfDecimals()
        {
            // Raw ticks show 0 decimals, linearized temperatures 2, and linearized VDD and flow 3.
            int ret = 0;
            switch (ID)
            {
                case TitanProdMeasureID.FlowMeasTickRaw:
                    ret = 0;
                    break;
                case TitanProdMeasureID.TempMeasTickRaw:
                    ret = 0;
                    break;
                case TitanProdMeasureID.TempMeasLinCelsius:
                    ret = 2;
                    break;
                case TitanProdMeasureID.TempMeasLinFahrenheit:
                    ret = 2;
                    break;
                case TitanProdMeasureID.VddMeasTickRaw:
                    ret = 0;
                    break;
                case TitanProdMeasureID.VddMeasLin:
                    ret = 3;
                    break;
                case TitanProdMeasureID.FlowMeasLin:
                    ret = 3;
                    break;
                default:
                    throw new Exception("TitanProdMeasType.GetNbrOfDecimals: unknown enum value.");
            }

            return ret;
        }

        /// <summary>
        /// Not virtual; TitanSdp6xxProdMeasType declares its own ID with new, so code holding a
        /// TitanProdMeasType reference always reads this property.
        /// </summary>
        public TitanProdMeasureID ID
        {
            get { return _ID; }
        }
    }
}
