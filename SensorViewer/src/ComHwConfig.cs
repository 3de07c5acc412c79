using System;

namespace SensorViewer
{
    /// <summary>
    /// Base of the settings for each kind of communication hardware. LoadSystem accepts only the
    /// exact subclass that fits the chosen hardware.
    /// </summary>
    public abstract class ComHwConfig : ICloneable
    {
        /// <summary>
        /// Erzeugt eine Kopie der Kommunikationseinstellungen.
        /// </summary>
        /// <returns>Kopie der Einstellungen</returns>
        public abstract Object Clone();

        /// <summary>
        /// Ausgabefunktion für Logs
        /// </summary>
        /// <returns>Ausgabestring für Logs</returns>
        public abstract String ToLogString();
    }
}
