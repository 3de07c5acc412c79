using System;
using System.ComponentModel;

namespace SensorViewer
{
    /// <summary>
    /// Settings for the IoWarrior USB adapter. They select which bus its sensors use.
    /// </summary>
    public class ComHwConfigIoWarrior : ComHwConfig
    {
        /// <summary>
        /// Enum für die benutzte Schnittstelle auf der IoWarrior-Kommunikationshardware.
        /// </summary>
        public enum IoWarriorInterfaceType {
            /// <summary>
            /// The Description texts are what ToLogString shows.
            /// </summary>
            [Description("I2C")]     I2C,
            [Description("Sensibus")]   Sensibus
        };

        /// <summary>
        /// Konstruktor für die IoWarrior-USB-Kommunikationseinstellungen.
        /// </summary>
        public ComHwConfigIoWarrior(IoWarriorInterfaceType aUsedInterface)
        {
            UsedInterface = aUsedInterface;
        }

        /// <summary>
        /// Leaves UsedInterface at I2C, the member with value 0.
        /// </summary>
        private ComHwConfigIoWarrior()
        {
        }

        public override object Clone()
        {
            // The copy is independent, so changing UsedInterface on it does not affect the
            // original.
            return new ComHwConfigIoWarrior(UsedInterface);
        }

        /// <summary>
        /// Ausgabefunktion für Logs
        /// </summary>
        /// <returns>Ausgabestring für Logs</returns>
        public override string ToLogString()
        {
            return EnumHelper.GetDescription(UsedInterface);
        }

        /// <summary>
        /// Getter und Setter für die benutzte Schnittstelle auf dem IoWarrior.
        /// </summary>
        public IoWarriorInterfaceType UsedInterface { get; set; }
    }
}
