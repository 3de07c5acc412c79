/*
 * Provides Hamming and Hann window coefficients and a direct discrete convolution, whose full
 * result can be cut back to the input length.
 */
using System.Linq;

namespace Melmevan.Calc
{
    public static class Convolution
    {
        public static double[] CalculateHammingWindow(int width)
        {
            double[] result = new double[width];
            // i / (width - 1) runs from 0 to 1, so the first and last points are window edges:
            // 0.08 for Hamming, 0 for Hann.
            for(int i = 0; i < width; i++)
            {
                result[i] = 0.54 - 0.46 * System.Math.Cos(2 * System.Math.PI * i / (width - 1));
            }
            return result;
        }

        public static double[] CalculateHannWindow(int width)
        {
            double[] result = new double[width];
            for(int i = 0; i < width; i++)
            {
                result[i] = 0.5 * (1 - System.Math.Cos(2 * System.Math.PI * i / (width - 1)));
            }
            return result;
        }

        public static double[] Convolve(double[] input, double[] filter, bool shortenToInputLength = false)
        {
            int N = input.Length;
            int M = filter.Length;
            double[] result = new double[N + M - 1];

            for(int i = 0; i < N + M - 1; i++)
            {
                result[i] = 0;
                // jmin and jmax keep both input[j] and filter[i - j] in range; for N = 3, M = 2
                // and i = 3, only j = 2 contributes.
                int jmin = i >= M - 1 ? i - (M - 1) : 0;
                int jmax = i < N - 1 ? i : N - 1;
                for(int j = jmin; j <= jmax; j++)
                {
                    result[i] += input[j] * filter[i - j];
                }
            }

            if(shortenToInputLength)
            {
                // Dropping (M - 1) / 2 leading samples centres the N kept values; M = 5 drops two
                // at each end.
                int shiftFiltered = (result.Length - N) / 2;
                return result.Skip(shiftFiltered).Take(N).ToArray();
            }

            return result;
        }
    }
}
