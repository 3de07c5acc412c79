/*
 * A one-dimensional lookup table: the x grid and y nodes are converted to double once, at
 * construction. Evaluate converts the query and picks Order + 1 neighbouring points through the
 * base class's window search. It interpolates them with the Lagrange polynomial and converts the
 * result back to TData. The grid must be ascending for the window search to work.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Melmevan.Calc
{
  public sealed class OneDimensionalLut<TData> : LookupTable<TData> where TData : struct, IConvertible
  {
    private readonly double[] _grid;
    private readonly double[] _nodes;

    public OneDimensionalLut(
                IEnumerable<TData> grid,
                IEnumerable<TData> nodes,
                Func<TData, double> toDoubleConverter,
                Func<double, TData> fromDoubleConverter,
                uint interpolationOrder = 1)
      : base(interpolationOrder, toDoubleConverter, fromDoubleConverter)
    {
      if (grid == null) throw new ArgumentNullException("grid");
      if (nodes == null) throw new ArgumentNullException("nodes");

      // ConvertToDouble is already set, because the base constructor runs before this body. The
      // two checks that follow ensure Evaluate's copies of Order + 1 points never run past either
      // array.
      _grid = grid.Select(ConvertToDouble).ToArray();
      _nodes = nodes.Select(ConvertToDouble).ToArray();

      if (!(_grid.Length == _nodes.Length))
        throw new ArgumentException(string.Format(
            Culture,
            "The grids and the nodes must have the same count. Received {0} != {1}.",
            _grid.Length,
            _nodes.Length));

      if (_grid.Length < Interpolation.RequiredNodeLength)
        throw new ArgumentOutOfRangeException(string.Format(
            Culture,
            "Cannot interpolate over a grid that contains less elements than '{0}'. The grid element count is '{1}'.",
            Interpolation.RequiredNodeLength,
            _grid.Length));
    }

    /// <summary>
    /// Passing null converters makes the base class use its Convert-based defaults.
    /// </summary>
    public OneDimensionalLut(
                    IEnumerable<TData> grid,
                    IEnumerable<TData> nodes,
                    uint interpolationOrder = 1)
      : this(grid, nodes, null, null, interpolationOrder)
    {
    }

    public override TData Evaluate(TData valueToInterpolateAt)
    {
      var requiredNodes = this.Interpolation.RequiredNodeLength;
      var xDouble = this.ConvertToDouble(valueToInterpolateAt);

      var lowerIndex = this.FindLowerIndexInGrid(_grid, xDouble, this.Interpolation);

      var xNodes = new double[requiredNodes];
      var yNodes = new double[requiredNodes];
      // With the default order 1, grid {0, 10, 20}, nodes {0, 5, 20} and query 15, the window
      // starts at index 1, so (10, 5) and (20, 20) give 12.5.
      Array.Copy(_grid, lowerIndex, xNodes, 0, requiredNodes);
      Array.Copy(_nodes, lowerIndex, yNodes, 0, requiredNodes);

      var result = this.Interpolation.Evaluate(xDouble, xNodes, yNodes);
      return this.ConvertFromDouble(result);
    }
  }
}
