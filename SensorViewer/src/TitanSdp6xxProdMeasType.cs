/*
 * Describes one SDP6xx differential pressure measurement with its own TitanSdp6xxProdMeasureID
 * while deriving from TitanProdMeasType. Its ID field and ID property hide the base ones, and
 * every text, decimal, equality and hash method is overridden to use this class's ID. Code that
 * sees an instance as TitanProdMeasType still reads the base ID property, because new hides it
 * rather than overriding it. Each switch covers three IDs and throws for anything else.
 */
using System;

namespace SensorViewer
{
    public class TitanSdp6xxProdMeasType : TitanProdMeasType
    {
        /// <summary>
        /// A separate field from the base's private one; members declared in the base never read
        /// this value.
        /// </summary>
        private TitanSdp6xxProdMeasureID _ID;

        /// <summary>
        /// Sets only this class's ID; the base part is built by the base's protected parameterless
        /// constructor.
        /// </summary>
        public TitanSdp6xxProdMeasType(TitanSdp6xxProdMeasureID aMeasureID)
        {
            _ID = aMeasureID;
        }

        /// <summary>
        /// Copies both IDs: the base copy constructor copies the base's stored value, then this
        /// class's own ID is copied.
        /// </summary>
        public TitanSdp6xxProdMeasType(TitanSdp6xxProdMeasType aTitanSdp6xxProdMeasType)
            : base(aTitanSdp6xxProdMeasType)
        {
            _ID = aTitanSdp6xxProdMeasType._ID;
        }

        /// <summary>
        /// Private; creates an instance whose IDs are both left at their enum defaults.
        /// </summary>
        private TitanSdp6xxProdMeasType()
        {
        }

        /// <summary>
        /// Returns a TitanSdp6xxProdMeasType, so the clone keeps the pressure texts and this
        /// class's ID.
        /// </summary>
        public override object Clone()
        {
            return new TitanSdp6xxProdMeasType(this);
        }

        /// <summary>
        /// Equal only when the other object is a TitanSdp6xxProdMeasType or a subclass of it and
        /// the pressure IDs match; a plain TitanProdMeasType is never equal here.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            TitanSdp6xxProdMeasType asTitanSdp6xxProdMeasType = obj as TitanSdp6xxProdMeasType;
            if ((object)asTitanSdp6xxProdMeasType == null)
            {
                return false;
            }

            return (ID.Equals(asTitanSdp6xxProdMeasType.ID));
        }

        /// <summary>
        /// Hashes this class's ID, not the base one, matching what Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            return Convert.ToInt32(ID);
        }

        public override string ToString()
        {
            string ret = null;
            switch (ID)
            {
                case TitanSdp6xxProdMeasureID.DpMeasLinPa:
                    ret = "Differential Pressure [Pa]";
                    break;
                case TitanSdp6xxProdMeasureID.DpMeasLinInchWater:
                    ret = "Differential Pressure [inch water]";
                    break;
                case TitanSdp6xxProdMeasureID.DpMeasTickRaw:
                    ret = "Differential Pressure [Raw Tick]";
                    break;
                default:
                    throw new Exception("TitanSdp6xxProdMeasType.ToString: unknown enum value.");
            }

            return ret;
        }

        /// <summary>
        /// Pascal and inch-of-water readings share "Differential pressure"; only the raw tick value
        /// is labelled separately.
        /// </summary>
        public override string AxisLable()
        {
            string ret;
            switch (ID)
            {
                case TitanSdp6xxProdMeasureID.DpMeasLinPa:
                    ret = "Differential pressure";
                    break;
                case TitanSdp6xxProdMeasureID.DpMeasLinInchWater:
                    ret = "Differential pressure";
                    break;
                case TitanSdp6xxProdMeasureID.DpMeasTickRaw:
                    ret = "Differential pressure raw";
                    break;
                default:
                    throw new Exception("TitanSdp6xxProdMeasType.ToString: unknown enum value.");
            }

            return ret;
        }

        /// <summary>
        /// Returns the same text as AxisLable for each of the three IDs.
        /// </summary>
        public override string LogHeader()
        {
            string ret;
            switch (ID)
            {
                case TitanSdp6xxProdMeasureID.DpMeasLinPa:
                    ret = "Differential pressure";
                    break;
                case TitanSdp6xxProdMeasureID.DpMeasLinInchWater:
                    ret = "Differential pressure";
                    break;
                case TitanSdp6xxProdMeasureID.DpMeasTickRaw:
                    ret = "Differential pressure raw";
                    break;
                default:
                    throw new Exception("TitanSdp6xxProdMeasType.ToString: unknown enum value.");
            }

            return ret;
        }
        /// <summary>
        /// Overrides the base check so that the comparison uses the pressure ID; a plain
        /// TitanProdMeasType argument returns false. A null argument throws NullReferenceException
        /// from GetType.
        /// </summary>
        public override bool IsEqual(ProdMeasType aProdMeasType)
        {
            if ( (aProdMeasType.GetType() != typeof(TitanSdp6xxProdMeasType)) &&
                 (!aProdMeasType.GetType().IsSubclassOf(typeof(TitanSdp6xxProdMeasType))) )
            {
                return false;
            }
            TitanSdp6xxProdMeasType anTitanSdp6xxProdMeasType = (TitanSdp6xxProdMeasType)aProdMeasType;
            if (anTitanSdp6xxProdMeasType.ID != ID)
            {
                return false;
            }

            return true;
        }

        // get the number of decimals to display in a gello of the value of the property of a summary item.
        public override int GetNbrOfDecimals()
        {
            // Pascal shows 3 decimals and inches of water show 5, since the same pressure gives a
            // much smaller number in inches of water; raw ticks show 0.
            int ret = 0;
            switch (ID)
            {
                case TitanSdp6xxProdMeasureID.DpMeasLinPa:
                    ret = 3;
                    break;
                case TitanSdp6xxProdMeasureID.DpMeasLinInchWater:
                    ret = 5;
                    break;
                case TitanSdp6xxProdMeasureID.DpMeasTickRaw:
                    ret = 0;
                    break;
                default:
                    throw new Exception("TitanSdp6xxProdMeasType.GetNbrOfDecimals: unknown enum value.");
            }

            return ret;
        }
        /// <summary>
        /// new hides the base's ID; it is only seen through a TitanSdp6xxProdMeasType reference,
        /// while a TitanProdMeasType reference still returns the base value.
        /// </summary>
        public new TitanSdp6xxProdMeasureID ID
        {
            get { return _ID; }
        }
    }
}
