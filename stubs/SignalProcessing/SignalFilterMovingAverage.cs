/*
 * Stand-in for the outside signal-processing library (namespace SignalProcessing, not to be had):
 * the moving-average filter ZimbaCO2SensorProduct smooths its CO2 readings with. It keeps the last
 * Length values and returns the mean of the newest ones.
 */
using System;

namespace SignalProcessing
{
    public class SignalFilterMovingAverage
    {
        private readonly double[] _history;
        private int _next;
        private int _count;

        public SignalFilterMovingAverage(int maxLength)
        {
            _history = new double[maxLength];
        }

        /// <summary>The largest window the filter can average over.</summary>
        public int Length
        {
            get { return _history.Length; }
        }

        /// <summary>Forgets all values seen so far.</summary>
        public void Clear()
        {
            _next = 0;
            _count = 0;
        }

        /// <summary>
        /// Adds the value and returns the mean of the last windowLength values (fewer while the
        /// history is still shorter); a window of 1 passes the value through.
        /// </summary>
        public double Filter(double value, int windowLength)
        {
            _history[_next] = value;
            _next = (_next + 1) % _history.Length;
            if (_count < _history.Length)
                _count++;

            int n = Math.Min(windowLength, _count);
            double sum = 0;
            for (int i = 1; i <= n; i++)
                sum += _history[(_next - i + _history.Length) % _history.Length];
            return sum / n;
        }
    }
}
