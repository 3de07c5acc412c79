/*
 * Holds polynomial coefficients in ascending powers, with index 0 as the constant term, so Order
 * is one less than the count. Evaluate sums each coefficient times a running power of x:
 * coefficients {1, 2, 3} at x = 2 give 1 + 4 + 12 = 17. Both constructors reject null and empty
 * input.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Melmevan.Calc
{
  public sealed class Polynomial
  {
    public Polynomial(params double[] coefficients)
    {
      if (coefficients == null) throw new ArgumentNullException("coefficients");
      if (coefficients.Length < 1) throw new ArgumentOutOfRangeException("coefficients", string.Format(
              CultureInfo.InvariantCulture,
              "The coefficients must contain at least one element. Received {0}.",
              coefficients.Length));

      Coefficients = coefficients;
      Order = (uint)(Coefficients.Length - 1);
    }

    public Polynomial(IEnumerable<double> coefficients)
    {
      if (coefficients == null) throw new ArgumentNullException("coefficients");

      // The sequence is materialised before the emptiness check, so it is enumerated only once.
      Coefficients = coefficients.ToArray();

      if (Coefficients.Length < 1) throw new ArgumentOutOfRangeException("coefficients", string.Format(
              CultureInfo.InvariantCulture,
              "The coefficients must contain at least one element. Received {0}.",
              Coefficients.Length));

      Order = (uint)(Coefficients.Length - 1);
    }

    public double Evaluate(double x)
    {
      var result = 0.0;
      var xPowerN = 1.0;

      foreach (var coeff in Coefficients)
      {
        var sum = coeff * xPowerN;
        result += sum;
        xPowerN *= x;
      }

      return result;
    }

    public uint Order { get; private set; }

    public double[] Coefficients { get; private set; }
  }
}
