/*
 * Describes one measurement of the gas meter reference design by wrapping a single
 * ShdlcGasMeterRefDesignProdMeasureID. It turns that ID into display text: a long name, an axis
 * label, a log column header, a tooltip and a decimal count. Each text method is a switch over the
 * ID that throws for any value it does not list, so a new enum member needs a case in all five
 * switches. The ID is set once by a constructor and only read afterwards, which keeps Equals,
 * IsEqual and GetHashCode stable while an instance is compared or used as a key. Clone works
 * through the copy constructor.
 */
using System;
using System.Linq;

namespace SensorViewer
{
    public class ShdlcGasMeterRefDesignProdMeasType : ProdMeasType
    {
        /// <summary>
        /// The only state of the instance; every override reads it through the ID property, and no
        /// member assigns it after construction.
        /// </summary>
        private ShdlcGasMeterRefDesignProdMeasureID _ID;
        /// <summary>
        /// Stores the measure as given, so an enum value without a name is accepted here and only
        /// fails later, when a text method reaches its default case.
        /// </summary>
        public ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasureID aMeasureID)
        {
            _ID = aMeasureID;
        }

        /// <summary>
        /// Copy constructor used by Clone; copying the enum value is the whole copy because the
        /// class holds nothing else. A null argument throws NullReferenceException.
        /// </summary>
        public ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasType aShdlcGasMeterRefDesignProdMeasType)
        {
            _ID = aShdlcGasMeterRefDesignProdMeasType._ID;
        }

        /// <summary>
        /// Not callable from outside the class; an instance made this way would keep the enum's
        /// default value as its ID.
        /// </summary>
        private ShdlcGasMeterRefDesignProdMeasType()
        {
        }

        /// <summary>
        /// Returns a separate instance with the same ID, typed as object as the base signature
        /// requires.
        /// </summary>
        public override object Clone()
        {
            return new ShdlcGasMeterRefDesignProdMeasType(this);
        }

        /// <summary>
        /// Two instances are equal when their IDs match; the as cast also accepts subclasses, while
        /// null or any other type yields false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            ShdlcGasMeterRefDesignProdMeasType asGasMeterRefDesign = obj as ShdlcGasMeterRefDesignProdMeasType;
            // Casting to object makes this a plain reference check, so no == operator defined on
            // these types can take part.
            if ((object)asGasMeterRefDesign == null)
            {
                return false;
            }

            return (ID.Equals(asGasMeterRefDesign.ID));
        }

        /// <summary>
        /// Returns the enum's underlying integer, so equal IDs always give equal hashes as Equals
        /// needs; a member whose value is 2 hashes to 2.
        /// </summary>
        public override int GetHashCode()
        {
            return Convert.ToInt32(_ID);
        }

        /// <summary>
        /// Long descriptive name of the measure; each of the nine listed IDs returns fixed text,
        /// and any other value throws rather than returning null.
        /// </summary>
        public override string ToString()
        {
            string ret = null;
            switch (ID)
            {
                case ShdlcGasMeterRefDesignProdMeasureID.FlowDevice:
                    ret = "Flow read from device";
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.FlowUser:
                    ret = "Flow in user unit";
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.VolumeDevice:
                    ret = "Volume read from device";
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.VolumeUser:
                    ret = "Volume in user unit";
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.GasRec_K:
                    ret = "Gas recognition signal K";
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.GasRec_CF:
                    ret = "Gas recognition signal CF";
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.GasRec_CFF:
                    ret = "Gas recognition signal CFF";
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.GasRec_LUT:
                    ret = "Gas recognition LTU#";
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.UsedGas:
                    ret = "Used Gas";
                    break;
                default:
                    throw new Exception("ShdlcGasMeterRefDesignProdMeasType.ToString: unknown enum value.");
            }
            return ret;
        }

        /// <summary>
        /// Short chart axis label; device and user variants share one label (both flow IDs give
        /// "Flow", both volume IDs give "Volume"), so the axis text alone does not tell them apart.
        /// </summary>
        public override string AxisLable()
        {
            string retStr;
            switch (ID)
            {
                case ShdlcGasMeterRefDesignProdMeasureID.FlowDevice:
                    retStr = "Flow";
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.FlowUser:
                    retStr = "Flow";
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.VolumeDevice:
                    retStr = "Volume";
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.VolumeUser:
                    retStr = "Volume";
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.GasRec_K:
                    retStr = "Gas rec. Signal K";
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.GasRec_CF:
                    retStr = "Gas rec. Signal CF";
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.GasRec_CFF:
                    retStr = "Gas rec. Signal CFF";
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.GasRec_LUT:
                    retStr = "Gas rec. LUT#";
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.UsedGas:
                    retStr = "Used Gas";
                    break;
                default:
                    throw new Exception("ShdlcGasMeterRefDesignProdMeasType.AxisLable: unknown enum value.");
            }
            return retStr;
        }

        /// <summary>
        /// Column header for logged data; the text matches ToString case by case.
        /// </summary>
        public override string LogHeader()
        {
            string ret = null;
            switch (ID)
            {
                case ShdlcGasMeterRefDesignProdMeasureID.FlowDevice:
                    ret = "Flow read from device";
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.FlowUser:
                    ret = "Flow in user unit";
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.VolumeDevice:
                    ret = "Volume read from device";
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.VolumeUser:
                    ret = "Volume in user unit";
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.GasRec_K:
                    ret = "Gas recognition signal K";
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.GasRec_CF:
                    ret = "Gas recognition signal CF";
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.GasRec_CFF:
                    ret = "Gas recognition signal CFF";
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.GasRec_LUT:
                    ret = "Gas recognition LTU#";
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.UsedGas:
                    ret = "Used Gas";
                    break;
                default:
                    throw new Exception("ShdlcGasMeterRefDesignProdMeasType.LogHeader: unknown enum value.");
            }
            return ret;
        }

        /// <summary>
        /// Matches when the argument is this class or a subclass of it and carries the same ID;
        /// other ProdMeasType kinds give false even if their numeric ID is equal. The GetType call
        /// throws NullReferenceException on a null argument.
        /// </summary>
        public override bool IsEqual(ProdMeasType aProdMeasType)
        {
            if ((aProdMeasType.GetType() != typeof(ShdlcGasMeterRefDesignProdMeasType)) &&
                (!aProdMeasType.GetType().IsSubclassOf(typeof(ShdlcGasMeterRefDesignProdMeasType))))
            {   
                return false;
            }

            // The cast cannot fail here, because the check above has limited the argument to this
            // class or its subclasses.
            ShdlcGasMeterRefDesignProdMeasType anShdlcGasMeterRefDesignProdMeasType = (ShdlcGasMeterRefDesignProdMeasType)aProdMeasType;
            if (anShdlcGasMeterRefDesignProdMeasType.ID != ID)
            {
                return false;
            }

            return true;
        }

        // get the number of decimals to display in a gello of the value of the property of a summary item.
        public override int GetNbrOfDecimals()
        {
            // Flow, volume and the three gas recognition signals get 3 decimals; GasRec_LUT and
            // UsedGas get 0, so they are shown as whole numbers.
            int ret = 0;
            switch (ID)
            {
                case ShdlcGasMeterRefDesignProdMeasureID.FlowDevice:
                    ret = 3;
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.FlowUser:
                    ret = 3;
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.VolumeDevice:
                    ret = 3;
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.VolumeUser:
                    ret = 3;
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.GasRec_K:
                    ret = 3;
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.GasRec_CF:
                    ret = 3;
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.GasRec_CFF:
                    ret = 3;
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.GasRec_LUT:
                    ret = 0;
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.UsedGas:
                    ret = 0;
                    break;
                default:
                    throw new Exception("ShdlcGasMeterRefDesignProdMeasType.GetNbrOfDecimals: unknown enum value.");
            }
            return ret;
        }

        /// <summary>
        /// For the flow, volume and K signal IDs this is the ToString text plus a full stop; the
        /// LUT and UsedGas entries use their own, longer wording.
        /// </summary>
        public override string GetToolTipString()
        {
            string ret = null;
            switch (ID)
            {
                case ShdlcGasMeterRefDesignProdMeasureID.FlowDevice:
                    ret = "Flow read from device.";
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.FlowUser:
                    ret = "Flow in user unit.";
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.VolumeDevice:
                    ret = "Volume read from device.";
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.VolumeUser:
                    ret = "Volume in user unit.";
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.GasRec_K:
                    ret = "Gas recognition signal K.";
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.GasRec_CF:
                    ret = "Gas recognition signal CF";
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.GasRec_CFF:
                    ret = "Gas recognition signal CFF";
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.GasRec_LUT:
                    ret = "Gas recognition LUT number";
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.UsedGas:
                    ret = "Used Gas (Air or Nat. Gas)";
                    break;
                default:
                    throw new Exception("ShdlcGasMeterRefDesignProdMeasType.GetToolTipString: unknown enum value.");
            }
            return ret;
        }

        /// <summary>
        /// Read-only access to the stored measure, used by every switch here and by the equality
        /// checks of other instances.
        /// </summary>
        public ShdlcGasMeterRefDesignProdMeasureID ID
        {
            get { return _ID; }
        }
    }

}
