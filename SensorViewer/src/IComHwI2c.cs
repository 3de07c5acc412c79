/*
 * Extends IComHw with I2C frame sending and fixed-length receiving, each returning an
 * AppLayerError.Type status.
 */
using System;

namespace SensorViewer
{
    public interface IComHwI2c : IComHw
    {
        AppLayerError.Type TransmitFrame(ComProtocolConfigI2c xComProtocolConfig, ComData aTransmitData);
        AppLayerError.Type ReceiveFrame(ComProtocolConfigI2c xComProtocolConfig, int aNbrOfBytesToReceive, out ComData aRecieveData);
    }
}
