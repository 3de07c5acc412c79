/*
 * Declares unit and scale enums plus IPhysicalUnit, which pairs a conversion factor with a 16-bit
 * encoding.
 */
using System;

namespace Melmevan.Calc
{
  public enum Dimension
  {
    None,
    n = 3,
    u,
    m,

    c,
    d,

    unity,

    D,
    h,
    k,
    M,
    G,
  }

  public enum BasePressureUnit
  {
    None,
    Pa,
    bar,
    MeterH2O,
    InchH2O,
  }

  public enum Conditions
  {
    Norm,
    Standard,
    Liquid = 8,
  }

  public enum TimeUnit
  {
    us = 1,
    ms,
    s,
    min,
    h,
    day,
  }

  /// <summary>
  /// Each value matches the Dimension member with the same leading letter: nl = 3 = n, ml = 5 = m,
  /// l = 8 = unity, kl = 11 = k.
  /// </summary>
  public enum VolumeUnit
  {
    ul = 4,
    ml = 5,
    cl = 6,
    dl = 7,
    l = 8,
    kl = 11,
    hl = 10,
    Ml = 12,
    Gl = 13,
    nl = 3,
  }

  public interface IPhysicalUnit
  {
    double GetConversionFactor();
    UInt16 ToBinaryFormat();
  }
}
