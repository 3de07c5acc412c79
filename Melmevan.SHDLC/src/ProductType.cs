using System;
using System.ComponentModel;

namespace Melmevan.SHDLC
{
    /// <summary>
    /// Product type
    /// </summary>
    public enum ProductType : UInt32
    {
        /// <summary>
        /// SFM 51x and 52x mass flow meter
        /// </summary>
        [Description("Sensor Cable HW V2")]
        SensorCableHwV2 = 0x00010001,

        /// <summary>
        /// SFC5xxx mass flow controller
        /// </summary>
        [Description("SFC5xxx")]
        SFC5xxx = 0x00020000,

        /// <summary>
        /// El Capitan Demonstrator
        /// </summary>
        [Description("ElCapitan Demonstrator")]
        ElCapitanDemonstrator = 0x00030000,

        /// <summary>
        /// Fluebrig Analog
        /// </summary>
        [Description("FluebrigAnalog")]
        FluebrigAnalog = 0x00040000,

        /// <summary>
        /// Particulate Matter 2.5 module
        /// </summary>
        [Description("PM 2.5")]
        Pm25 = 0x00080000
    };
}
