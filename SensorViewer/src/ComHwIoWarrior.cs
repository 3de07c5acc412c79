/*
 * Drives a USB I/O adapter through iowkit.dll to run either I2C or Sensibus transfers, chosen once
 * by the configured interface. OpenConnection opens the device via Load, sets the read timeout and
 * sends an 8-byte mode report on pipe 1. Only after that do the frame methods accept calls, and
 * each throws if the connection is closed or the interface differs. Every transfer is a series of
 * 8-byte reports written and read on pipe 1. Bit 0x80 of reply byte 1 is reported as MissingAck,
 * and a short write or read as IowComError. The handle, open flag and last read timeout are shared
 * by all methods, and Reload rebuilds the device state after a failure.
 */
using System;
using System.Runtime.InteropServices;

namespace SensorViewer
{
    public class ComHwIoWarrior : IComHwI2c, IComHw, IComHwSensibus
    {
        /// <summary>
        /// Its UsedInterface decides which mode report is sent and which of the I2C or Sensibus
        /// frame methods may be called; any other interface value makes OpenConnection throw.
        /// </summary>
        private ComHwConfigIoWarrior _ComHwConfig;
        
        /// <summary>
        /// Set true only after the mode report is written in OpenConnection, and cleared by
        /// CloseConnection; all four frame methods throw while it is false.
        /// </summary>
        private bool _ConnectionOpen;
        /// <summary>
        /// Zero means no open device: Load, Reload and the failure paths reset it to 0, and each
        /// frame method tries one Reload before its transfer when it finds 0 and reloads are
        /// enabled.
        /// </summary>
        private volatile uint _IoHandle;
        /// <summary>
        /// Last master-hold timeout requested through the I2C receive path, starting at 1000;
        /// whenever it is applied, values below 1000 are replaced by 1000, so 500 gives a 1000 ms
        /// timeout and 2500 gives 2500 ms.
        /// </summary>
        private uint _CurrentMasterHoldTimeoutMs;

        /// <summary>
        /// Load makes this many retries after its first attempt, so the value 5 set in the
        /// constructor gives up to six open attempts; at 0 the frame methods skip their
        /// pre-transfer Reload and the extra Reload after an IowComError.
        /// </summary>
        private int _NoOfReloadsInCaseOfComFailure;

        #region Method declaration for Vendor DLL (don't try this at home ;-)

        #region Open/Close/Info

        /// <summary>
        /// Each native import below is paired with a dll_ wrapper, and the rest of the class calls
        /// only the wrappers.
        /// </summary>
        [DllImport("iowkit.dll", SetLastError = true)]
        private static extern uint IowKitOpenDevice();
        /// <summary>
        /// Load treats a returned handle of 0 as no device found and tries again.
        /// </summary>
        private uint dll_IowKitOpenDevice()
        {
            return IowKitOpenDevice();
        }

        [DllImport("iowkit.dll", SetLastError = true)]
        private static extern uint IowKitGetProductId(uint devHandle);
        private uint dll_IowKitGetProductId(uint devHandle)
        {
            return IowKitGetProductId(devHandle);
        }

        [DllImport("iowkit.dll", SetLastError = true)]
        private static extern uint IowKitGetNumDevs();
        private uint dll_IowKitGetNumDevs()
        {
            return IowKitGetNumDevs();

        }

        //er_DWORD *IowKitGetDeviceHandle(er_DWORD productId, int index);
        private void dll_IowKitGetDeviceHandle()
        {
            throw new Exception("ComHwIoWarrior.dll_IowKitGetDeviceHandle: function not implemented yet.");
        }

        //er_DWORD IowKitGetRevision(er_DWORD devHandle);
        private void dll_IowKitGetRevision()
        {
            throw new Exception("ComHwIoWarrior.dll_IowKitGetRevision: function not implemented yet.");
        }

        //er_PCHAR IowKitGetSerialNumber(er_DWORD devHandle);
        private void dll_IowKitGetSerialNumber()
        {
            throw new Exception("ComHwIoWarrior.dll_IowKitGetSerialNumber: function not implemented yet.");
        }

        [DllImport("iowkit.dll", SetLastError = true)]
        private static extern void IowKitCloseDevice(uint devHandle);
        private void dll_IowKitCloseDevice(uint devHandle)
        {
            IowKitCloseDevice(devHandle);
        }

        #endregion

        #region Read/Write

