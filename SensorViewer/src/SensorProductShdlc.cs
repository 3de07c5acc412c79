namespace SensorViewer
{
    // For now we consider SHDLC, UART and RS485 to be equal. They main differences are in the physical layer which we don't need to know about here

    public abstract class SensorProductShdlc : SensorProduct
    {
        /// <summary>
        /// Both values are stored as given, and the public setters let them be replaced later.
        /// </summary>
        public SensorProductShdlc(IComHwShdlc aComHw, ComProtocolConfigShdlc aComProtocolConfig)
        {
            ShdlcComHardware = aComHw;
            ShdlcComProtocolConfig = aComProtocolConfig;
        }

        public IComHwShdlc ShdlcComHardware { get; set; }
        public ComProtocolConfigShdlc ShdlcComProtocolConfig { get; set; }

        /// <summary>
        /// Private, so a subclass must supply the hardware and protocol config through the public
        /// constructor.
        /// </summary>
        private SensorProductShdlc()
        {
        }
    }
}
