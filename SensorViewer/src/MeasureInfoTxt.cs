/*
 * Describes a text measurement with only a kind and a unit and no value range. Equality and
 * hashing use those two fields. Both range accessors throw NotSupportedException, so callers must
 * not ask this class for a minimum or maximum.
 */
namespace SensorViewer
{
    public class MeasureInfoTxt : MeasureInfo
    {
        #region Constructor / Destructor

        public MeasureInfoTxt()
        {
        }

        public MeasureInfoTxt(MeasureInfoTxt aMeasureInfoTxt)
        {
            // The kind is shared by reference with the source, and only UnitCode is cloned.
            ProdMeasType = aMeasureInfoTxt.ProdMeasType;
            UnitCode     = (UnitCode)aMeasureInfoTxt.UnitCode.Clone();
        }

        #endregion


        #region Methodes / Properties

        public override object Clone()
        {
            return new MeasureInfoTxt(this);
        }


        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            MeasureInfoTxt lMeasureInfoTxt = obj as MeasureInfoTxt;
            if ((object)lMeasureInfoTxt == null)
                return false;

            // UnitCode and ProdMeasType must both be set; a null in either throws
            // NullReferenceException here.
            if (this.UnitCode.Equals(lMeasureInfoTxt.UnitCode) == false)
                return false;

            if (this.ProdMeasType.Equals(lMeasureInfoTxt.ProdMeasType) == false)
                return false;

            return true;
        }


        public override int GetHashCode()
        {
            // Combines the same two fields that Equals compares, so equal instances hash alike.
            return this.UnitCode.GetHashCode() ^ this.ProdMeasType.GetHashCode();
        }


        public override double MinValToDouble()
        {
            throw new System.NotSupportedException();
        }


        public override double MaxValToDouble()
        {
            throw new System.NotSupportedException();
        }

        #endregion
    }
}
