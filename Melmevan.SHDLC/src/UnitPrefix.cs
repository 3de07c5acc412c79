using System.ComponentModel;

namespace Melmevan.SHDLC
{
    /// <summary>
    /// Unit prefix type
    /// </summary>
    public enum UnitPrefix : sbyte
    {
        /// <summary>
        /// yocto 10^-24
        /// </summary>
        [Description("yocto (10^-24)")]
        [ShortForm("y")]
        Yocto = -24,

        /// <summary>
        /// zepto 10^-21
        /// </summary>
        [Description("zepto (10^-21)")]
        [ShortForm("z")]
        Zepto = -21,

        /// <summary>
        /// atto 10^-18
        /// </summary>
        [Description("atto (10^-18)")]
        [ShortForm("a")]
        Atto = -18,

        /// <summary>
        /// femto 10^-15
        /// </summary>
        [Description("femto (10^-15)")]
        [ShortForm("f")]
        Femto = -15,

        /// <summary>
        /// pico 10^-12
        /// </summary>
        [Description("pico (10^-12)")]
        [ShortForm("p")]
        Pico = -12,

        /// <summary>
        /// nano 10^-9
        /// </summary>
        [Description("nano (10^-9)")]
        [ShortForm("n")]
        Nano = -9,

        /// <summary>
        /// micro 10^-6
        /// </summary>
        [Description("micro (10^-6)")]
        [ShortForm("u")]
        Micro = -6,

        /// <summary>
        /// milli 10^-3
        /// </summary>
        [Description("milli (10^-3)")]
        [ShortForm("m")]
        Milli = -3,

        /// <summary>
        /// centi 10^-2
        /// </summary>
        [Description("centi (10^-2)")]
        [ShortForm("c")]
        Centi = -2,

        /// <summary>
        /// deci 10^-1
        /// </summary>
        [Description("deci (10^-1)")]
        [ShortForm("d")]
        Deci = -1,

        /// <summary>
        /// No prefix
        /// </summary>
        [Description("1")]
        [ShortForm("")]
        One = 0,

        /// <summary>
        /// deca 10^1
        /// </summary>
        [Description("deca (10^1)")]
        [ShortForm("da")]
        Deca = 1,

        /// <summary>
        /// hecto 10^2
        /// </summary>
        [Description("hecto (10^2)")]
        [ShortForm("h")]
        Hecto = 2,

        /// <summary>
        /// kilo 10^3
        /// </summary>
        [Description("kilo (10^3)")]
        [ShortForm("k")]
        Kilo = 3,

        /// <summary>
        /// mega 10^6
        /// </summary>
        [Description("mega (10^6)")]
        [ShortForm("M")]
        Mega = 6,

        /// <summary>
        /// giga 10^9
        /// </summary>
        [Description("giga (10^9)")]
        [ShortForm("G")]
        Giga = 9,

        /// <summary>
        /// tera 10^12
        /// </summary>
        [Description("tera (10^12)")]
        [ShortForm("T")]
        Tera = 12,

        /// <summary>
        /// peta 10^15
        /// </summary>
        [Description("peta (10^15)")]
        [ShortForm("P")]
        Peta = 15,

        /// <summary>
        /// exa 10^18
        /// </summary>
        [Description("exa (10^18)")]
        [ShortForm("E")]
        Exa = 18,

        /// <summary>
        /// zetta 10^21
        /// </summary>
        [Description("zetta (10^21)")]
        [ShortForm("Z")]
        Zetta = 21,

        /// <summary>
        /// yotta 10^24
        /// </summary>
        [Description("yotta (10^24)")]
        [ShortForm("Y")]
        Yotta = 24,

        /// <summary>
        /// Undefined prefix
        /// </summary>
        [Description("undefined")]
        [ShortForm("")]
        Undefined = 127
    }
}
