/*
 * Wraps a text measurement value so it fits the same MeasValue interface as numeric values. Both
 * ToString overloads return the stored text unchanged, and GetDoubleValue always reports NaN.
 */
namespace SensorViewer
{
    public class MeasValTxt : MeasValue
    {
        private string _Value;

        public MeasValTxt(string aTxtVal)
        {
            Value = aTxtVal;
        }


        public override object Clone()
        {
            return new MeasValTxt(this.Value);
        }


        public override string ToString()
        {
            return Value;
        }


        public override string ToString(int aNbrOfDecimals)
        {
            // The decimal count has no effect; text is returned exactly as stored, including null.
            return Value;
        }


        public override double GetDoubleValue()
        {
            return double.NaN;
        }


        public string Value
        {
            get
            {
                return _Value;
            }

            set
            {
                _Value = value;
            }
        }
    }
}
