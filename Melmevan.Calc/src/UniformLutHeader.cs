/*
 * Holds the settings of a uniform lookup table, either decoded from a packed 16-bit header word or
 * given field by field. Decoding checks the two marker bits, then extracts the interpolation
 * orders, scaling code, signed flag and two interval exponents. It turns the exponents into
 * interval counts and the scaling code into a power-of-two factor. OneDimensionalUniformLut reads
 * these properties to size its grid and scale its results.
 */
using System;
using System.Globalization;
using Gurock.SmartInspect;

namespace Melmevan.Calc
{
  public class UniformLutHeader
  {
    /// <summary>
    /// 65536, the number of distinct 16-bit values; lookup tables spread their grid over this
    /// range.
    /// </summary>
    public static readonly int FULL_SCALE = (int)Math.Pow(2, 16);

    /// <summary>
    /// Bit layout: bits 15-14 are the marker, 13 the x order, 12 the y order, 11-9 the scaling
    /// code, 8 the signed flag, 7-4 the x interval exponent and 3-0 the y interval exponent.
    /// </summary>
    private static readonly UInt16 HEADER_MASK = Convert.ToUInt16("1100000000000000", 2);
    private static readonly UInt16 X_INTERPOLATION_MASK = Convert.ToUInt16("0010000000000000", 2);
    private static readonly UInt16 Y_INTERPOLATION_MASK = Convert.ToUInt16("0001000000000000", 2);
    private static readonly UInt16 SAMPLING_POINT_SCALING_FACTOR_MASK = Convert.ToUInt16("0000111000000000", 2);
    private static readonly UInt16 SIGNED_SAMPLING_POINTS_MASK = Convert.ToUInt16("0000000100000000", 2);
    private static readonly UInt16 X_INTERVAL_MASK = Convert.ToUInt16("0000000011110000", 2);
    private static readonly UInt16 Y_INTERVAL_MASK = Convert.ToUInt16("0000000000001111", 2);

    private const int THE_SPECIAL_CODE = 15;

    private const int HEADER_LSB = 14;
    private const int X_INTERPOLATION_LSB = 13;
    private const int Y_INTERPOLATION_LSB = 12;
    private const int SAMPLING_POINT_SCALING_FACTOR_LSB = 9;
    private const int SIGNED_SAMPLING_POINTS_LSB = 8;
    private const int X_INTERVAL_LSB = 4;
    private const int Y_INTERVAL_LSB = 0;

    public byte InterpolationOrderInX { get; private set; }
    public byte InterpolationOrderInY { get; private set; }

    public float SamplingPointScalingFactor { get; private set; }
    public FlexLutSamplingPointNumberFormat SamplingPointNumberFormat { get; private set; }

    public short NumberOfIntervalsInX { get; private set; }
    public short NumberOfIntervalsInY { get; private set; }

    public Session Log { get; set; }

    private UniformLutHeader()
    {
      Log = SiAuto.Main;
    }

