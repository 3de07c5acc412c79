/*
 * Evaluates a two-dimensional lookup table by interpolating one axis after the other. The
 * constructor converts both grid axes and every node row to double. It checks that there is one
 * row per y grid point, one value per x grid point in each row, and enough points on each axis for
 * its interpolation. Evaluate finds a window on each axis, interpolates every row in the y window
 * along x, then interpolates those results along y. A table whose y grid has a single point acts
 * as one-dimensional and accepts only y equal to zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Melmevan.Calc
{
  public class TwoDimensionalLut<TData> : LookupTable<TData>
    where TData : struct, IConvertible
  {
    private readonly PolynomialInterpolation _interpolateInX;
    private readonly double[] _gridAxisInX;
    private readonly double[] _gridAxisInY;
    /// <summary>
    /// Indexed by y grid position; within a row, values are indexed by x grid position.
    /// </summary>
    private readonly IList<double[]> _nodes;

    public bool IsOneDimensional
    {
      get { return _gridAxisInY.Length == 1; }
    }

    public bool IsTwoDimensional
    {
      get { return _gridAxisInY.Length > 1; }
    }

    /// <summary>
    /// The base is built with the y-axis order, so the inherited Interpolation handles y while
    /// _interpolateInX handles x.
    /// </summary>
    public TwoDimensionalLut(IEnumerable<TData> gridOnFirstDimension,
                             IEnumerable<TData> gridOnSecondDimension,
                             ICollection<TData[]> nodes,
                             Func<TData, double> toDoubleConverter, Func<double, TData> fromDoubleConverter,
                             uint interpolationOrderAlongFirstDimension = 1,
                             uint interpolationOrderAlongSecondDimension = 1)
      : base(interpolationOrderAlongSecondDimension, toDoubleConverter, fromDoubleConverter)
    {
      _interpolateInX = new PolynomialInterpolation(interpolationOrderAlongFirstDimension);

      if (gridOnFirstDimension == null) throw new ArgumentNullException("gridOnFirstDimension");
      if (gridOnSecondDimension == null) throw new ArgumentNullException("gridOnSecondDimension");
      if (nodes == null) throw new ArgumentNullException("nodes");

      //Converts the grids to double for easier interpolation.
      _gridAxisInX = gridOnFirstDimension.Select(ConvertToDouble).ToArray();
      _gridAxisInY = gridOnSecondDimension.Select(ConvertToDouble).ToArray();

      // The count checks run before any row is converted; a row of the wrong length throws inside
      // the loop below.
      if (_gridAxisInY.Length != nodes.Count)
        throw new ArgumentOutOfRangeException("nodes", string.Format(Culture, "The number of elements in the first dimension of the nodes must be equal to the number of elements in the gridAxisInY. Received {0} != {1}, respectively.", nodes.Count, _gridAxisInY.Length));
      if (_gridAxisInY.Length < Interpolation.RequiredNodeLength)
        throw new ArgumentOutOfRangeException(string.Format(Culture, "Cannot interpolate over the y-dimension when the gridAxisInY contains less elements than '{0}'. The grid element count is '{1}'.", Interpolation.RequiredNodeLength, _gridAxisInY.Length));
      if (_gridAxisInX.Length < _interpolateInX.RequiredNodeLength)
        throw new ArgumentOutOfRangeException(string.Format(Culture, "Cannot interpolate over the x-dimension when the gridAxisInX contains less elements than '{0}'. The grid element count is '{1}'.", _interpolateInX.RequiredNodeLength, _gridAxisInX.Length));

      _nodes = new List<double[]>(nodes.Count);
      foreach (var node in nodes)
      {
        if (_gridAxisInX.Length != node.Length)
          throw new ArgumentOutOfRangeException("nodes", string.Format(Culture, "The number of elements in the second dimension of the nodes must be equal to the number of elements in the gridAxisInX. Received {0} != {1}, respectively.", node.Length, _gridAxisInX.Length));
        _nodes.Add(node.Select(ConvertToDouble).ToArray());
      }
    }

    public TwoDimensionalLut(IEnumerable<TData> gridOnFirstDimension,
                             IEnumerable<TData> gridOnSecondDimension,
                             IList<TData[]> nodes,
                             uint interpolationOrderAlongFirstDimension = 1,
                             uint interpolationOrderAlongSecondDimension = 1)
      : this(gridOnFirstDimension, gridOnSecondDimension, nodes, null, null,
             interpolationOrderAlongFirstDimension, interpolationOrderAlongSecondDimension)
    {}

    public TData Evaluate(TData valueOnFirstDimension, TData valueOnSecondDimension)
    {
      var xDim = ConvertToDouble(valueOnFirstDimension);
      var yDim = ConvertToDouble(valueOnSecondDimension);

      // double.Epsilon is the smallest positive double, so any nonzero y is rejected on a
      // one-point y grid.
      if (IsOneDimensional && Math.Abs(yDim) > double.Epsilon)
      {
        throw new ArgumentOutOfRangeException(string.Format(Culture, "This is a one dimensional map. The y-value must be equal to zero. However received a y-value of '{0}'.", yDim));
      }

      double result;

      // Each lookup returns the first index of a window of RequiredNodeLength points; Array.Copy
      // below throws if that window runs past the end of the grid.
      var yInt = FindLowerIndexInGrid(_gridAxisInY, yDim, Interpolation);
      var xInt = FindLowerIndexInGrid(_gridAxisInX, xDim, _interpolateInX);

      var relevantLutTableX = new double[_interpolateInX.RequiredNodeLength];
      var relevantLutTableY = new double[Interpolation.RequiredNodeLength];
      Array.Copy(_gridAxisInX, xInt, relevantLutTableX, 0, _interpolateInX.RequiredNodeLength);
      Array.Copy(_gridAxisInY, yInt, relevantLutTableY, 0, Interpolation.RequiredNodeLength);

      var tempData = new double[_interpolateInX.RequiredNodeLength];
      var result2 = new double[Interpolation.RequiredNodeLength];
      // For example, with two-point windows, rows yInt and yInt + 1 are each interpolated at x,
      // and the two results are then interpolated at y.
      for (var idx = 0; idx < Interpolation.RequiredNodeLength; idx++)
      {
        var copyFrom = _nodes[idx + yInt];
        Array.Copy(copyFrom, xInt, tempData, 0, _interpolateInX.RequiredNodeLength);
        result = _interpolateInX.Evaluate(xDim, relevantLutTableX, tempData);

        result2[idx] = result;
      }

      result = Interpolation.Evaluate(yDim, relevantLutTableY, result2);

      return ConvertFromDouble(result);
    }

    /// <summary>
    /// Uses the input as x with y set to zero, which one-dimensional tables require.
    /// </summary>
    public override TData Evaluate(TData valueToInterpolateAt)
    {
      return Evaluate(valueToInterpolateAt, ConvertFromDouble(0));
    }
  }
}