        /// <summary>
        /// The marshalled buffer is fixed at 8 bytes; every caller treats a return other than 8 as
        /// a communication error.
        /// </summary>
        [DllImport("iowkit.dll", SetLastError = true)]
        private static extern uint IowKitRead(uint devHandle, uint numPipe, [MarshalAs(UnmanagedType.LPArray, SizeConst = 8)] byte[] buffer, ulong length);
        private ulong dll_IowKitRead(uint devHandle, uint numPipe, byte[] buffer, ulong length)
        {
            return (ulong)IowKitRead(devHandle, numPipe, buffer, length);
        }

        //unsigned int IowKitReadNonBlocking(er_DWORD devHandle, DWORD numPipe, char *buffer, DWORD length);
        private void dll_IowKitReadNonBlocking()
        {
            throw new Exception("ComHwIoWarrior.dll_IowKitReadNonBlocking: function not implemented yet.");
        }

        [DllImport("iowkit.dll", SetLastError = true)]
        private static extern bool IowKitReadImmediate(uint devHandle, ref uint value);
        private bool dll_IowKitReadImmediate(uint devHandle, out uint value)
        {
            uint tmpValue = 0;
            bool temp = IowKitReadImmediate(devHandle, ref tmpValue);
            value = tmpValue;
            return temp;
        }

        /// <summary>
        /// Sets the read timeout; Load passes 1000, while OpenConnection, Reload and the I2C
        /// ReceiveFrame pass the larger of _CurrentMasterHoldTimeoutMs and 1000.
        /// </summary>
        [DllImport("iowkit.dll", SetLastError = true)]
        private static extern bool IowKitSetTimeout(uint devHandle, uint timeoutMs);
        private bool dll_IowKitSetTimeout(uint devHandle, uint timeoutMs)
        {
            return (bool)IowKitSetTimeout(devHandle, timeoutMs);
        }

        [DllImport("iowkit.dll", SetLastError = true)]
        private static extern bool IowKitSetWriteTimeout(uint devHandle, uint timeoutMs);
        private bool dll_IowKitSetWriteTimeout(uint devHandle, uint timeoutMs)
        {
            return (bool)IowKitSetWriteTimeout(devHandle, timeoutMs);
        }

        /// <summary>
        /// Load writes to pipe 0 and checks only for a zero result, while OpenConnection, Reload
        /// and the frame methods write 8-byte reports to pipe 1 and require a return of exactly 8.
        /// </summary>
        [DllImport("iowkit.dll", SetLastError = true)]
        private static extern uint IowKitWrite(uint devHandle, uint numPipe, [MarshalAs(UnmanagedType.LPArray)] byte[] buffer, ulong length);
        private ulong dll_IowKitWrite(uint devHandle, uint numPipe, byte[] buffer, ulong length)
        {
            return (ulong)IowKitWrite(devHandle, numPipe, buffer, length);
        }

        #endregion

        #endregion

        /// <summary>
        /// Touches no hardware: the device is opened only by OpenConnection, starting with a 1000
        /// ms timeout and five reload retries.
        /// </summary>
        public ComHwIoWarrior(ComHwConfigIoWarrior aComHwConfig)
        {
            this._ComHwConfig = aComHwConfig;
            this._ConnectionOpen = false;
            this._IoHandle = 0;
            this._CurrentMasterHoldTimeoutMs = 1000;

            _NoOfReloadsInCaseOfComFailure = 5;
        }

        /// <summary>
        /// Throws if already open or if Load fails after all retries; the connection counts as open
        /// only after the mode report for the configured interface is written in full.
        /// </summary>
        void IComHw.OpenConnection()
        {
            if (this._ConnectionOpen == true)
            {
                throw new Exception("ComHwIoWarrior.OpenConnection: connection already open");
            }
            else
            {
                if (!Load())
                {
                    throw new Exception("Could not connect to USB stick. Check if it's connected properly or reconnect.");
                }
                // The read timeout never drops below 1000 ms; before any I2C receive has changed
                // it, this applies the constructor's 1000.
                if (this._CurrentMasterHoldTimeoutMs >= 1000) // case handling of possible attachment of spitta to GasmeterRefDesign
                {
                    dll_IowKitSetTimeout(this._IoHandle, this._CurrentMasterHoldTimeoutMs);
                }
                else
                {
                    dll_IowKitSetTimeout(this._IoHandle, 1000);
                }
                byte[] tmpBuffer;
                // The two mode reports differ only in their third byte, 0x80 for I2C and 0xC0 for
                // Sensibus; Reload sends the same report after reopening.
                switch (this._ComHwConfig.UsedInterface)
                {
                    case ComHwConfigIoWarrior.IoWarriorInterfaceType.I2C:
                        tmpBuffer = new byte[] { 0x01, 0x01, 0x80, 0x00, 0x00, 0x00, 0x00, 0x00 };
                        break;
                    case ComHwConfigIoWarrior.IoWarriorInterfaceType.Sensibus:
                        tmpBuffer = new byte[] { 0x01, 0x01, 0xC0, 0x00, 0x00, 0x00, 0x00, 0x00 };
                        break;
                    default:
                        throw new Exception("ComHwIoWarrior.OpenConnection: the interface type is not available on IO Warrior.");
                }
                // On a short write the device is closed and the handle zeroed before throwing, so
                // the object stays closed and OpenConnection may be called again.
                if (dll_IowKitWrite(this._IoHandle, 1, tmpBuffer, 8) != 8)
                {
                    dll_IowKitCloseDevice(this._IoHandle);
                    this._IoHandle = 0;
                    throw new Exception("ComhwIoWarrior.OpenConnection: IoWarrior communication error.");
                }
                this._ConnectionOpen = true;
            }
        }

