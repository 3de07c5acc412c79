/*
 * Holds a float value range plus the measurement kind and unit of a linearized measurement, and
 * compares, hashes and copies instances field by field. Equals, GetHashCode and the copy
 * constructor dereference UnitCode and ProdMeasType, so both must be set before these calls, or
 * they throw NullReferenceException.
 */
namespace SensorViewer
{
    public class MeasureInfoLin : MeasureInfo
    {
        #region Members

        private float _MinVal;
        private float _MaxVal;

        #endregion


        #region Constructor / Destructor

        public MeasureInfoLin()
        {
        }

        public MeasureInfoLin(MeasureInfoLin aMeasureInfoLin)
        {
            MinVal = aMeasureInfoLin.MinVal;
            MaxVal = aMeasureInfoLin.MaxVal;
            // ProdMeasType is assigned by reference, so the copy shares the kind object with its
            // source, while UnitCode gets its own clone.
            base.ProdMeasType = aMeasureInfoLin.ProdMeasType;
            base.UnitCode = (UnitCode)aMeasureInfoLin.UnitCode.Clone();
        }

        #endregion


        #region Methodes / Properties

        public override object Clone()
        {
            return new MeasureInfoLin(this);
        }


        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            MeasureInfoLin lMeasureInfoLin = obj as MeasureInfoLin;
            if ((object)lMeasureInfoLin == null)
                return false;

            // Kind, unit and both range ends must all match; a MeasureInfoTick or MeasureInfoTxt
            // never equals this class because the as cast yields null.
            if (this.UnitCode.Equals(lMeasureInfoLin.UnitCode) == false)
                return false;

            if (this.ProdMeasType.Equals(lMeasureInfoLin.ProdMeasType) == false)
                return false;

            if (MinVal.Equals(lMeasureInfoLin.MinVal) == false)
                return false;

            if (MaxVal.Equals(lMeasureInfoLin.MaxVal) == false)
                return false;

            return true;
        }


        public override int GetHashCode()
        {
            // XOR of the four field hashes; Equals compares the same four fields, so equal
            // instances always hash alike.
            return this.UnitCode.GetHashCode() ^ this.ProdMeasType.GetHashCode() ^ this.MinVal.GetHashCode() ^ this.MaxVal.GetHashCode();
        }


        public override double MinValToDouble()
        {
            // The float widens to double exactly, so 0.1f comes back as 0.100000001490116, not
            // 0.1.
            return MinVal;
        }


        public override double MaxValToDouble()
        {
            return MaxVal;
        }

        #endregion


        #region Getter / Setter

        public float MinVal
        {
            get
            {
                return _MinVal;
            }

            set
            {
                _MinVal = value;
            }
        }


        public float MaxVal
        {
            get
            {
                return _MaxVal;
            }

            set
            {
                _MaxVal = value;
            }
        }

        #endregion
    }
}
