/*
 * Unpacks a lookup table from an array of 16-bit words. It reads a 128 by 5 grid of sampling point
 * values from words 0 to 639 and rebuilds a flow axis from packed 4-bit spacing exponents. The
 * temperature axis is fixed in steps of 16384. The constructor also records the smallest and
 * largest sampling point value.
 */
using System;

namespace Melmevan.Calc
{
  public class TitanLut
  {
    private const int TYPE_AND_SIZE_OF_LUT_ADDRESS = 696;
    private const int FLOW_POINT_DISTANCE_ADDRESS = 640;
    private const int SIGNED_TYPE_MASK = 0x8000;

    private readonly UInt16[] _eeprom;

    public double[,] SamplingPointValues { get; private set; }
    public double[] FlowSamplingPoints { get; private set; }
    public double[] TempSamplingPoints { get; private set; }
    public double MaxSamplingPointValue { get; set; }
    public double MinSamplingPointValue { get; set; }

    public TitanLut(UInt16[] eeprom)
    {
      _eeprom = eeprom;
      SamplingPointValues = new double[128, 5];
      FlowSamplingPoints = new double[128];
      TempSamplingPoints = new double[5];
      // Bit 15 of the type word decides whether the values are read as signed 16-bit numbers.
      var isSigned = (eeprom[TYPE_AND_SIZE_OF_LUT_ADDRESS] & SIGNED_TYPE_MASK) != 0;
      FlowSamplingPoints[0] = 0;
      int i;
      for (i = 1; i < 128; i++)
      {
        FlowSamplingPoints[i] = FlowSamplingPoints[i - 1] + CalculateFlowSamplingPointDistance(i - 1)*256;
      }
      MaxSamplingPointValue = Double.NegativeInfinity;
      MinSamplingPointValue = Double.PositiveInfinity;
      for (var j = 0; j < 5; j++)
      {
        i = 0;
        for (; i < 128; i++)
        {
          // Column j holds words j*128 to j*128+127; when signed, the cast to short turns 0xFFFF
          // into -1.
          if (isSigned)
            SamplingPointValues[i, j] = (int) (short) eeprom[i + j*128];
          else
            SamplingPointValues[i, j] = eeprom[i + j*128];
          if (SamplingPointValues[i, j] > MaxSamplingPointValue)
            MaxSamplingPointValue = SamplingPointValues[i, j];
          if (SamplingPointValues[i, j] < MinSamplingPointValue)
            MinSamplingPointValue = SamplingPointValues[i, j];
        }
        // This yields the temperature points 0, 16384, 32768, 49152 and 65536.
        TempSamplingPoints[j] = 16384*j;
      }
    }

    /// <summary>
    /// Each word from 640 onward packs four exponents, most significant nibble first. For point 1
    /// and word 0x1230 the nibble is 2, which gives 4; the caller multiplies that by 256.
    /// </summary>
    private int CalculateFlowSamplingPointDistance(int samplingPointNr)
    {
      return 1 << ((_eeprom[FLOW_POINT_DISTANCE_ADDRESS + samplingPointNr/4] >> ((3 - samplingPointNr%4)*4)) & 0x0F);
    }
  }
}
