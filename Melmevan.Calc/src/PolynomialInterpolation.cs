/*
 * Evaluates the polynomial of the given order through exactly Order + 1 points, using the
 * barycentric Lagrange form. Each node gets the weight 1 / ((x - xi) · Π(xi - xk)), and the result
 * is Σ yi·wi / Σ wi. A query that lands on a node returns that node's y without dividing by zero.
 * The x nodes must be distinct, since an equal pair makes a factor zero.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Melmevan.Calc
{
  public sealed class PolynomialInterpolation
  {
    #region Constructors

    public PolynomialInterpolation(uint order)
    {
      this.Order = order;
      this.RequiredNodeLength = (int)order + 1;
    }

    #endregion

    public double Evaluate(double x, IEnumerable<double> xNodes, IEnumerable<double> yNodes)
    {
      return this.Evaluate(x, xNodes.ToArray(), yNodes.ToArray());
    }

    public double Evaluate(double x, double[] xNodes, double[] yNodes)
    {
      if (xNodes == null) throw new ArgumentNullException("xNodes");
      if (yNodes == null) throw new ArgumentNullException("yNodes");

      if (!(xNodes.Length == yNodes.Length))
      {
        throw new InvalidOperationException("The two node arrays must have the same length.");
      }
      if (!(xNodes.Length == this.RequiredNodeLength))
      {
        throw new ArgumentOutOfRangeException("xNodes", string.Format(
            CultureInfo.InvariantCulture,
            "The nodes must have length '{0}', the order of the polynomial + 1.",
             this.RequiredNodeLength));
      }

      var denominatorsSum = 0.0;
      var interpolation = 0.0;

      // Example: nodes (0, 0) and (10, 100) at x = 4 give the weights -1/40 and -1/60, so the
      // result is (100 · -1/60) / (-1/40 - 1/60) = 40.
      for (var i = 0; i < this.RequiredNodeLength; i++)
      {
        var xNode = xNodes[i];
        var yNode = yNodes[i];

        var denominator = x - xNode;

        if (Math.Abs(denominator) < double.Epsilon)
        {
          return yNode;
        }

        for (var k = 0; k < this.RequiredNodeLength; k++)
        {
          if (k == i) continue;

          var currX = xNodes[k];
          var separator = xNode - currX;
          denominator *= separator;
        }

        interpolation += (yNode / denominator);
        denominatorsSum += (1 / denominator);
      }

      var result = interpolation / denominatorsSum;
      return result;
    }

    public uint Order { get; private set; }

    public int RequiredNodeLength { get; private set; }
  }
}