        /// <summary>
        /// Can be called in any state: with a zero handle it only clears the open flag, and
        /// repeated calls do nothing more.
        /// </summary>
        void IComHw.CloseConnection()
        {
            if (this._IoHandle != 0)
            {
                dll_IowKitCloseDevice(this._IoHandle);
                this._IoHandle = 0;
            }
            this._ConnectionOpen = false;
        }
       
        /// <summary>
        /// Writes the frame as one or more 8-byte reports, reading one reply per report; returns
        /// NoError, MissingAck if any reply has bit 0x80 set, or IowComError when the device is
        /// unreachable or a write or read falls short.
        /// </summary>
        AppLayerError.Type IComHwI2c.TransmitFrame(ComProtocolConfigI2c aComProtocolConfig, ComData aTransmitData)
        {
            AppLayerError.Type tmpAppLayerError = AppLayerError.Type.NoError;

            if (this._ConnectionOpen == false || this._ComHwConfig.UsedInterface != ComHwConfigIoWarrior.IoWarriorInterfaceType.I2C)
            {
                throw new Exception("ComHwIoWarrior.TransmitFrame: I2C connection must be open to transmit a frame.");
            }

            // A handle left at 0 by an earlier failed Reload is reopened here first; if that fails
            // too, the method returns IowComError without writing.
            if (this._IoHandle == 0 && this._NoOfReloadsInCaseOfComFailure != 0) // fix problem of device not found anymore
            {
                Reload();
            }

            if (this._IoHandle != 0)
            {
                byte[] tmpTxBuffer = new byte[8];
                byte[] tmpRxBuffer = new byte[8];
                byte tmpDataLen;
                byte tmpI2cStart;
                bool tmpCommunicationError = false;

                // Works on a copy so that a CRC appended by the calculator does not change the
                // caller's ComData.
                ComData tmpSendData = new ComData(aTransmitData);

                // With CrcUsed set but no calculator, the frame is sent without a CRC rather than
                // throwing.
                if (aComProtocolConfig.CrcUsed == true && aComProtocolConfig.CrcCalculator != null)
                {
                    if (aComProtocolConfig.CrcCalculator == null)
                    {
                        throw new Exception("ComHwIoWarrior.TransmitFrame: there is no valid CrcCalculator set.");
                    }
                    else
                    {
                        aComProtocolConfig.CrcCalculator.AddCrcToOutgoingData(tmpSendData);
                    }
                }

                // Report count is Count / 6 + 1 in integer terms: 4 bytes need 1 report, 6 bytes
                // need 2 and 13 bytes need 3, because the first report carries the address byte
                // plus only 5 data bytes.
                int tmpNoOfIterations = (tmpSendData.Data.Count - tmpSendData.Data.Count % 6) / 6 + 1;
                for(int i = 0; i < tmpNoOfIterations; i++)
                {
                    // A lone report holds the address byte and all data bytes (at most 5, since
                    // Count is below 6 here) at offsets 3 to 7; for 3 bytes the length is 4 and
                    // byte 1 becomes 0xC4.
                    if (tmpNoOfIterations == 1)
                    {
                        tmpDataLen = (byte)(tmpSendData.Data.Count + 1);
                        tmpI2cStart = 0xC0;
                        tmpTxBuffer[2] = Convert.ToByte(aComProtocolConfig.I2cAddress << 1);
                        for (int j = 0; j < tmpSendData.Data.Count; j++)
                        {
                            tmpTxBuffer[j + 3] = tmpSendData.Data[j];
                        }
                    }
                    else if (i == 0)
                    {
                        // First of several reports: address byte plus data bytes 0 to 4, so length
                        // 6 with flag value 0x80.
                        tmpDataLen = 6;
                        tmpI2cStart = 0x80;
                        tmpTxBuffer[2] = Convert.ToByte(aComProtocolConfig.I2cAddress << 1);
                        for (int j = 0; j < 5; j++)
                        {
                            tmpTxBuffer[j + 3] = tmpSendData.Data[j];
                        }
                    }
                    else if (i == tmpNoOfIterations - 1)
                    {
                        // Last report: Count % 6 + 1 data bytes from index i*6-1 onward, placed
                        // from offset 2 because no address byte is sent. For 13 bytes, i = 2 takes
                        // indices 11 and 12 with length 2.
                        tmpDataLen = (byte)(tmpSendData.Data.Count % 6 + 1);
                        tmpI2cStart = 0x40;
                        for (int j = 0; j < tmpSendData.Data.Count % 6 + 1; j++)
                        {
                            tmpTxBuffer[j + 2] = tmpSendData.Data[i * 6 - 1 + j];
                        }
                    }
                    else
                    {
                        // Middle reports carry six data bytes starting at i*6-1, so for 13 bytes i
                        // = 1 takes indices 5 to 10, with flag value 0x00.
                        tmpDataLen = 6;
                        tmpI2cStart = 0x00;
                        for (int j = 0; j < 6; j++)
                        {
                            tmpTxBuffer[j + 2] = tmpSendData.Data[i * 6 - 1 + j];
                        }
                    }
                    tmpTxBuffer[0] = 0x02; // I2C Write bit
                    // Byte 1 combines the payload length in its low bits with the tmpI2cStart
                    // value for the report's position: 0xC0 alone, 0x80 first, 0x00 middle, 0x40
                    // last.
                    tmpTxBuffer[1] = (byte)(tmpDataLen | tmpI2cStart);

                    // Every report is written and then answered by one 8-byte read; a short write
                    // or read only marks an error, and the loop still sends the remaining reports.
                    if (dll_IowKitWrite(this._IoHandle, 1, tmpTxBuffer, 8) != 8)
                    {
                        tmpCommunicationError = true;
                    }
                    if (dll_IowKitRead(this._IoHandle, 1, tmpRxBuffer, 8) != 8)
                    {
                        tmpCommunicationError = true;
                    }
                    // MissingAck from any report stays set for the rest of the loop, since later
                    // clean replies do not reset it.
                    if ((tmpRxBuffer[1] & 0x80) != 0)
                    {
                        tmpAppLayerError = AppLayerError.Type.MissingAck;
                    }
                }

                // A write or read failure outranks MissingAck: the device is reloaded and
                // IowComError is returned.
                if (tmpCommunicationError)
                {
                    Reload();
                    tmpAppLayerError = AppLayerError.Type.IowComError;
                }
                if (this._NoOfReloadsInCaseOfComFailure != 0 && tmpAppLayerError == AppLayerError.Type.IowComError)
                {
                    Reload();
                }
            }
            else
            {
                tmpAppLayerError = AppLayerError.Type.IowComError;
            }

            return tmpAppLayerError;
        }

