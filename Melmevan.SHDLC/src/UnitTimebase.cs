using System.ComponentModel;

namespace Melmevan.SHDLC
{
    /// <summary>
    /// Unit timebase type
    /// </summary>
    public enum UnitTimebase : byte
    {
        /// <summary>
        /// No dimension, no unit
        /// </summary>
        [Description("no time base")]
        [ShortForm("")]
        NoTimeBase = 0x00,

        /// <summary>
        /// In amounts/microsecond
        /// </summary>
        [Description("per microsecond")]
        [ShortForm("us")]
        PerMicrosecond = 0x01,

        /// <summary>
        /// In amounts/millisecond
        /// </summary>
        [Description("per millisecond")]
        [ShortForm("ms")]
        PerMillisecond = 0x02,

        /// <summary>
        /// In amounts/second
        /// </summary>
        [Description("per second")]
        [ShortForm("s")]
        PerSecond = 0x03,

        /// <summary>
        /// In amounts/minute
        /// </summary>
        [Description("per minute")]
        [ShortForm("min")]
        PerMinute = 0x04,

        /// <summary>
        /// In amounts/hour
        /// </summary>
        [Description("per hour")]
        [ShortForm("h")]
        PerHour = 0x05,

        /// <summary>
        /// In amounts/day
        /// </summary>
        [Description("per day")]
        [ShortForm("d")]
        PerDay = 0x06,

        /// <summary>
        /// Undefined timebase
        /// </summary>
        [Description("undefined")]
        [ShortForm("")]
        Undefined = 0xFF
    }
}
