/*
 * Holds an integer value range plus the measurement kind and unit of a tick-based measurement,
 * with field-by-field equality, hashing and copying. Equals, GetHashCode and the copy constructor
 * dereference ProdMeasType and UnitCode, so both must be set first, or these calls throw
 * NullReferenceException.
 */
namespace SensorViewer
{
    public class MeasureInfoTick : MeasureInfo
    {
        #region Members

        private int _MinVal;
        private int _MaxVal;

        #endregion


        #region Constructor / Destructor

        public MeasureInfoTick()
        {
        }

        public MeasureInfoTick(MeasureInfoTick aMeasureInfoTick)
        {
            MinVal      = aMeasureInfoTick.MinVal;
            MaxVal      = aMeasureInfoTick.MaxVal;
            // Both ProdMeasType and UnitCode are cloned, so, unlike in MeasureInfoLin and
            // MeasureInfoTxt, the copy holds its own kind object. The casts are needed because
            // Clone returns object.
            ProdMeasType = (ProdMeasType)aMeasureInfoTick.ProdMeasType.Clone();
            UnitCode    = (UnitCode)aMeasureInfoTick.UnitCode.Clone();
        }

        #endregion


        #region Methodes / Properties

        public override object Clone()
        {
            return new MeasureInfoTick(this);
        }


        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            MeasureInfoTick lMeasureInfoTick = obj as MeasureInfoTick;
            if ((object)lMeasureInfoTick == null)
                return false;

            // Unit, kind, MinVal and MaxVal must all match; integer ends compare exactly.
            if (this.UnitCode.Equals(lMeasureInfoTick.UnitCode) == false)
                return false;

            if (this.ProdMeasType.Equals(lMeasureInfoTick.ProdMeasType) == false)
                return false;

            if (MinVal.Equals(lMeasureInfoTick.MinVal) == false)
                return false;

            if (MaxVal.Equals(lMeasureInfoTick.MaxVal) == false)
                return false;

            return true;
        }


        public override int GetHashCode()
        {
            // An int hashes to its own value, so MinVal 0 and MaxVal 4095 contribute 0 ^ 4095.
            // Swapping the two ends gives the same hash, which is allowed because Equals still
            // tells them apart.
            return this.UnitCode.GetHashCode() ^ this.ProdMeasType.GetHashCode() ^ this.MinVal.GetHashCode() ^ this.MaxVal.GetHashCode();
        }


        public override double MinValToDouble()
        {
            // Every int converts to double exactly, so no range end changes value here.
            return MinVal;
        }


        public override double MaxValToDouble()
        {
            return MaxVal;
        }

        #endregion


        #region Getter / Setter

        public int MinVal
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


        public int MaxVal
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
