/*
 * Drives one digital output bit through an IDigitalIOPorts object as a valve with configurable
 * polarity; state and error come from the port object.
 */
using System;

namespace DeviceDriverRoles
{
    public class DigitalIOPortValve : IValve, IDeviceRole
    {
        private IDigitalIOPorts _ioPorts;

        private readonly short _portNr;

        private readonly Boolean _activeHigh;

        public DigitalIOPortValve(IDigitalIOPorts ioPorts, short portNr, Boolean activeHigh)
        {
            _ioPorts = ioPorts;
            _portNr = portNr;
            _activeHigh = activeHigh;
            // Registers the port as an output, with the same number as first and last bit.
            _ioPorts.CreateOutputPort(portNr, portNr);
        }

        public void Open()
        {
            // With activeHigh true, Open writes 1 and Close writes 0; with false, the two values
            // swap.
            _ioPorts.WriteIOPort(_portNr, _activeHigh ? 1 : 0);
        }

        public void Close()
        {
            _ioPorts.WriteIOPort(_portNr, _activeHigh ? 0 : 1);
        }

        public void Dispose()
        {
            // Only clears the reference; any later call on this valve dereferences null.
            _ioPorts = null;
        }

        public event DevLogEventDelegate DevLogEvent;
        protected void Log(String message)
        {
            if (DevLogEvent != null) DevLogEvent(this, new DevLogEventArgs(GetDeviceID() + ": " + message));
        }

        public string GetDeviceID()
        {
            return "DigitalIOPortValve";
        }

        public DevDriverState GetDriverState()
        {
            return _ioPorts.GetDriverState();
        }

        public Exception GetError()
        {
            return _ioPorts.GetError();
        }
    }
}
