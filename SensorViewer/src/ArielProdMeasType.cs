/*
 * Maps one of six pressure or temperature measurement kinds, held in a single enum ID, to display
 * text and a count of decimals. ToString names quantity, scaling and unit. AxisLable keeps only
 * the quantity, so linearized and raw readings of one quantity share an axis title. LogHeader
 * keeps quantity and scaling but drops the unit. Every switch throws for an ID without a case, so
 * a new enum member needs a case in each, and Equals, GetHashCode, Clone and IsEqual all rest on
 * the ID alone.
 */
using System;


namespace SensorViewer
{
    public class ArielProdMeasType : ProdMeasType
    {
        #region Members

        /// <summary>
        /// Only state of the class. A constructor assigns it, and the read-only ID property exposes
        /// it, so it is fixed after construction.
        /// </summary>
        private ArielProdMeasureID _ID;

        #endregion


        #region Constructor / Destructor

        public ArielProdMeasType(ArielProdMeasureID aMeasureID) : base()
        {
            _ID = aMeasureID;
        }


        /// <summary>
        /// Copy constructor used by Clone; the ID is the whole state, and as an enum it is copied
        /// by value.
        /// </summary>
        public ArielProdMeasType(ArielProdMeasType aArielProdMeasType) : base()
        {
            _ID = aArielProdMeasType._ID;
        }


        /// <summary>
        /// Leaves ID at the enum default of zero; reachable only from subclasses.
        /// </summary>
        protected ArielProdMeasType(): base()
        {
        }

        #endregion


        #region Methodes / Properties

        public override object Clone()
        {
            return new ArielProdMeasType(this);
        }


        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            // Returns false for null or for any object that is not this class or a subclass of it;
            // otherwise only the IDs decide.
            ArielProdMeasType lProdMeas = obj as ArielProdMeasType;
            if ((object)lProdMeas == null)
                return false;

            return (ID.Equals(lProdMeas.ID));   // Return true if the fields match
        }


        public override int GetHashCode()
        {
            // The hash is the ID's integer value, consistent with Equals, which compares only the
            // ID.
            return Convert.ToInt32(_ID);
        }


        public override string ToString()
        {
            string lStr;

            switch (ID)
            {
                case ArielProdMeasureID.PressMeasLinPa:
                    lStr = "Pressure lin [Pa]";
                    break;

                case ArielProdMeasureID.PressMeasTickLin:
                    lStr = "Pressure lin [Ticks]";
                    break;

                case ArielProdMeasureID.PressMeasTickRaw:
                    lStr = "Pressure raw [Ticks]";
                    break;

                case ArielProdMeasureID.TempMeasLinC:
                    lStr = "Temperature lin [°C]";
                    break;

                case ArielProdMeasureID.TempMeasLinF:
                    lStr = "Temperature lin [°F]";
                    break;

                case ArielProdMeasureID.TempMeasTickRaw:
                    lStr = "Temperature raw [Tick]";
                    break;

                default:
                    throw new Exception("ArielProdMeasType.ToString: unknown enum value.");
            }
            return lStr;
        }


        public override string AxisLable()
        {
            string lStr;

            // All three pressure IDs map to "Pressure" and all three temperature IDs to
            // "Temperature", so the axis title alone does not tell ticks from Pa or °C from °F.
            switch (ID)
            {
                case ArielProdMeasureID.PressMeasLinPa:
                    lStr = "Pressure";
                    break;

                case ArielProdMeasureID.PressMeasTickLin:
                    lStr = "Pressure";
                    break;

                case ArielProdMeasureID.PressMeasTickRaw:
                    lStr = "Pressure";
                    break;

                case ArielProdMeasureID.TempMeasLinC:
                    lStr = "Temperature";
                    break;

                case ArielProdMeasureID.TempMeasLinF:
                    lStr = "Temperature";
                    break;

                case ArielProdMeasureID.TempMeasTickRaw:
                    lStr = "Temperature";
                    break;

                default:
                    throw new Exception("ArielProdMeasType.ToString: unknown enum value.");
            }
            return lStr;
        }

        public override string LogHeader()
        {
            string lStr;

            // Headers carry no unit: PressMeasLinPa and PressMeasTickLin both yield "Pressure
            // lin", and TempMeasLinC and TempMeasLinF both yield "Temperature lin".
            switch (ID)
            {
                case ArielProdMeasureID.PressMeasLinPa:
                    lStr = "Pressure lin";
                    break;

                case ArielProdMeasureID.PressMeasTickLin:
                    lStr = "Pressure lin";
                    break;

                case ArielProdMeasureID.PressMeasTickRaw:
                    lStr = "Pressure raw";
                    break;

                case ArielProdMeasureID.TempMeasLinC:
                    lStr = "Temperature lin";
                    break;

                case ArielProdMeasureID.TempMeasLinF:
                    lStr = "Temperature lin";
                    break;

                case ArielProdMeasureID.TempMeasTickRaw:
                    lStr = "Temperature raw";
                    break;

                default:
                    throw new Exception("ArielProdMeasType.ToString: unknown enum value.");
            }
            return lStr;
        }


        /// <summary>
        /// Both type tests run because of the single &amp;. The result is false unless the argument
        /// is exactly this class or a subclass, and then the IDs decide. A null argument throws
        /// NullReferenceException at GetType.
        /// </summary>
        public override bool IsEqual(ProdMeasType aProdMeasType)
        {
            // check that aProdMeasType is ArielProdmeasType
            if (aProdMeasType.GetType() != typeof(ArielProdMeasType) &
                aProdMeasType.GetType().IsSubclassOf(typeof(ArielProdMeasType)) == false)
            {
                return false;
            }

            // Reached only for this class or a subclass, so the cast does not throw.
            if (((ArielProdMeasType)aProdMeasType).ID != this.ID)
            {
                return false;
            }
            return true;
        }


        public override int GetNbrOfDecimals()
        {
            int lNbrOfDecimals;

            // The three tick IDs get 0 decimals, Pa gets 3, and both temperature scales get 1; for
            // example, 101325 Pa carries three digits as 101325.000. The cases are not in the
            // order of ToString, so check each ID when adding one.
            switch (ID)
            {
                case ArielProdMeasureID.PressMeasLinPa:
                    lNbrOfDecimals = 3;
                    break;

                case ArielProdMeasureID.PressMeasTickLin:
                    lNbrOfDecimals = 0;
                    break;

                case ArielProdMeasureID.TempMeasTickRaw:
                    lNbrOfDecimals = 0;
                    break;

                case ArielProdMeasureID.TempMeasLinC:
                    lNbrOfDecimals = 1;
                    break;

                case ArielProdMeasureID.TempMeasLinF:
                    lNbrOfDecimals = 1;
                    break;

                case ArielProdMeasureID.PressMeasTickRaw:
                    lNbrOfDecimals = 0;
                    break;

                default:
                    throw new Exception("ArielProdMeasType.GetNbrOfDecimals: unknown enum value.");
            }
            return lNbrOfDecimals;
        }

        #endregion


        #region Getter / Setter

        public ArielProdMeasureID ID
        {
            get
            {
                return _ID;
            }
        }

        #endregion
    }
}