        /// <summary>
        /// Requests the whole frame with one 8-byte read command, then collects it six bytes per
        /// reply; with CRC enabled the CRC bytes are verified and stripped before returning.
        /// aRecieveData is always a new ComData, emptied again on MissingAck.
        /// </summary>
        AppLayerError.Type IComHwI2c.ReceiveFrame(ComProtocolConfigI2c aComProtocolConfig, int aNbrOfBytesToReceive, out ComData aRecieveData)
        {

            AppLayerError.Type tmpAppLayerError = AppLayerError.Type.NoError;
            aRecieveData = new ComData();
            if (this._ConnectionOpen == false || this._ComHwConfig.UsedInterface != ComHwConfigIoWarrior.IoWarriorInterfaceType.I2C)
            {
                throw new Exception("ComHwIoWarrior.TransmitFrame: I2C connection must be open to transmit a frame.");
            }
            
            if (this._IoHandle == 0 && this._NoOfReloadsInCaseOfComFailure != 0) // fix problem of device not found anymore
            {
                Reload();
            }

            if (this._IoHandle != 0)
            {
                int tmpNbrOfBytesToReceive = aNbrOfBytesToReceive;
                if (aComProtocolConfig.CrcUsed == true)
                {
                    if (aComProtocolConfig.CrcCalculator == null)
                    {
                        throw new Exception("ComHwIoWarrior.ReceiveFrame: there is no valid CrcCalculator set.");
                    }
                    else
                    {
                        // With CRC the requested count grows to include the CRC bytes; with the
                        // calculators in this program 4 data bytes become 6, and an odd count
                        // throws.
                        tmpNbrOfBytesToReceive = aComProtocolConfig.CrcCalculator.GetInputFrameSizeWithCrc(tmpNbrOfBytesToReceive);
                    }
                }

                // The count must fit the single length byte of the read command, so 1 to 255 bytes
                // are allowed after CRC expansion.
                if (tmpNbrOfBytesToReceive < 1 || tmpNbrOfBytesToReceive > 255)
                {
                    throw new Exception("ComHwIoWarrior.ReceiveFrame: the requested number of bytes to read (" + tmpNbrOfBytesToReceive.ToString() + ") is out of limits. With the IoWarrior, a minimum of 1 and maximum of 255 bytes are allowed to read.");
                }

                byte[] tmpTxBuffer = new byte[8];
                byte[] tmpRxBuffer = new byte[8];

                // Number of replies is (n-1)/6 + 1 in integer terms, that is n divided by 6
                // rounded up: 6 bytes take 1 reply, 13 bytes take 3.
                int tmpNoOfIterations = ((tmpNbrOfBytesToReceive - 1) - ((tmpNbrOfBytesToReceive - 1) % 6)) / 6 + 1;
                bool tmpCommunicationError = false;

                // The timeout is sent to the device only when the configured value differs from
                // the last one applied, again floored at 1000 ms; Convert.ToUInt32 throws on a
                // negative value.
                if (aComProtocolConfig.MasterholdTimeoutMs != this._CurrentMasterHoldTimeoutMs)
                {
                    this._CurrentMasterHoldTimeoutMs = Convert.ToUInt32(aComProtocolConfig.MasterholdTimeoutMs);
                    if (this._CurrentMasterHoldTimeoutMs >= 1000) // case handling of possible attachment of spitta to GasmeterRefDesign
                    {
                        dll_IowKitSetTimeout(this._IoHandle, this._CurrentMasterHoldTimeoutMs);
                    }
                    else
                    {
                        dll_IowKitSetTimeout(this._IoHandle, 1000);
                    }

                }

                tmpTxBuffer[0] = 0x03;  // I2C read flag
                // Byte 1 holds the full count and byte 2 holds the address shifted left with bit 0
                // set; an address above 127 makes Convert.ToByte throw.
                tmpTxBuffer[1] = Convert.ToByte(tmpNbrOfBytesToReceive);
                tmpTxBuffer[2] = Convert.ToByte((aComProtocolConfig.I2cAddress << 1) | 0x01);
                if (dll_IowKitWrite(this._IoHandle, 1, tmpTxBuffer, 8) != 8)
                {
                    tmpCommunicationError = true;
                }

                int tmpNumBytesRead;
                for (int i = 0; i < tmpNoOfIterations; i++)
                {
                    // Every reply but the last carries 6 bytes; the last carries n % 6, or 6 when
                    // n is a multiple of 6. For 13 bytes that is 6, 6 and 1.
                    if (i + 1 < tmpNoOfIterations || tmpNbrOfBytesToReceive % 6 == 0)
                    {
                        tmpNumBytesRead = 6;
                    }
                    else
                    {
                        tmpNumBytesRead = tmpNbrOfBytesToReceive % 6;
                    }

                    // Resets the command and status bytes before each read, so the checks below do
                    // not see the previous reply's status if the buffer is not overwritten.
                    tmpRxBuffer[0] = 0x3;
                    tmpRxBuffer[1] = 0;

                    if (dll_IowKitRead(this._IoHandle, 1, tmpRxBuffer, 8) != 8)
                    {
                        tmpCommunicationError = true;
                    }
                    // A missing acknowledge discards any bytes already collected and stops reading
                    // further replies.
                    if ((tmpRxBuffer[1] & 0x80) != 0)
                    {
                        tmpAppLayerError = AppLayerError.Type.MissingAck;
                        aRecieveData.Data.Clear();
                        break;
                    }
                    else if ((tmpRxBuffer[1] & 0x80) == 0 && ((tmpRxBuffer[1] & 0x07) != tmpNumBytesRead))
                    {
                        tmpCommunicationError = true;
                    }

                    // Payload starts at offset 2 of each reply, after the command and status
                    // bytes.
                    for (int j = 0; j < tmpNumBytesRead; j++)
                    {
                        aRecieveData.Data.Add(tmpRxBuffer[j + 2]);
                    }
                } // Multiple Reads ended

                // As in TransmitFrame, a write or read failure or a length mismatch reloads the
                // device and replaces MissingAck with IowComError.
                if (tmpCommunicationError)
                {
                    Reload();
                    tmpAppLayerError = AppLayerError.Type.IowComError;
                }
                if (this._NoOfReloadsInCaseOfComFailure != 0 && tmpAppLayerError == AppLayerError.Type.IowComError)
                {
                    Reload();
                }
            }
            else
            {
                tmpAppLayerError = AppLayerError.Type.IowComError;
            }

            // CRC bytes are checked and removed only when the transfer itself succeeded; the
            // calculator may turn the result into CrcMismatch and still strip the CRC bytes.
            if (tmpAppLayerError == AppLayerError.Type.NoError && aComProtocolConfig.CrcUsed == true)
            {
                if (aComProtocolConfig.CrcCalculator == null)
                {
                    throw new Exception("ComHwIoWarrior.ReceiveFrame: there is no valid CrcCalculator set.");
                }
                else
                {
                    tmpAppLayerError = aComProtocolConfig.CrcCalculator.CheckAndRemoveCrcFromIncomingData(aRecieveData);
                }
            }

            return tmpAppLayerError;
        }

