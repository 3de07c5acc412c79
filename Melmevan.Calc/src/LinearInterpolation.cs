/*
 * Interpolates linearly in a table sorted by ascending x. An exact hit returns y directly, and
 * inputs outside the range extend the first or last segment.
 */
using System;

namespace Melmevan.Calc
{
    public static class LinearInterpolation
    {
        public static double Interpolate(double[] x, double[] y, double xInput)
        {
            int val = Array.BinarySearch<double>(x, xInput);
            if (val < 0)
            {
                // Example: x = {0, 10}, y = {0, 100} and input 4 give insertion point 1 and index
                // 0, so the result is 40.
                val = ~val;
                int index;
                if(val == 0)
                {
                    index = 0;
                }
                else if(val == x.Length)
                {
                    index = x.Length - 2;
                }
                else
                {
                    index = val - 1;
                }

                return y[index] * (xInput - x[index + 1]) / (x[index] - x[index + 1]) +
                        y[index + 1] * (xInput - x[index]) / (x[index + 1] - x[index]);
            }
            else
            {
                return y[val];        
            }
        }
    }
}
