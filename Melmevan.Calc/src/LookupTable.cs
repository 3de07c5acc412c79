/*
 * Base for lookup tables whose values are a numeric struct type. It stores converters to and from
 * double, falling back to Convert when none are given, plus a polynomial interpolation of the
 * chosen order. Derived tables implement Evaluate and use FindLowerIndexInGrid to pick the Order +
 * 1 consecutive grid points that feed the interpolation.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Melmevan.Calc
{
  public abstract class LookupTable<TData> where TData : struct, IConvertible
  {
    #region Constructors

    protected LookupTable(uint interpolationOrder)
    {
      this.Interpolation = new PolynomialInterpolation(interpolationOrder);
      this.ConvertToDouble = DefaultToDoubleConverter;
      this.ConvertFromDouble = DefaultFromDoubleConverter;
    }

    protected LookupTable(uint interpolationOrder, Func<TData, double> toDoubleConverter, Func<double, TData> fromDoubleConverter)
    {
      this.Interpolation = new PolynomialInterpolation(interpolationOrder);
      this.ConvertToDouble = toDoubleConverter ?? DefaultToDoubleConverter;
      this.ConvertFromDouble = fromDoubleConverter ?? DefaultFromDoubleConverter;
    }

    #endregion

    public abstract TData Evaluate(TData valueToInterpolateAt);

    #region Methods

    /// <summary>
    /// Assumes an ascending grid. Takes the point just below the first point not smaller than the
    /// value, moves Order / 2 points down to centre the window, then clamps so that Order + 1
    /// points fit. Example: grid 0–4 in steps of 1, order 2, value 2.5: the first point ≥ 2.5 is
    /// index 3, giving 2, then 1, so the nodes are 1, 2 and 3. A value below the grid gives -1,
    /// which is clamped to 0.
    /// </summary>
    protected int FindLowerIndexInGrid(IList<double> grid, double valueAtWhichToInterpolateAt, PolynomialInterpolation interpolation)
    {
      int stepsUp = (int)(interpolation.Order / 2.0);
      int lowerIndex = grid.Count - 1;

      for (int gridCounter = 0; gridCounter < grid.Count; gridCounter++)
      {
        double gridElement = grid[gridCounter];
        double currentDistance = gridElement - valueAtWhichToInterpolateAt;

        // If no element reaches the value, lowerIndex stays at the last point and is then
        // clamped, so values above the grid use the end window.
        if (currentDistance >= 0)
        {
          // We just exceeded the value at which to interpolate.
          lowerIndex = gridCounter - 1;
          break;
        }
      }

      lowerIndex -= stepsUp;
      lowerIndex = (lowerIndex + interpolation.RequiredNodeLength) <= grid.Count ? lowerIndex : grid.Count - interpolation.RequiredNodeLength;
      lowerIndex = lowerIndex >= 0 ? lowerIndex : 0;
      return lowerIndex;
    }

    private static TData DefaultFromDoubleConverter(double data)
    {
      // For integer TData, ChangeType rounds the double to the nearest integer rather than
      // truncating it.
      object data2 = Convert.ChangeType(data, typeof(TData));
      if (data2 == null)
      {
        throw new InvalidCastException(string.Format(
            CultureInfo.InvariantCulture,
            "Failed changing the value '{0}' form type '{1}' to type '{2}'.", data,
            typeof(double).Name,
            typeof(TData).Name));
      }

      return (TData)data2;
    }

    private static double DefaultToDoubleConverter(TData data)
    {
      return Convert.ToDouble(data);
    }

    #endregion

    #region Properties

    protected CultureInfo Culture
    {
      get
      {
        return CultureInfo.InvariantCulture;
      }
    }

    protected Func<TData, double> ConvertToDouble { get; private set; }

    protected Func<double, TData> ConvertFromDouble { get; private set; }

    public PolynomialInterpolation Interpolation { get; protected set; }

    #endregion
  }
}