        /// <summary>
        /// Sends one Sensibus frame as a single 8-byte report and reads one reply; the result
        /// follows the same NoError, MissingAck and IowComError rules as the I2C TransmitFrame.
        /// </summary>
        AppLayerError.Type IComHwSensibus.TransmitFrame(ComProtocolConfigSensibus aComProtocolConfig, ComData aTransmitData)
        {
            AppLayerError.Type tmpAppLayerError = AppLayerError.Type.NoError;

            if (this._ConnectionOpen == false || this._ComHwConfig.UsedInterface != ComHwConfigIoWarrior.IoWarriorInterfaceType.Sensibus)
            {
                throw new Exception("ComHwIoWarrior.TransmitFrame: Sensibus connection must be open to transmit a frame.");
            }

            if (this._IoHandle == 0 && this._NoOfReloadsInCaseOfComFailure != 0) // fix problem of device not found anymore
            {
                Reload();
            }

            if (this._IoHandle != 0)
            {
                byte[] tmpTxBuffer = new byte[8];
                byte[] tmpRxBuffer = new byte[8];
                bool tmpCommunicationError = false;

                ComData tmpSendData = new ComData(aTransmitData);

                // As in the I2C path, CrcUsed without a calculator sends the frame without a CRC.
                if (aComProtocolConfig.CrcUsed == true && aComProtocolConfig.CrcCalculator != null)
                {
                    if (aComProtocolConfig.CrcCalculator == null)
                    {
                        throw new Exception("ComHwIoWarrior.TransmitFrame: there is no valid CrcCalculator set.");
                    }
                    else
                    {
                        aComProtocolConfig.CrcCalculator.AddCrcToOutgoingData(tmpSendData);
                    }
                }

                // After any CRC is added the frame must hold 1 to 5 bytes, so that it fits offsets
                // 3 to 7 of the report.
                if (tmpSendData.Data.Count > 5)
                {
                    throw new Exception("ComHwIoWarrior.TransmitFrame: maximum size of SensiBus frame is 5 bytes (excluding command byte).");
                }
                else if (tmpSendData.Data.Count == 0)
                {
                    throw new Exception("ComHwIoWarrior.TransmitFrame: the data must contain at least one byte (SensiBus header).");
                }

                tmpTxBuffer[0] = 0x02; // I2C Write bit
                // Length is the data count plus the command byte, with bit 0x80 set; 2 data bytes
                // give 0x83.
                tmpTxBuffer[1] = (byte) ((tmpSendData.Data.Count + 1) | 0x80); // Sensibus bit
                // Byte 2 packs the address into the top three bits and the command's low five bits
                // below it: address 2 with command 0x13 gives 0x53.
                tmpTxBuffer[2] = (byte) ((aComProtocolConfig.SensibusCommand & ~(0xE0)) | (byte) (aComProtocolConfig.SensibusAddress << 5));

                for (int i = 0; i < tmpSendData.Data.Count; i++)
                {
                    tmpTxBuffer[i + 3] = tmpSendData.Data[i];
                }

                // Exactly one write and one read; a short transfer yields IowComError after a
                // Reload, otherwise bit 0x80 of the reply's byte 1 yields MissingAck.
                if (dll_IowKitWrite(this._IoHandle, 1, tmpTxBuffer, 8) != 8)
                {
                    tmpCommunicationError = true;
                }
                if (dll_IowKitRead(this._IoHandle, 1, tmpRxBuffer, 8) != 8)
                {
                    tmpCommunicationError = true;
                }
                if ((tmpRxBuffer[1] & 0x80) != 0)
                {
                    tmpAppLayerError = AppLayerError.Type.MissingAck;
                }
                

                if (tmpCommunicationError)
                {
                    Reload();
                    tmpAppLayerError = AppLayerError.Type.IowComError;
                }
                if (this._NoOfReloadsInCaseOfComFailure != 0 && tmpAppLayerError == AppLayerError.Type.IowComError)
                {
                    Reload();
                }
            }
            else
            {
                tmpAppLayerError = AppLayerError.Type.IowComError;
            }

            return tmpAppLayerError;
        }

