/*
 * Maps one of eight flow or temperature measurement kinds, held in a single enum ID, to display
 * text and a count of decimals. ToString, AxisLable, LogHeader and GetToolTipString give four
 * wordings of the same kind, from a name with unit to a short axis title to a multi-line
 * description, and GetNbrOfDecimals gives the digits after the point. Every switch throws for an
 * ID without a case, so a new enum member needs a case in all five. Equals, GetHashCode, Clone and
 * IsEqual compare or copy only the ID, the single field.
 */
using System;


namespace SensorViewer
{
    public class AtlasProdMeasType : ProdMeasType
    {
        #region Members

        /// <summary>
        /// Sole state. A constructor sets it and the ID property offers no setter, so the kind is
        /// fixed for the instance's lifetime.
        /// </summary>
        private AtlasProdMeasureID _ID;

        #endregion


        #region Constructor / Destructor

        /// <summary>
        /// No check is made here, so an enum value without a named member is accepted and fails
        /// only when a text or decimal method reaches its default branch.
        /// </summary>
        public AtlasProdMeasType(AtlasProdMeasureID aMeasureID) : base()
        {
            _ID = aMeasureID;
        }


        /// <summary>
        /// Copy constructor behind Clone; copying the ID copies everything.
        /// </summary>
        public AtlasProdMeasType(AtlasProdMeasType aAtlasProdMeasType) : base()
        {
            _ID = aAtlasProdMeasType._ID;
        }


        /// <summary>
        /// Leaves the ID at the enum's zero default; only subclasses can call it.
        /// </summary>
        protected AtlasProdMeasType(): base()
        {
        }

        #endregion


        #region Methodes / Properties

        /// <summary>
        /// The ID is an enum, a value type, so the clone shares nothing with the source.
        /// </summary>
        public override object Clone()
        {
            return new AtlasProdMeasType(this);
        }


        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            // The as cast lets subclasses through and turns every other type into null, which
            // makes the object unequal.
            AtlasProdMeasType lProdMeas = obj as AtlasProdMeasType;
            if ((object)lProdMeas == null)
                return false;

            return (ID.Equals(lProdMeas.ID));   // Return true if the fields match
        }


        public override int GetHashCode()
        {
            // The enum's integer value is the hash; since Equals also looks only at the ID, equal
            // objects hash alike.
            return Convert.ToInt32(_ID);
        }


        public override string ToString()
        {
            string lStr;

            // The three default flow IDs differ only by averaging window: 16 readings, 8 readings,
            // or none.
            switch (ID)
            {
                case AtlasProdMeasureID.FlowMeasDefaultMA16:
                    lStr = "Flow (16 data running average) [Lin]";
                    break;

                case AtlasProdMeasureID.FlowMeasDefaultMA8:
                    lStr = "Flow (8 data running average) [Lin]";
                    break;

                case AtlasProdMeasureID.FlowMeasDefault:
                    lStr = "Flow default";
                    break;

                case AtlasProdMeasureID.FlowMeasRaw:
                    lStr = "Flow [Raw Ticks]";
                    break;

                case AtlasProdMeasureID.FlowMeasLin:
                    lStr = "Flow [Lin]";
                    break;

                case AtlasProdMeasureID.TempMeasRaw:
                    lStr = "Temperature [Raw Ticks]";
                    break;

                case AtlasProdMeasureID.TempMeasLinC:
                    lStr = "Temperature lin [°C]";
                    break;

                case AtlasProdMeasureID.TempMeasLinF:
                    lStr = "Temperature lin [°F]";
                    break;

                default:
                    throw new Exception("AtlasProdMeasType.ToString: unknown enum value.");
            }
            return lStr;
        }


        public override string AxisLable()
        {
            string lStr;

            // Each flow ID gets its own axis title, for example "Flow mean 16" against "Flow raw",
            // while all three temperature IDs share "Temperature", so raw ticks and °C or °F
            // readings are not told apart by the axis.
            switch (ID)
            {
                case AtlasProdMeasureID.FlowMeasDefaultMA16:
                    lStr = "Flow mean 16";
                    break;

                case AtlasProdMeasureID.FlowMeasDefaultMA8:
                    lStr = "Flow mean 8";
                    break;

                case AtlasProdMeasureID.FlowMeasDefault:
                    lStr = "Flow";
                    break;

                case AtlasProdMeasureID.FlowMeasRaw:
                    lStr = "Flow raw";
                    break;

                case AtlasProdMeasureID.FlowMeasLin:
                    lStr = "Flow lin";
                    break;

                case AtlasProdMeasureID.TempMeasRaw:
                    lStr = "Temperature";
                    break;

                case AtlasProdMeasureID.TempMeasLinC:
                    lStr = "Temperature";
                    break;

                case AtlasProdMeasureID.TempMeasLinF:
                    lStr = "Temperature";
                    break;

                default:
                    throw new Exception("AtlasProdMeasType.ToString: unknown enum value.");
            }
            return lStr;
        }

