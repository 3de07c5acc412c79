/*
 * Describes one of three voltmeter measurement kinds, held in a single enum ID, and turns that ID
 * into display text: a long name, an axis label, a log column header, a tooltip and a count of
 * decimals. Every text method switches on the same ID and throws for a value that has no case, so
 * a new enum member needs a case in each switch. Equality, hash code and cloning all rest on the
 * ID alone, so two instances with the same ID are interchangeable.
 */
using System;


namespace SensorViewer
{
    public class Ads1100VoltmeterProdMeasType : ProdMeasType
    {
        #region Members

        /// <summary>
        /// Sole state of the class. A constructor sets it, and the ID property has no setter, so an
        /// instance's kind never changes after construction.
        /// </summary>
        private Ads1100VoltmeterProdMeasID _ID;

        #endregion


        #region Constructor / Destructor

        public Ads1100VoltmeterProdMeasType(Ads1100VoltmeterProdMeasID aMeasureID) : base()
        {
            _ID = aMeasureID;
        }


        /// <summary>
        /// Copy constructor behind Clone; copying the ID copies the whole state.
        /// </summary>
        public Ads1100VoltmeterProdMeasType(Ads1100VoltmeterProdMeasType aAtlasProdMeasType) : base()
        {
            _ID = aAtlasProdMeasType._ID;
        }


        /// <summary>
        /// Leaves the ID at the enum's default value of zero; only subclasses can call it.
        /// </summary>
        protected Ads1100VoltmeterProdMeasType(): base()
        {
        }

        #endregion


        #region Methodes / Properties

        public override object Clone()
        {
            return new Ads1100VoltmeterProdMeasType(this);
        }


        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            // The as cast yields null for any other type, so an object of a different measurement
            // class is unequal, while subclasses pass; the cast to object makes the null test a
            // plain reference comparison.
            Ads1100VoltmeterProdMeasType lProdMeas = obj as Ads1100VoltmeterProdMeasType;
            if ((object)lProdMeas == null)
                return false;

            return (ID.Equals(lProdMeas.ID));   // Return true if the fields match
        }


        public override int GetHashCode()
        {
            // The enum's integer value serves as the hash, so equal IDs give equal hashes, as
            // Equals requires.
            return Convert.ToInt32(_ID);
        }


        public override string ToString()
        {
            string lStr;

            // ToString and LogHeader yield identical text for each ID; AxisLable leaves out the
            // parenthesised scale note.
            switch (ID)
            {
                case Ads1100VoltmeterProdMeasID.VoltageNormalized:
                    lStr = "Normalized Voltage (1.0 = VREF)";
                    break;

                case Ads1100VoltmeterProdMeasID.VoltagePercent:
                    lStr = "Voltage in Percent of VREF (100% = VREF)";
                    break;

                case Ads1100VoltmeterProdMeasID.Voltage:
                    lStr = "Voltage";
                    break;

                default:
                    throw new Exception("Ads1100VoltmeterProdMeasType.GetToolTipString: unknown enum value.");
            }
            return lStr;
        }


        public override string AxisLable()
        {
            string lStr;

            switch (ID)
            {
                case Ads1100VoltmeterProdMeasID.VoltageNormalized:
                    lStr = "Normalized Voltage";
                    break;

                case Ads1100VoltmeterProdMeasID.VoltagePercent:
                    lStr = "Voltage in Percent of VREF";
                    break;

                case Ads1100VoltmeterProdMeasID.Voltage:
                    lStr = "Voltage";
                    break;

                default:
                    throw new Exception("Ads1100VoltmeterProdMeasType.GetToolTipString: unknown enum value.");
            }
            return lStr;
        }

        public override string LogHeader()
        {
            string lStr;

            switch (ID)
            {
                case Ads1100VoltmeterProdMeasID.VoltageNormalized:
                    lStr = "Normalized Voltage (1.0 = VREF)";
                    break;

                case Ads1100VoltmeterProdMeasID.VoltagePercent:
                    lStr = "Voltage in Percent of VREF (100% = VREF)";
                    break;

                case Ads1100VoltmeterProdMeasID.Voltage:
                    lStr = "Voltage";
                    break;

                default:
                    throw new Exception("Ads1100VoltmeterProdMeasType.GetToolTipString: unknown enum value.");
            }
            return lStr;
        }


        /// <summary>
        /// The non-short-circuit &amp; evaluates both type tests, and the method returns false only
        /// when the argument is neither exactly this class nor a subclass of it. A null argument
        /// throws NullReferenceException at GetType, unlike Equals, which returns false.
        /// </summary>
        public override bool IsEqual(ProdMeasType aProdMeasType)
        {
            // check that aProdMeasType is Ads1100VoltmeterProdMeasType
            if (aProdMeasType.GetType() != typeof(Ads1100VoltmeterProdMeasType) &
                aProdMeasType.GetType().IsSubclassOf(typeof(Ads1100VoltmeterProdMeasType)) == false)
            {
                return false;
            }

            // The type test above admitted only this class or a subclass, so this cast does not
            // throw.
            if (((Ads1100VoltmeterProdMeasType)aProdMeasType).ID != this.ID)
            {
                return false;
            }
            return true;
        }


        public override int GetNbrOfDecimals()
        {
            int lNbrOfDecimals;

            // Normalized values get 5 decimals, percent and volts 3. For a reading at half of VREF
            // this gives 0.50000 normalized and 50.000 percent.
            switch (ID)
            {
                case Ads1100VoltmeterProdMeasID.VoltageNormalized:
                    lNbrOfDecimals = 5;
                    break;

                case Ads1100VoltmeterProdMeasID.VoltagePercent:
                    lNbrOfDecimals = 3;
                    break;

                case Ads1100VoltmeterProdMeasID.Voltage:
                    lNbrOfDecimals = 3;
                    break;

                default:
                    throw new Exception("Ads1100VoltmeterProdMeasType.GetToolTipString: unknown enum value.");
            }
            return lNbrOfDecimals;
        }


        public override string GetToolTipString()
        {
            string lStr;

            // Each tooltip states the value range. Normalized 0 to 1 and percent 0 to 100 both
            // span 0 to VREF, matching the "1.0 = VREF" and "100% = VREF" notes in ToString.
            switch (ID)
            {
                case Ads1100VoltmeterProdMeasID.VoltageNormalized:
                    lStr = "Normalized Voltage in range [0...1]";
                    break;

                case Ads1100VoltmeterProdMeasID.VoltagePercent:
                    lStr = "Voltage in Percent fullscale [0...100]";
                    break;

                case Ads1100VoltmeterProdMeasID.Voltage:
                    lStr = "Voltage in Volts [0...VREF]";
                    break;

                default:
                    throw new Exception("Ads1100VoltmeterProdMeasType.GetToolTipString: unknown enum value.");
            }
            return lStr;
        }

        #endregion


        #region Getter / Setter

        public Ads1100VoltmeterProdMeasID ID
        {
            get
            {
                return _ID;
            }
        }

        #endregion
    }
}
