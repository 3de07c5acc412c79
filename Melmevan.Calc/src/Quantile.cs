/*
 * Computes a p-quantile by copying and sorting the data, then picking or averaging values around
 * position n·p. An invalid p is logged through SmartInspect and rejected with an exception, and an
 * empty data set gives NaN.
 */
using System;
using System.Collections.Generic;

using Lx = Gurock.SmartInspect.SiAuto;

namespace Melmevan.Calc
{
    /// <summary>
    /// Calculate the p-Quantile for a data set.
    /// <para>
    /// The algorithm that is used to calculate the quantile is the <see href="http://en.wikipedia.org/wiki/Percentile#Method_of_Averages">
    /// Method of Averages.</see>
    /// </para>
    /// </summary>
    public class Quantile
    {

        /// <summary>
        /// Calculates the p-Quantile for a data set.
        /// <para>
        /// The algorithm that is used to calculate the quantile is the <see href="http://en.wikipedia.org/wiki/Percentile#Method_of_Averages">
        /// Method of Averages.</see>
        /// </para>
        /// </summary>
        /// <param name="aDataPoints">The complete data set.</param>
        /// <param name="aP">The 'p' for which the quantile should be calculated. Please note: 0 &lt; p &lt; 1.</param>
        /// <returns></returns>
        public static double Compute<T>(IEnumerable<T> aDataPoints, double aP)
            where T :struct, IComparable
        {
            string lErrorMsg;
            // Method of averages:
            // 
            // N = number of entries of the sample
            //  
            // Index = N * p
            // 
            // Quantile = (Value[Ceiling(Index)] + Value[Floor(Index)]) / 2    if Ceiling(Index) == Floor(Index)
            // Quantile = Value[Ceiling(Index)]                                else
            if (aP <= 0 | aP >= 1)
            {
                // Both ends are excluded, so p of 0 or 1 is logged and rejected.
                lErrorMsg = String.Format("Quantile.Compute: The allowed range for p is: 0 < p < 1, so {0} is invalid", aP);
                Lx.Main.LogError(lErrorMsg);
                throw new ArgumentException(lErrorMsg, "aP");
            }

            // Sorting a copy leaves the caller's sequence untouched; the IComparable constraint on
            // T makes Sort possible.
            List<T> lDataPoints = new List<T>(aDataPoints);
            lDataPoints.Sort();

            Double n = lDataPoints.Count;

            // NaN is returned unchanged when there are no data points.
            Double quantile = Double.NaN;

            if (n>0)
            {
                // The zero-based index of the element at 1-based position floor(n·p) + 1.
                int index = (int)Math.Floor(n * aP);

                // When n·p is whole, the elements at 1-based positions n·p and n·p + 1 are
                // averaged: for 4 values and p 0.5, the second and third. Otherwise position
                // ceiling(n·p) is taken: for 5 values and p 0.5, the third.
                if (Math.Ceiling(n * aP) == Math.Floor(n * aP))
                    quantile = (Convert.ToDouble(lDataPoints[index - 1]) + Convert.ToDouble(lDataPoints[index])) / 2d;
                else
                    quantile = Convert.ToDouble(lDataPoints[index]);
            }
            return quantile;
        }
    }
}
