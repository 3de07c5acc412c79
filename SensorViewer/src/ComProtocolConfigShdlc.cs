/*
 * Carries only the SHDLC device address, which Clone copies and ToLogString formats for logging.
 */
using System;

namespace SensorViewer
{
    public class ComProtocolConfigShdlc : ComProtocolConfig
    {
        public ComProtocolConfigShdlc(int aDeviceAddress)
        {
            this.DeviceAddress = aDeviceAddress;
        }

        public override Object Clone()
        {
            return new ComProtocolConfigShdlc(this.DeviceAddress);
        }

        public override string ToLogString()
        {
            return "SHDLC Device Address: " + this.DeviceAddress.ToString();
        }

        public int DeviceAddress
        {
            get;
            set;
        }
    }
}