        /// <summary>
        /// Reads 1 to 6 bytes, CRC included, with one read command and one reply, then checks and
        /// strips the CRC as the I2C ReceiveFrame does.
        /// </summary>
        AppLayerError.Type IComHwSensibus.ReceiveFrame(ComProtocolConfigSensibus aComProtocolConfig, int aNbrOfBytesToReceive, out ComData aRecieveData)
        {
            AppLayerError.Type tmpAppLayerError = AppLayerError.Type.NoError;
            aRecieveData = new ComData();
            if (this._ConnectionOpen == false || this._ComHwConfig.UsedInterface != ComHwConfigIoWarrior.IoWarriorInterfaceType.Sensibus)
            {
                throw new Exception("ComHwIoWarrior.TransmitFrame: Sensibus connection must be open to transmit a frame.");
            }

            if (this._IoHandle == 0 && this._NoOfReloadsInCaseOfComFailure != 0) // fix problem of device not found anymore
            {
                Reload();
            }

            if (this._IoHandle != 0)
            {
                int tmpNbrOfBytesToReceive = aNbrOfBytesToReceive;
                if (aComProtocolConfig.CrcUsed == true)
                {
                    if (aComProtocolConfig.CrcCalculator == null)
                    {
                        throw new Exception("ComHwIoWarrior.ReceiveFrame: there is no valid CrcCalculator set.");
                    }
                    else
                    {
                        tmpNbrOfBytesToReceive = aComProtocolConfig.CrcCalculator.GetInputFrameSizeWithCrc(tmpNbrOfBytesToReceive);
                    }
                }

                // One reply carries at most 6 payload bytes, so with CRC at most 4 data bytes can
                // be requested using the calculators in this program.
                if (tmpNbrOfBytesToReceive < 1 || tmpNbrOfBytesToReceive > 6)
                {
                    throw new Exception("ComHwIoWarrior.ReceiveFrame: the requested number of bytes to read (" + tmpNbrOfBytesToReceive.ToString() + " including CRC) is out of limits. With the IoWarrior, a minimum of 1 and maximum of 6 bytes are allowed to read.");
                }

                byte[] tmpTxBuffer = new byte[8];
                byte[] tmpRxBuffer = new byte[8];

                bool tmpCommunicationError = false;

                tmpTxBuffer[0] = 3;  // I2C Read bit
                tmpTxBuffer[1] = Convert.ToByte(tmpNbrOfBytesToReceive);
                // Uses the same address and command packing as TransmitFrame, but here
                // Convert.ToByte throws when the address is 8 or more instead of dropping the high
                // bits.
                tmpTxBuffer[2] = Convert.ToByte((aComProtocolConfig.SensibusAddress << 5) | (aComProtocolConfig.SensibusCommand & ~(0xE0)));

                if (dll_IowKitWrite(this._IoHandle, 1, tmpTxBuffer, 8) != 8)
                {
                    tmpCommunicationError = true;
                }
                tmpRxBuffer[0] = 3;  // I2C Read bit
                tmpRxBuffer[1] = 0;
                if (dll_IowKitRead(this._IoHandle, 1, tmpRxBuffer, 8) != 8)
                {
                    tmpCommunicationError = true;
                }
                // Unlike the I2C receive, bytes are appended only when the acknowledge bit is
                // clear and the reported length matches; a length mismatch leaves the result
                // empty.
                if ((tmpRxBuffer[1] & 0x80) != 0)
                {
                    tmpAppLayerError = AppLayerError.Type.MissingAck;
                    aRecieveData.Data.Clear();
                }
                else if ((tmpRxBuffer[1] & 0x80) == 0 && ((tmpRxBuffer[1] & 0x07) != tmpNbrOfBytesToReceive))
                {
                    tmpCommunicationError = true;
                }
                else
                {
                    for (int j = 0; j < tmpNbrOfBytesToReceive; j++)
                    {
                        aRecieveData.Data.Add(tmpRxBuffer[j + 2]);
                    }
                }


                if (tmpCommunicationError)
                {
                    Reload();
                    tmpAppLayerError = AppLayerError.Type.IowComError;
                }
                if (this._NoOfReloadsInCaseOfComFailure != 0 && tmpAppLayerError == AppLayerError.Type.IowComError)
                {
                    Reload();
                }
            }
            else
            {
                tmpAppLayerError = AppLayerError.Type.IowComError;
            }

            if (tmpAppLayerError == AppLayerError.Type.NoError && aComProtocolConfig.CrcUsed == true)
            {
                if (aComProtocolConfig.CrcCalculator == null)
                {
                    throw new Exception("ComHwIoWarrior.ReceiveFrame: there is no valid CrcCalculator set.");
                }
                else
                {
                    tmpAppLayerError = aComProtocolConfig.CrcCalculator.CheckAndRemoveCrcFromIncomingData(aRecieveData);
                }
            }

            return tmpAppLayerError;
        }

