/*
 * Has the same send and fixed-length receive shape as the I2C interface, but each call takes a
 * Sensibus protocol configuration.
 */
using System;

namespace SensorViewer
{
    public interface IComHwSensibus : IComHw
    {
        AppLayerError.Type TransmitFrame(ComProtocolConfigSensibus aComProtocolConfig, ComData aTransmitData);
        AppLayerError.Type ReceiveFrame(ComProtocolConfigSensibus aComProtocolConfig, int aNbrOfBytesToReceive, out ComData aRecieveData);
    }
}
