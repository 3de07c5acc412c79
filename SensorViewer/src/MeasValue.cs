using System;


namespace SensorViewer
{
    /// <summary>
    /// Base type for one measured value. Each value can be cloned, formatted with a chosen number
    /// of decimals, and converted to double.
    /// </summary>
    public abstract class MeasValue : ICloneable
    {
        public abstract object Clone();
        public abstract override string ToString();
        public abstract string ToString(int aNbrOfDecimals);
        /// <summary>
        /// Returns the MeasValue as double.
        /// Returns NaN if not possible.
        /// </summary>
        public abstract double GetDoubleValue();
    }
}
