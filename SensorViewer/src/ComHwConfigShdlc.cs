using System;

namespace SensorViewer
{
    /// <summary>
    /// Settings for the SHDLC sensor cable. They hold only the connection string, which ComHwShdlc
    /// interprets.
    /// </summary>
    public class ComHwConfigShdlc : ComHwConfig
    {
        /// <summary>
        /// Konstruktor für die SHDLC-Kommunikationshardware
        /// </summary>
        /// <param name="aConnectionString"></param>
        public ComHwConfigShdlc(String aConnectionString) : base()
        {
            ConnectionString = aConnectionString;
        }

        /// <summary>
        /// Leaves ConnectionString null. ToLogString would then show only the label.
        /// </summary>
        private ComHwConfigShdlc()
        {
        }

        public override Object Clone()
        {
            // Sharing the string reference is enough for an independent copy, because strings are
            // immutable.
            return new ComHwConfigShdlc(ConnectionString);
        }

        /// <summary>
        /// Ausgabestring für Logs
        /// </summary>
        /// <returns></returns>
        public override String ToLogString()
        {
            // A null string is concatenated as empty, so this never throws.
            return "Config String: " + ConnectionString;
        }

        /// <summary>
        /// Getter für Setter für Connection String (für Beispiel s. SHDLC COM Hardware-Klasse)
        /// </summary>
        public String ConnectionString { get; set; }
    }
}
