/*
 * Two MeasValue subclasses each hold one reading, a float or an int, and give the base class's
 * copy, text and double conversions over that stored value. Clone builds a new instance from
 * Value, so changing the copy leaves the original unchanged.
 */
namespace SensorViewer
{
    //******************************************************************LIN

    public class MeasValLin : MeasValue
    {		
        private float _Value;

        public MeasValLin(float aLinVal)
            : base()
        {
            Value = aLinVal;
        }

        public override object Clone()
        {
            return new MeasValLin(Value);
        }

        public override string ToString()
        {
            return Value.ToString();
        }

        public override string ToString(int aNbrOfDecimals)
        {
            // The format string "F" plus the count gives fixed-point text, so 3.14159 with 2
            // decimals becomes "3.14".
            return Value.ToString("F"+ aNbrOfDecimals.ToString());
        }

        public override double GetDoubleValue()
        {
 	        // Widening shows the float's own rounding: 0.1f becomes 0.100000001490116.
 	        return (double)Value;
        }

        public float Value
        {
            get { return _Value; }
            set { _Value = value;}
        }
    }

    //******************************************************************TICK

    public class MeasValTick : MeasValue
    {
        private int _Value;

        public MeasValTick(int aTickVal)
            : base()
        {
            Value = aTickVal;
        }

        public override object Clone()
        {
            return new MeasValTick(Value);
        }

        public override string ToString()
        {
            return Value.ToString();
        }

        public override string ToString(int aNbrOfDecimals)
        {
            // Fixed-point format on an integer pads zeros, so 42 with 2 decimals gives "42.00".
            return Value.ToString("F" + aNbrOfDecimals.ToString());
        }

        public override double GetDoubleValue()
        {
            // Every int fits exactly in a double, so this conversion never rounds.
            return (double)Value;
        }

        public int Value
        {
            get { return _Value; }
            set { _Value = value; }
        }
    }
}
