/*
 * Converts between signed integers and their two's-complement bit patterns of a chosen width. The
 * static methods take the width as an argument, and the instance methods use BitSize. Out-of-range
 * input is logged and rejected with ArgumentOutOfRangeException.
 */
using System;

namespace Melmevan.Calc
{
  public class TwosComplementConverter
  {
    public byte BitSize { get; set; }

    public TwosComplementConverter(byte aBitSize)
    {
      BitSize = aBitSize;
    }

    public UInt32 ConvertToTwosComplement(Int32 aData)
    {
      return ConvertToTwosComplement(aData, BitSize);
    }

    public Int32 ConvertFromTwosComplement(UInt32 aData)
    {
      return ConvertFromTwosComplement(aData, BitSize);
    }

    /*
     * converts a data-int to a Twos Complement of size 'aBitSize'
     */

    public static UInt32 ConvertToTwosComplement(Int32 aData, byte aBitSize)
    {
      // 2L << (n - 1) equals 2^n, so 8 bits gives 256, and the accepted input runs from -128 to
      // 127.
      Int64 maxValue = 2L << (aBitSize - 1);

      if ((aData >= maxValue / 2)|(aData < -maxValue/2))
      {
        string errMsg = "TwosComplementConverter.ConvertToTwosComplement: The data " + aData 
                      + " is too big for " + aBitSize + " bits.";
        Gurock.SmartInspect.SiAuto.Main.LogError(errMsg);
        throw new ArgumentOutOfRangeException("aData", errMsg);
      }

      Int32 newDataInt = aData;
      // Negative values wrap by adding 2^n: -1 in 8 bits becomes 255.
      if (aData < 0)
        newDataInt = (Int32)(maxValue + aData);

      return (UInt32)newDataInt;
    }

    /*
     * converts a Twos Complement of size 'aBitSize' to a data-int
     */

    public static Int32 ConvertFromTwosComplement(UInt32 aData, byte aBitSize)
    {
      Int64 maxValue = 2L << (aBitSize - 1);

      if (aData >= maxValue)
      {
        string errMsg = "TwosComplementConverter.ConvertFromTwosComplement: The data " + aData 
                        + " is too big for " + aBitSize + " bits."; 
        Gurock.SmartInspect.SiAuto.Main.LogError(errMsg);
        throw new ArgumentOutOfRangeException("aData", errMsg);
      }

      Int32 newDataInt;
      // Patterns from 2^(n-1) upward are negative: 200 in 8 bits becomes 200 - 256 = -56. Anything
      // at or above 2^n was rejected above.
      if (aData < maxValue / 2)
        newDataInt = (Int32)aData;
      else
        newDataInt = (Int32)(aData - maxValue);  

      return newDataInt;
    }
  }
}
