/*
 * Computes the sample standard deviation of values converted to double, dividing by n - 1, with
 * overloads that compute the mean, also return it, or take it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Melmevan.Calc
{
    public class StdDeviation
    {
        public static double Compute<T>(IEnumerable<T> aValueSet) where T : struct
        {
            var xValueSet = aValueSet.ToList();
            var xMean = Mean.Compute(xValueSet);
            return Compute(xValueSet, xMean);
        }

        public static double Compute<T>(IEnumerable<T> aValueSet, out double aMean) where T : struct
        {
            var xValueSet = aValueSet.ToList();
            aMean = Mean.Compute(xValueSet);
            return Compute(xValueSet, aMean);
        }

        public static double Compute<T>(IEnumerable<T> aValueSet, double aMean) where T : struct
        {
            var xValueSet = aValueSet.ToList();
            // Uses the sum of squares minus n times the squared mean, which equals the sum of
            // squared deviations only when aMean is the set's own mean; for 2, 4, 6 with mean 4
            // this gives 56 - 48 = 8, and the square root of 8/2 is 2.
            var xSumOfSquare = xValueSet.Select(xItem => Convert.ToDouble(xItem)).Select(xValue => xValue * xValue).Sum();
            var xNumberOfSamples = xValueSet.Count();
            xSumOfSquare -= xNumberOfSamples * aMean * aMean;
            return Math.Sqrt((1.0 / (xNumberOfSamples - 1)) * xSumOfSquare);
        }
    }
}
