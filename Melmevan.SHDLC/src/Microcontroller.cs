using System;
using System.ComponentModel;

namespace Melmevan.SHDLC
{
    /// <summary>
    /// Microcontroller type
    /// </summary>
    public enum Microcontroller : UInt32
    {
        /// <summary>
        /// STM32F1xx microcontroller
        /// </summary>
        [Description("STM32F1xx")]
        STM32F1xx = 0x00000000,

        /// <summary>
        /// V850 microcontroller
        /// </summary>
        [Description("V850")]
        V850 = 0x00000001,

        /// <summary>
        /// STM32F4xx microcontroller
        /// </summary>
        [Description("STM32F4xx")]
        STM32F4xx = 0x00000002
    };
}
