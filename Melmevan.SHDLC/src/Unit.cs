using System.ComponentModel;

namespace Melmevan.SHDLC
{
    /// <summary>
    /// Unit type
    /// </summary>
    public enum Unit : byte
    {
        /// <summary>
        /// Normal liter (0°C, 1013 hPa)
        /// </summary>
        [Description("norm liter (0°C, 1013 hPa)")]
        [ShortForm("ln")]
        NormLiter = 0x00,

        /// <summary>
        /// Standard liter (20°C, 1013 hPa)
        /// </summary>
        [Description("standard liter (20°C, 1013 hPa")]
        [ShortForm("ls")]
        StandardLiter = 0x01,

        /// <summary>
        /// Standard liter (15°C, 1013 hPa)
        /// </summary>
        [Description("standard liter (15°C, 1013 hPa")]
        [ShortForm("ls")]
        StandardLiter15C = 0x02,

        /// <summary>
        /// Standard liter (25°C, 1013 hPa)
        /// </summary>
        [Description("standard liter (25°C, 1013 hPa")]
        [ShortForm("ls")]
        StandardLiter25C = 0x03,

        /// <summary>
        /// Standard liter (70°F, 1013 hPa)
        /// </summary>
        [Description("standard liter (70°F, 1013 hPa")]
        [ShortForm("ls")]
        StandardLiter70F = 0x04,

        /// <summary>
        /// Liquid liter
        /// </summary>
        [Description("liter (liquid)")]
        [ShortForm("l")]
        literLiqui = 0x08,

        /// <summary>
        /// Gram
        /// </summary>
        [Description("gram")]
        [ShortForm("g")]
        Gram = 0x09,

        /// <summary>
        /// Pascal
        /// </summary>
        [Description("pascal")]
        [ShortForm("Pa")]
        Pascal = 0x10,

        /// <summary>
        /// Bar
        /// </summary>
        [Description("bar")]
        [ShortForm("bar")]
        Bar = 0x11,

        /// <summary>
        /// meter H2O
        /// </summary>
        [Description("meter H2O")]
        [ShortForm("mH2O")]
        MeterH2O = 0x12,

        /// <summary>
        /// Inch H2O
        /// </summary>
        [Description("inch H2O")]
        [ShortForm("iH2O")]
        InchH2O = 0x13,

        /// <summary>
        /// Volt
        /// </summary>
        [Description("Volt")]
        [ShortForm("V")]
        Volt = 0x18,

        /// <summary>
        /// Ampere
        /// </summary>
        [Description("Ampere")]
        [ShortForm("A")]
        Ampere = 0x19,

        /// <summary>
        /// Percent %
        /// </summary>
        [Description("Percent %")]
        [ShortForm("%")]
        Percent = 0xFA,

        /// <summary>
        /// Permil ‰
        /// </summary>
        [Description("Permil ‰")]
        [ShortForm("‰")]
        Permil = 0xFB,

        /// <summary>
        /// Dimensionless 8-bit signed integer as raw counts
        /// </summary>
        [Description("8-bit sint")]
        [ShortForm("cnt.")]
        SInt8Bit = 0xFC,

        /// <summary>
        /// Dimensionless 16-bit signed integer as raw counts
        /// </summary>
        [Description("16-bit sint")]
        [ShortForm("cnt.")]
        SInt16Bit = 0xFD,

        /// <summary>
        /// Dimensionless 32-bit signed integer as raw counts
        /// </summary>
        [Description("32-bit sint")]
        [ShortForm("cnt.")]
        SInt32Bit = 0xFE,

        /// <summary>
        /// Undefined unit
        /// </summary>
        [Description("undefined")]
        [ShortForm("")]
        Undefined = 0xFF,
    }
}
