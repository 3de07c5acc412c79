/*
 * Reads one digital input bit through an IDigitalIOPorts object and reports it as an ePinState;
 * driver state and error are taken from that port object.
 */
using System;

namespace DeviceDriverRoles
{
    public class DigitalIOPortSwitch : IDeviceRole, IDigitalIn
    {
        private IDigitalIOPorts _ioPorts;

        private readonly short _portNr;

        public DigitalIOPortSwitch(IDigitalIOPorts ioPorts, short portNr)
        {
            _ioPorts = ioPorts;
            _portNr = portNr;
            // The same number is given as first and last bit, so the port spans one bit.
            _ioPorts.CreateInputPort(portNr, portNr);
        }

        public void Dispose()
        {
            // Only drops the reference; later Input, GetDriverState or GetError calls then
            // dereference null.
            _ioPorts = null;
        }

        public event DevLogEventDelegate DevLogEvent;
        protected void Log(String message)
        {
            if (DevLogEvent != null) DevLogEvent(this, new DevLogEventArgs(GetDeviceID() + ": " + message));
        }

        public string GetDeviceID()
        {
            return "DigitalIOPortSwitch";
        }

        public DevDriverState GetDriverState()
        {
            return _ioPorts.GetDriverState();
        }

        public Exception GetError()
        {
            return _ioPorts.GetError();
        }

        public ePinState Input
        {
            get
            {
                return GetIoSwitchLevel();
            }
        }        

        private ePinState GetIoSwitchLevel()
        {
            // Zero reads as Low and any other value, such as 1 or 3, as High, so None is never
            // returned.
            return _ioPorts.ReadIOPort(_portNr) == 0 ? ePinState.Low : ePinState.High;
        }
    }
}