        public override string LogHeader()
        {
            string lStr;

            // Headers for the default-setting flow IDs keep the word "default" and the averaging
            // count. Both linearized temperature scales give the same "Temperature lin" header.
            switch (ID)
            {
                case AtlasProdMeasureID.FlowMeasDefaultMA16:
                    lStr = "Flow default mean 16";
                    break;

                case AtlasProdMeasureID.FlowMeasDefaultMA8:
                    lStr = "Flow default mean 8";
                    break;

                case AtlasProdMeasureID.FlowMeasDefault:
                    lStr = "Flow default";
                    break;

                case AtlasProdMeasureID.FlowMeasRaw:
                    lStr = "Flow raw";
                    break;

                case AtlasProdMeasureID.FlowMeasLin:
                    lStr = "Flow lin";
                    break;

                case AtlasProdMeasureID.TempMeasRaw:
                    lStr = "Temperature raw";
                    break;

                case AtlasProdMeasureID.TempMeasLinC:
                    lStr = "Temperature lin";
                    break;

                case AtlasProdMeasureID.TempMeasLinF:
                    lStr = "Temperature lin";
                    break;

                default:
                    throw new Exception("AtlasProdMeasType.ToString: unknown enum value.");
            }
            return lStr;
        }


        /// <summary>
        /// The single &amp; evaluates both type tests, and the result is false only when the
        /// argument is neither exactly this class nor a subclass of it; then the IDs decide. A null
        /// argument throws NullReferenceException at GetType, where Equals returns false.
        /// </summary>
        public override bool IsEqual(ProdMeasType aProdMeasType)
        {
            // check that aProdMeasType is AtlasProdmeasType
            if (aProdMeasType.GetType() != typeof(AtlasProdMeasType) &
                aProdMeasType.GetType().IsSubclassOf(typeof(AtlasProdMeasType)) == false)
            {
                return false;
            }

            // Only this class or a subclass reaches this cast, so it does not throw.
            if (((AtlasProdMeasType)aProdMeasType).ID != this.ID)
            {
                return false;
            }
            return true;
        }


        public override int GetNbrOfDecimals()
        {
            int lNbrOfDecimals;

            // Raw tick IDs get 0 decimals, every linearized or default flow ID gets 3, and both
            // linearized temperatures get 1. For example, a flow of 12.5 carries three digits as
            // 12.500, and 21 °C becomes 21.0.
            switch (ID)
            {
                case AtlasProdMeasureID.FlowMeasDefaultMA16:
                    lNbrOfDecimals = 3;
                    break;

                case AtlasProdMeasureID.FlowMeasDefaultMA8:
                    lNbrOfDecimals = 3;
                    break;

                case AtlasProdMeasureID.FlowMeasDefault:
                    lNbrOfDecimals = 3;
                    break;

                case AtlasProdMeasureID.FlowMeasRaw:
                    lNbrOfDecimals = 0;
                    break;

                case AtlasProdMeasureID.FlowMeasLin:
                    lNbrOfDecimals = 3;
                    break;

                case AtlasProdMeasureID.TempMeasRaw:
                    lNbrOfDecimals = 0;
                    break;

                case AtlasProdMeasureID.TempMeasLinC:
                    lNbrOfDecimals = 1;
                    break;

                case AtlasProdMeasureID.TempMeasLinF:
                    lNbrOfDecimals = 1;
                    break;

                default:
                    throw new Exception("AtlasProdMeasType.GetNbrOfDecimals: unknown enum value.");
            }
            return lNbrOfDecimals;
        }


        public override string GetToolTipString()
        {
            string lStr;

            // The tooltip texts use \n to break lines at about 30 characters, so each tooltip
            // appears as a narrow block; keep that width when editing or adding texts.
            switch (ID)
            {
                case AtlasProdMeasureID.FlowMeasDefaultMA16:
                    // The two averaged variants repeat the FlowMeasDefault text and add one
                    // sentence giving the window of 16 or 8 measurements.
                    lStr = "Flow measurement with power\nup default settings. Linearized\nmeasurements corrected by\noffset and scaling factor.\nRunning average of 16\nmeasurements.";
                    break;

                case AtlasProdMeasureID.FlowMeasDefaultMA8:
                    lStr = "Flow measurement with power\nup default settings. Linearized\nmeasurements corrected by\noffset and scaling factor.\nRunning average of 8\nmeasurements.";
                    break;

                case AtlasProdMeasureID.FlowMeasDefault:
                    lStr = "Flow measurement with power\nup default settings. Linearized\nmeasurements corrected by\noffset and scaling factor.";
                    break;

                case AtlasProdMeasureID.FlowMeasRaw:
                    lStr = "Raw flow measurement.";
                    break;

                case AtlasProdMeasureID.FlowMeasLin:
                    lStr = "Linearized flow measurement\ncorrected by offset and scaling\nfactor.";
                    break;

                case AtlasProdMeasureID.TempMeasRaw:
                    lStr = "Raw temperature measurement.";
                    break;

                case AtlasProdMeasureID.TempMeasLinC:
                    lStr = "Linearized temperature\nmeasurement corrected by\noffset and scaling factor. In\ndegrees Celsius.";
                    break;

                case AtlasProdMeasureID.TempMeasLinF:
                    lStr = "Linearized temperature\nmeasurement corrected by\noffset and scaling factor. In\ndegrees Fahrenheit.";
                    break;

                default:
                    throw new Exception("AtlasProdMeasType.GetToolTipString: unknown enum value.");
            }
            return lStr;
        }

        #endregion


        #region Getter / Setter

        /// <summary>
        /// Read-only view of the kind; there is no setter.
        /// </summary>
        public AtlasProdMeasureID ID
        {
            get
            {
                return _ID;
            }
        }


        #endregion
    }
}
