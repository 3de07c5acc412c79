/*
 * Evaluates a one-dimensional lookup table over an evenly spaced integer x-axis described by a
 * UniformLutHeader. The constructor builds the grid across the signed or unsigned 16-bit range and
 * converts the nodes to double. It checks the node counts against the grid and picks one
 * interpolation strategy, which Evaluate calls for every input. The strategy is a plain offset for
 * zero x intervals, a window on the linear grid, or, for a higher x interpolation order, a window
 * that interleaves grid points with interval midpoints. Evaluate multiplies each result by the
 * header's scaling factor and rounds it back to int.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gurock.SmartInspect;

namespace Melmevan.Calc
{
  public class OneDimensionalUniformLut : LookupTable<int>
  {
    /// <summary>
    /// Set once by the constructor; Evaluate passes it the input already converted to double.
    /// </summary>
    private readonly Func<double, double> _interpolationFunction;
    private readonly double[] _linearGridInX;
    private readonly double[] _quadraticGridInX;
    private readonly double[] _linearNodes;
    private readonly double[] _quadraticNodes;
    public UniformLutHeader Header { get; private set; }
    public Session Log { get; set; }

    /// <summary>
    /// Every public constructor chains here, so Log is set before any validation error is logged.
    /// </summary>
    private OneDimensionalUniformLut()
      : base(1, FromInt32ToDouble, FromDoubleToInt32)
    {
      Log = SiAuto.Main;
    }

    public OneDimensionalUniformLut(UInt16 header,
                                    IEnumerable<Int32> linearNodes,
                                    IEnumerable<Int32> quadraticNodes = null)
      : this(new UniformLutHeader(header), linearNodes, quadraticNodes)
    {
    }

    public OneDimensionalUniformLut(UniformLutHeader header,
                                    IEnumerable<Int32> linearNodes,
                                    IEnumerable<Int32> quadraticNodes = null)
      : this()
    {
      if (header == null) throw new ArgumentNullException("header");
      if (linearNodes == null) throw new ArgumentNullException("linearNodes");

      if (header.NumberOfIntervalsInY != 0)
      {
        var errMsg = string.Format(Culture, "This is a one dimensional lookup table. Can only interpolate along the x-axis, but received an expected number of '{0}' interpolation points along the (non-existent) y-axis.", header.NumberOfIntervalsInY);
        Log.LogError(errMsg);
        throw new ArgumentOutOfRangeException("header", errMsg);
      }

      Header = header;

      // The bounds span FULL_SCALE values: 0 to 65535 unsigned, or -32768 to 32767 signed.
      var minValue = 0;
      var maxValue = UniformLutHeader.FULL_SCALE - 1;
      if (Header.SamplingPointNumberFormat == FlexLutSamplingPointNumberFormat.Signed)
      {
        var halfRange = UniformLutHeader.FULL_SCALE/2;
        minValue = -halfRange;
        maxValue = halfRange - 1;
      }

      //Convert the nodes to double for easier interpolation.
      _linearGridInX = CreateLinearGrid(Header.NumberOfIntervalsInX, minValue, maxValue);
      _linearNodes = linearNodes.Select(ConvertToDouble).ToArray();
      // The grid has one more point than there are intervals, so 4 intervals need 5 linear nodes;
      // zero intervals give a one-point grid and exactly one node.
      if (_linearNodes.Length != _linearGridInX.Length)
      {
        var errMsg = string.Format(Culture, "It is required that the number of linear nodes is one more than the number of intervals specified in the header. Expected '{0}' linear nodes, received '{1}'.", _linearGridInX.Length, _linearNodes.Length);
        Log.LogError(errMsg);
        throw new ArgumentOutOfRangeException("linearNodes", errMsg);
      }
      //Quadratic grid based on linear grid

      if (Header.NumberOfIntervalsInX == 0)
      {
        _interpolationFunction = InterpolationAsOffset;
      }
      else
      {
        _interpolationFunction = InterpolateOnLinearGrid;
      }

      // Header order 0 gives 1 and keeps the strategy chosen above; order 1 gives 2 and switches
      // to the interleaved quadratic window.
      var requiredDequatizations = (byte) (Header.InterpolationOrderInX + 1);
      if (requiredDequatizations >= 2)
      {
        if (quadraticNodes == null) throw new ArgumentNullException("quadraticNodes");

        // There is one midpoint per interval, so the quadratic nodes must number exactly
        // NumberOfIntervalsInX.
        _quadraticGridInX = CreateQuadraticFromLinearGrid(_linearGridInX);
        _quadraticNodes = quadraticNodes.Select(ConvertToDouble).ToArray();
        if (_quadraticNodes.Length != _quadraticGridInX.Length)
        {
          var errMsg = string.Format(Culture, "It is required that the number of quadratic nodes is equal to the number of intervals specified in the header. Expected '{0}' quadratic nodes, received '{1}'.", _quadraticGridInX.Length, _quadraticNodes.Length);
          Log.LogError(errMsg);
          throw new ArgumentOutOfRangeException("quadraticNodes", errMsg);
        }
        // This overrides the earlier choice, including the offset case; InterpolateOnQuadraticGrid
        // takes its window size from the replaced Interpolation.
        _interpolationFunction = InterpolateOnQuadraticGrid;
        Interpolation = new PolynomialInterpolation(requiredDequatizations);
      }
    }

    public override int Evaluate(int valueToInterpolateAt)
    {
      var convertedValueToInterpolateAt = ConvertToDouble(valueToInterpolateAt);

      var interpolatedValue = _interpolationFunction(convertedValueToInterpolateAt);

      // Interpolation runs on raw node values, and only its result is multiplied by the factor.
      interpolatedValue *= Header.SamplingPointScalingFactor;

      return ConvertFromDouble(interpolatedValue);
    }

    /// <summary>
    /// The node is divided by the factor so that the multiplication in Evaluate yields x * factor +
    /// node: with node 100, factor 2 and x 10, 10 + 50 = 60, then 120.
    /// </summary>
    private double InterpolationAsOffset(double valueAtWhichToInterpolate)
    {
      var offset = (_linearNodes[0] / Header.SamplingPointScalingFactor);
      return valueAtWhichToInterpolate + offset;
    }

    /// <summary>
    /// Gets from the base the start of a window of RequiredNodeLength grid points around the input,
    /// then copies that slice of the grid and the nodes for the interpolation.
    /// </summary>
    private double InterpolateOnLinearGrid(double valueAtWhichToInterpolate)
    {
      var nodesToConsider = Interpolation.RequiredNodeLength;
      var indexToConsider = FindLowerIndexInGrid(_linearGridInX, valueAtWhichToInterpolate, Interpolation);
      var subGrid = new double[nodesToConsider];
      var subNodes = new double[nodesToConsider];
      Array.Copy(_linearGridInX, indexToConsider, subGrid, 0, nodesToConsider);
      Array.Copy(_linearNodes, indexToConsider, subNodes, 0, nodesToConsider);
      return Interpolation.Evaluate(valueAtWhichToInterpolate, subGrid, subNodes);
    }

    private double InterpolateOnQuadraticGrid(double valueAtWhichToInterpolate)
    {
      var nodesToConsider = Interpolation.RequiredNodeLength;
      // The start is found with a first-order interpolation, so it marks the single linear
      // interval that contains the input.
      var indexToConsider = FindLowerIndexInGrid(_linearGridInX, valueAtWhichToInterpolate, new PolynomialInterpolation(1));
      var subGrid = new double[nodesToConsider];
      var subNodes = new double[nodesToConsider];

      // With three nodes, b = 0, 1, 2 take linear point i, midpoint i and linear point i + 1,
      // because midpoint i lies between linear points i and i + 1.
      for (var b = 0; b < subGrid.Length; b++)
      {
        var indexInArray = (b/2) + indexToConsider;
        double valueInGrid;
        double valueInNodes;
        if (b%2 == 0)
        {
          valueInGrid = _linearGridInX[indexInArray];
          valueInNodes = _linearNodes[indexInArray];
        }
        else
        {
          valueInGrid = _quadraticGridInX[indexInArray];
          valueInNodes = _quadraticNodes[indexInArray];
        }
        subGrid[b] = valueInGrid;
        subNodes[b] = valueInNodes;
      }

      return Interpolation.Evaluate(valueAtWhichToInterpolate, subGrid, subNodes);
    }

    private static double[] CreateQuadraticFromLinearGrid(double[] linearGrid)
    {
      //Setting up all grid points
      var quadraticGrid = new double[linearGrid.Length - 1];
      var prev = linearGrid[0];
      for (var i = 0; i < quadraticGrid.Length; i++)
      {
        var nextGridPoint = linearGrid[i + 1];
        // The int cast truncates toward zero: 0 and 16383 give 8191, and -32768 and -16385 give
        // -24576.
        var avg = (int) ((nextGridPoint + prev)/2);
        quadraticGrid[i] = avg;
        prev = nextGridPoint;
      }
      return quadraticGrid;
    }

    private static double[] CreateLinearGrid(int numberOfIntervals, int minValue, int maxValue)
    {
      if (numberOfIntervals == 0)
      {
        // Just return a sampling point
        return new double[1];
      }

      //Setting up all grid points
      var linearNodes = new double[numberOfIntervals + 1];
      var rangeWidth = maxValue - minValue;
      // Integer division drops the remainder, and the last interval absorbs it: 65535 over 4
      // intervals gives width 16383 and the points 0, 16383, 32766, 49149, 65535.
      var intervalWidth = rangeWidth/numberOfIntervals;
      for (var i = 0; i < numberOfIntervals; i++)
      {
        linearNodes[i] = i*intervalWidth + minValue;
      }
      linearNodes[numberOfIntervals] = maxValue;
      return linearNodes;
    }

    private static double FromInt32ToDouble(int integerNumber)
    {
      return integerNumber;
    }

    /// <summary>
    /// Halves round away from zero, so 2.5 becomes 3 and -2.5 becomes -3.
    /// </summary>
    private static int FromDoubleToInt32(double realNumber)
    {
      return (int) Math.Round(realNumber, MidpointRounding.AwayFromZero);
    }
  }
}
