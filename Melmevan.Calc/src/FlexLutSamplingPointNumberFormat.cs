/*
 * Flag values that tell the header and lookup tables whether sampling points are signed or
 * unsigned.
 */
using System;

namespace Melmevan.Calc
{
  [Flags]
  public enum FlexLutSamplingPointNumberFormat
  {
    None = 0x000,
    Signed = 0x0001,
    Unsigned = 0x0002,
  }
}