    public UniformLutHeader(UInt16 header) : this()
    {
      // Only the marker 01 is accepted; any other pair throws before any field is decoded.
      var headerStart = (header & HEADER_MASK) >> HEADER_LSB;
      if (headerStart != 0b01)
      {
        var receivedUnparsed = Convert.ToString(header, 2).PadLeft(16, '0');
        var expected = Convert.ToString(0b01, 2).PadLeft(2, '0');
        var errMsg = string.Format(CultureInfo.InvariantCulture, "The received lut header '{0}' is not a header for an {1}. The two most significant bits ought to be '{2}'.", receivedUnparsed, GetType().Name, expected);
        Log.LogError(errMsg);
        throw new ArgumentOutOfRangeException("header", errMsg);
      }

      // Each order is a single bit, so a decoded order is 0 or 1.
      InterpolationOrderInX = (byte) ((header & X_INTERPOLATION_MASK) >> X_INTERPOLATION_LSB);
      InterpolationOrderInY = (byte) ((header & Y_INTERPOLATION_MASK) >> Y_INTERPOLATION_LSB);

      var intervalInX = (UInt16) ((header & X_INTERVAL_MASK) >> X_INTERVAL_LSB);
      var intervalInY = (UInt16) (header & Y_INTERVAL_MASK);
      // For example, header 0x623F gives x order 1, y order 0, scaling code 1 (factor 2), unsigned
      // values, x exponent 3 (8 intervals) and y exponent 15 (0 intervals).
      NumberOfIntervalsInX = GetNumberOfIntervalsFromLowLevel(intervalInX);
      NumberOfIntervalsInY = GetNumberOfIntervalsFromLowLevel(intervalInY);

      var scaling = (byte) ((header & SAMPLING_POINT_SCALING_FACTOR_MASK) >> SAMPLING_POINT_SCALING_FACTOR_LSB);
      var signedNumberInformation = ((header & SIGNED_SAMPLING_POINTS_MASK) >> SIGNED_SAMPLING_POINTS_LSB);
      // A header with zero x intervals is treated as signed whatever its flag bit says.
      SamplingPointNumberFormat = (signedNumberInformation == 0b1) || NumberOfIntervalsInX == 0
                                    ? FlexLutSamplingPointNumberFormat.Signed
                                    : FlexLutSamplingPointNumberFormat.Unsigned;
      SamplingPointScalingFactor = GetSamplingPointScalingFactorFromLowLevel(scaling);
    }

    /// <summary>
    /// Takes the values as given; only the None format is refused, and no other range checks are
    /// made.
    /// </summary>
    public UniformLutHeader(byte interpolationOrderInX,
                            byte interpolationOrderInY,
                            float samplingPointScalingFactor,
                            FlexLutSamplingPointNumberFormat samplingPointNumberFormat,
                            short numberOfIntervalsInX,
                            short numberOfIntervalsInY) : this()
    {
      if (samplingPointNumberFormat == FlexLutSamplingPointNumberFormat.None)
      {
        var errMsg = string.Format(CultureInfo.InvariantCulture, "The {0} '{1}' is not allowed.", typeof (FlexLutSamplingPointNumberFormat).Name, FlexLutSamplingPointNumberFormat.None);
        Log.LogError(errMsg);
        throw new ArgumentOutOfRangeException("samplingPointNumberFormat", errMsg);
      }
      InterpolationOrderInX = interpolationOrderInX;
      InterpolationOrderInY = interpolationOrderInY;
      SamplingPointScalingFactor = samplingPointScalingFactor;
      SamplingPointNumberFormat = samplingPointNumberFormat;
      NumberOfIntervalsInX = numberOfIntervalsInX;
      NumberOfIntervalsInY = numberOfIntervalsInY;
    }

    /// <summary>
    /// Exponent 15 means no intervals; exponents 0 to 14 give 1 to 16384 intervals, all within the
    /// range of short.
    /// </summary>
    private static short GetNumberOfIntervalsFromLowLevel(UInt16 intervalExponent)
    {
      return (short) (intervalExponent == THE_SPECIAL_CODE
                        ? 0
                        : Math.Pow(2, intervalExponent));
    }

    private static float GetSamplingPointScalingFactorFromLowLevel(byte scalingFactor)
    {
      if (scalingFactor >= 0b1000)
      {
        var errMsg = string.Format(CultureInfo.InvariantCulture, "The allowed range for the scaling factor is [0 7], received a scaling factor of {0}.", scalingFactor);
        throw new ArgumentOutOfRangeException("scalingFactor", errMsg);
      }

      // Codes 0 to 2 give 1, 2 and 4; codes 3 to 7 give 2^(code - 8), so 3 gives 1/32 and 7 gives
      // 1/2.
      return (float) (scalingFactor < 0b011
                        ? Math.Pow(2, scalingFactor)
                        : Math.Pow(2, scalingFactor - 0b1000));
    }
  }
}