        /// <summary>
        /// Opens the device up to _NoOfReloadsInCaseOfComFailure + 1 times and stops at the first
        /// attempt that yields a handle and accepts an 8-byte write of zeros on pipe 0. Returns
        /// false with _IoHandle at 0 when all attempts fail.
        /// </summary>
        private bool Load()
        {
            bool tmpNoError = true;
            byte[] tmpTxBuffer = new byte[8];

            for (int i = this._NoOfReloadsInCaseOfComFailure;i >= 0; i--) // no of reload iterations, if the first try is unsuccessful
            {
                tmpNoError = true;

                this._IoHandle = dll_IowKitOpenDevice();
                if (this._IoHandle != 0)
                {
                    dll_IowKitGetProductId(this._IoHandle);
                    dll_IowKitGetNumDevs();
                    // Read and write timeouts start at 1000 ms for each opened handle;
                    // OpenConnection and Reload raise the read timeout afterwards when needed.
                    dll_IowKitSetTimeout(this._IoHandle, 1000);
                    dll_IowKitSetWriteTimeout(this._IoHandle, 1000);


                    // Only a write of zero bytes counts as failure here; the handle is then closed
                    // so the next attempt starts from a fresh open.
                    if (dll_IowKitWrite(this._IoHandle, 0, tmpTxBuffer, 8) == 0)
                    {
                        dll_IowKitCloseDevice(this._IoHandle);
                        this._IoHandle = 0;
                        tmpNoError = false;
                    }
                }
                else
                {
                    this._IoHandle = 0;
                    tmpNoError = false;
                }

                if (tmpNoError)
                {
                    break;
                }
            } // Reload loop

            return tmpNoError;
        }

        /// <summary>
        /// Closes the current handle if one is open, then reopens the device and restores the
        /// timeout and interface mode. A failed mode write throws instead of returning false.
        /// </summary>
        private bool Reload()
        {
            if (this._IoHandle != 0)
            {
                dll_IowKitCloseDevice(this._IoHandle);
            }
            this._IoHandle = 0;
            bool tmpNoError = Load();

            if (tmpNoError)
            {
                if (this._CurrentMasterHoldTimeoutMs >= 1000) // case handling of possible attachment of spitta to GasmeterRefDesign
                {
                    dll_IowKitSetTimeout(this._IoHandle, this._CurrentMasterHoldTimeoutMs);
                }
                else
                {
                    dll_IowKitSetTimeout(this._IoHandle, 1000);
                }
                // Any interface other than Sensibus gets the I2C mode value 0x80 here, whereas
                // OpenConnection throws for such values.
                byte tmpModeFlags = (byte)(this._ComHwConfig.UsedInterface == ComHwConfigIoWarrior.IoWarriorInterfaceType.Sensibus ? 0xC0 : 0x80);
                byte[] tmpBuffer = new byte[] { 0x01, 0x01, tmpModeFlags, 0x00, 0x00, 0x00, 0x00, 0x00 };
                if (dll_IowKitWrite(this._IoHandle, 1, tmpBuffer, 8) != 8)
                {
                    throw new Exception("ComhwIoWarrior.OpenConnection: IoWarrior communication error.");
                }
            }


            // False leaves the handle at 0, so the calling frame method returns IowComError, and
            // the next call tries again when reloads are enabled.
            return tmpNoError;
        }
    }
}
