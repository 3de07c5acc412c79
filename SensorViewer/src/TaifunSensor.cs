using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows.Forms;
using System.ComponentModel;

namespace SensorViewer
{
    public class TaifunSensor : Sensor
    {
        public enum TaifunMeasureID : int
        {
            TempMeasHoldmaster = 0x00, // temperature measurement -> clk stretching -> no polling mode possible -> holdmaster command is neccessary
            HumiMeasHoldmaster = 0x01, // humi measuremenemnt -> clk stretching -> no polling mode possible -> holdmaster command is neccessary
        };

        /// <summary>
        /// Register addresses of the RHT09.
        /// </summary>
        public enum TaifunRegID : uint
        {
            [Description("ID Register")]
            IDReg = 0xEFC8,   // EFC8

            [Description("Analog Config Register 1")]
            AConfReg1 = 0xC333,   // C333

            [Description("Analog Config Register 2")]
            AConfReg2 = 0xC8D9,   // C8D9

            [Description("Digital Config Register")]
            DConfReg = 0xC151,   // C151

            [Description("OTP operating mode Register")]
            OMdReg = 0xC202,   // C202

            [Description("OTP read/write address Register")]
            OAdReg = 0xC595,   // C595

            [Description("OTP write data Register")]
            OWrReg = 0xC6C6,   // C6C6

            [Description("OTP read data, increment address")]
            ORdIncReg = 0xC7F7,   // OTP Read Data with increment read address (LSB first)

            [Description("OTP read data, no increment")]
            ORdReg = 0xCF4E,   // CF4E

            [Description("OTP write pulse length")]
            OWrLenReg = 0xCC1D,   // CC1D

            [Description("Password Register")]
            PwdReg = 0xCB8A,   // CB8A

            [Description("Analog trim Register")]
            ATrimReg = 0xCE7F,   // CE7F

            [Description("Die position Register")]
            DiePosReg = 0xC4A4,   // C4A4

            [Description("Pad configuration Register")]
            PConfReg = 0xD023,   // D023

            [Description("Sensor status Register")]
            SReg = 0xCD2C,   // CD2C
        };


        #region Variables


        private Dictionary<TaifunRegID, RegInfo> _AvailableRegisters;


        private Dictionary<TaifunRegID, UInt16> _RegBackup = new Dictionary<TaifunRegID, ushort>();
        #endregion

        #region contructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="aComHw">The used communication hardware (e.g. serial port, I2C hardware).</param>
        /// <param name="aComProtocolConfig">Com protocol configuration which contains e.g. the I2C address to use.</param>
        public TaifunSensor(IComHwI2c aComHw, ComProtocolConfigI2c aComProtocolConfig)
        {
            this.I2cComHw = aComHw;
            this.ComProtocolConfig = aComProtocolConfig;
            // We create a default list of all sensor registers plus attributes.
            // But usually this list has to be changed, do depending on the current selected
            // sensor IC type.

            //---------------------------------------------------------------------------------------
            // Here we have to add the sensor registers one by one, but you can copy all lines here:
            //---------------------------------------------------------------------------------------
            _AvailableRegisters = new Dictionary<TaifunRegID, RegInfo>();

            //
            // From Here: Registers of RHT09 (use SetAccessibleRegisters() to select what to use):
            //
            _AvailableRegisters.Add(TaifunRegID.IDReg, new RegInfo("ID Register", RegInfo.AccRight.Read, 16));   // EFC8
            // By default only the ID and status registers are accessible, both read only;
            // SetAccessibleRegisters replaces this list.
            _AvailableRegisters.Add(TaifunRegID.SReg, new RegInfo("Status Register", RegInfo.AccRight.Read, 16));   // CD2C
        } 

        #endregion

        #region accessble register functions

        /// <summary>
        /// Sets the accessible registers from which the application can select to work with.
        /// <para/>
        /// If not called all registers (defined in TaifunSensor() constructor) will be accessible.
        /// </summary>
        /// <param name="aAccessibleRegs"></param>
        public void SetAccessibleRegisters(List<KeyValuePair<TaifunRegID, RegInfo>> aAccessibleRegs)
        {
            // Replaces the whole list instead of merging it; a duplicate key in aAccessibleRegs
            // makes Dictionary.Add throw after the clear, leaving a partial list.
            _AvailableRegisters.Clear();
            foreach (var item in aAccessibleRegs)
                _AvailableRegisters.Add(item.Key, (RegInfo) item.Value.Clone());
        }
        /// <summary>
        /// Returns all registers (normally a restricted list of accessible registers)
        /// </summary>
        /// <returns></returns>
        public List<KeyValuePair<TaifunRegID, RegInfo>> GetAllAccessibleRegisters()
        {
            List<KeyValuePair<TaifunRegID, RegInfo>> pNewList = new List<KeyValuePair<TaifunRegID, RegInfo>>();
            foreach (var item in _AvailableRegisters)
                pNewList.Add(new KeyValuePair<TaifunRegID, RegInfo>(item.Key, (RegInfo) item.Value.Clone()));

            return pNewList;
        }

        /// <summary>
        /// Returns the accessible register restricted by the access rights.
        /// <para/>
        /// E.g. Assume the sensor has 3 registers which can be read and 20 registers which are write-only, then
        /// GetAccessibleRegisters(RegInfo.AccRight.Read) will return all 3 registers accessible for reading purpose.
        /// </summary>
        /// <param name="aRequiredAccRight">Required access rights</param>
        /// <returns></returns>
        public List<KeyValuePair<TaifunRegID, RegInfo>> GetAccessibleRegisters(RegInfo.AccRight aRequiredAccRight)
        {
            List<KeyValuePair<TaifunRegID, RegInfo>> pNewList = new List<KeyValuePair<TaifunRegID, RegInfo>>();
            foreach (var item in _AvailableRegisters)
                switch (aRequiredAccRight)
                {
                    case RegInfo.AccRight.Read:
                        // A Read request also matches ReadWrite registers, so the result holds
                        // every register that can be read.
                        if ((item.Value.AccessRights == RegInfo.AccRight.Read) || (item.Value.AccessRights == RegInfo.AccRight.ReadWrite))
                            pNewList.Add(new KeyValuePair<TaifunRegID, RegInfo>(item.Key, (RegInfo) item.Value.Clone()));
                        break;

                    case RegInfo.AccRight.Write:
                        if ((item.Value.AccessRights == RegInfo.AccRight.Write) || (item.Value.AccessRights == RegInfo.AccRight.ReadWrite))
                            pNewList.Add(new KeyValuePair<TaifunRegID, RegInfo>(item.Key, (RegInfo) item.Value.Clone()));
                        break;

                    case RegInfo.AccRight.ReadWrite:
                        // A ReadWrite request matches only registers that allow both directions,
                        // not those that are read only or write only.
                        if (item.Value.AccessRights == RegInfo.AccRight.ReadWrite)
                            pNewList.Add(new KeyValuePair<TaifunRegID, RegInfo>(item.Key, (RegInfo) item.Value.Clone()));
                        break;
                    default:
                        throw new Exception("TaifunSensor.GetAccessibleRegisters: unknown access right (" + aRequiredAccRight.ToString() + ").");
                }

            return pNewList;
        }
        #endregion
        #region sensor specific functions
        public AppLayerError.Type ReadRegister(TaifunRegID aRegister, out UInt16 aValue)
        {
            // Only registers in the current accessible list may be used, even when they are
            // defined in TaifunRegID.
            if (!_AvailableRegisters.ContainsKey(aRegister))
                throw new Exception("TaifunSensor.ReadRegister: the register '" + aRegister.ToString() + "' is not available for this sensor product.");

            // Read and ReadWrite both allow reading; a register marked Write only throws here
            // before any bus traffic.
            if ( (_AvailableRegisters[aRegister].AccessRights != RegInfo.AccRight.Read) &&
                 (_AvailableRegisters[aRegister].AccessRights != RegInfo.AccRight.ReadWrite) )
                throw new Exception("TaifunSensor.ReadRegister: the register '" + aRegister.ToString() + "' is not available for read access.");

            // The enum value is the 16-bit register pointer that is sent MSB first.
            return SetPointerAndRead(Convert.ToUInt16(aRegister), out aValue);
        }
        public AppLayerError.Type WriteRegister(TaifunRegID aRegister, UInt16 aValue)
        {
            if (!_AvailableRegisters.ContainsKey(aRegister))
                throw new Exception("TaifunSensor.WriteRegister: the register '" + aRegister.ToString() + "' is not available for this sensor product.");

            // Write and ReadWrite both allow writing; with the default register list, which holds
            // only read registers, this always throws.
            if ((_AvailableRegisters[aRegister].AccessRights != RegInfo.AccRight.Write) &&
                 (_AvailableRegisters[aRegister].AccessRights != RegInfo.AccRight.ReadWrite))
                throw new Exception("TaifunSensor.WriteRegister: the register '" + aRegister.ToString() + "' is not available for write access.");

            return SetPointerAndWrite(Convert.ToUInt16(aRegister), aValue);
        }
        /// <summary>
        /// Takes a measurement with given measure type. 
        /// <para/>
        /// This function does a hold master measurement because the sensor "blocks" if
        /// it is polled during active measurement. 
        /// </summary>
        /// <param name="aMeasureType">Measurement type to do.</param>
        /// <param name="aMeasureResolution">Measuring resolution in bit. For TempMeas max. is 14bit, HumiMeas max. 12bit.</param>
        /// <param name="aMeasuredValue"></param>
        /// <returns>Returns the measured value in output format.</returns>
        public AppLayerError.Type Measure(TaifunMeasureID aMeasureType, int aMeasureResolution, out UInt16 aMeasuredValue)
        {
            // Stays 0 only if a switch path is missed; every case below either sets a command word
            // or throws.
            ushort pMeasurePointer = 0x0000; // in hex

            switch (aMeasureType)
            {
                case TaifunMeasureID.TempMeasHoldmaster:
                    switch (aMeasureResolution)
                    {
                        // Temperature accepts only 11 to 14 bits; each resolution maps to its own
                        // 16-bit command word sent as the pointer.
                        case 11:
                            pMeasurePointer = 25688;
                            break;
                        case 12:
                            pMeasurePointer = 27873;
                            break;
                        case 13:
                            pMeasurePointer = 29723;
                            break;
                        case 14:
                            pMeasurePointer = 31906;
                            break;
                        default:
                            throw new Exception("TaifunSensor.Measure: illegal resolution for temp measurement (" + aMeasureResolution.ToString() + ").");
                    }
                    break;

                case TaifunMeasureID.HumiMeasHoldmaster:
                    switch (aMeasureResolution)
                    {
                        // Humidity accepts only 9 to 12 bits; any other value throws before
                        // anything is sent on the bus.
                        case 9:
                            pMeasurePointer = 17630;
                            break;
                        case 10:
                            pMeasurePointer = 19559;
                            break;
                        case 11:
                            pMeasurePointer = 21661;
                            break;
                        case 12:
                            pMeasurePointer = 23588;
                            break;
                        default:
                            throw new Exception("TaifunSensor.Measure: illegal resolution for humi measurement (" + aMeasureResolution.ToString() + ").");
                    }
                    break;

                default:
                    throw new Exception("TaifunSensor.Mesure: unknown measure enum value '" + aMeasureType.ToString() + "'.");
            }
            // Start conversion and wait because we're in hold master mode.
            return SetPointerAndRead(pMeasurePointer, out aMeasuredValue);
        }
        public AppLayerError.Type BackupRegisters()
        {
            return AppLayerError.Type.NoError;
        }
        public AppLayerError.Type RestoreRegisters()
        {
            return AppLayerError.Type.NoError;
        }
        /// <summary>
        /// Returns the 32bit chip serial number.
        /// </summary>
        /// <param name="aSerial"></param>
        /// <returns>Com/HW related error if any.</returns>
        public AppLayerError.Type GetChipSerial(out UInt64 aSerial)
        {
            // The serial is 0 whenever an I2C step fails, so callers must check the returned error
            // before using it.
            aSerial = 0;

            AppLayerError.Type pErrorType;

            // Sets the OTP read address to 0x7B before the reads below; the auto-increment reads
            // start from this address.
            pErrorType = SetPointerAndWrite(Convert.ToUInt16(TaifunRegID.OAdReg), Convert.ToUInt16(0x7b));
            if (pErrorType != AppLayerError.Type.NoError)
                return pErrorType;

            UInt16 pSerialMSB;
            UInt16 pSerialLSB;

            // The LSB word has to be read first: each read of ORdIncReg moves the OTP read address
            // on by one, so the second read returns the word after it.
            pErrorType = SetPointerAndRead(Convert.ToUInt16(TaifunRegID.ORdIncReg), out pSerialLSB);
            if (pErrorType != AppLayerError.Type.NoError)
                return pErrorType;

            pErrorType = SetPointerAndRead(Convert.ToUInt16(TaifunRegID.ORdIncReg), out pSerialMSB);
            if (pErrorType != AppLayerError.Type.NoError)
                return pErrorType;

            // Both OTP words are 16 bits, so MSB << 16 | LSB fits in 32 bits; e.g. MSB 0x1234 and
            // LSB 0x5678 give 0x12345678, widened into the UInt64 out value.
            aSerial = (UInt32)((pSerialMSB << 16) | pSerialLSB);

            return pErrorType;
        }
        #endregion

        #region properties/functions of interface ISensor
        /// <summary>Holds the set pf functions for the comunication on the hardware layer (e.g. UART or I2C or ...).</summary>
        public IComHwI2c I2cComHw { get; set; }

        public ComProtocolConfigI2c ComProtocolConfig { get; set; }
        #endregion

        #region private functions

        /// <summary>
        /// Sends only the 2-byte pointer, MSB first; it selects the register or starts the command
        /// that the next receive reads.
        /// </summary>
        private AppLayerError.Type SetPointer(ushort aPointer)
        {
            ComData pRequestData = new ComData();
            pRequestData.Data.Add(Convert.ToByte(aPointer >> 8));      // MSB
            pRequestData.Data.Add(Convert.ToByte(aPointer & 0x00ff));  // LSB

            return I2cComHw.TransmitFrame(ComProtocolConfig, pRequestData);
        }
        /// <summary>
        /// Sends a single 4-byte frame: pointer MSB, pointer LSB, data MSB, data LSB; e.g. pointer
        /// 0xC595 with data 0x007B sends C5 95 00 7B.
        /// </summary>
        private AppLayerError.Type SetPointerAndWrite(ushort aPointer, ushort aWriteData)
        {
            ComData pRequestData = new ComData();
            pRequestData.Data.Add(Convert.ToByte(aPointer >> 8));      // MSB
            pRequestData.Data.Add(Convert.ToByte(aPointer & 0x00ff));  // LSB

            pRequestData.Data.Add(Convert.ToByte(aWriteData >> 8));    // MSB
            pRequestData.Data.Add(Convert.ToByte(aWriteData & 0x00ff));// LSB

            return I2cComHw.TransmitFrame(ComProtocolConfig, pRequestData);

        }
        /// <summary>
        /// Two I2C transfers: a 2-byte pointer frame, then a 2-byte read taken as big endian; e.g.
        /// received bytes 0x12, 0x34 give 0x1234.
        /// </summary>
        private AppLayerError.Type SetPointerAndRead(ushort aPointer, out ushort aReadData)
        {
            aReadData = 0;

            // On a pointer write error the read is skipped and aReadData stays 0.
            AppLayerError.Type pErrorType = this.SetPointer(aPointer);
            if (pErrorType != AppLayerError.Type.NoError)
                return pErrorType;

            ComData pReceivedData;
            pErrorType = I2cComHw.ReceiveFrame(ComProtocolConfig, 2, out pReceivedData);
            // aReadData is 0 on any receive error, so a 0 result can only be trusted when the
            // returned error is NoError.
            if (pErrorType == AppLayerError.Type.NoError)
                aReadData = Convert.ToUInt16((pReceivedData.Data[0] << 8) | (pReceivedData.Data[1]));
            else
                aReadData = 0;

            return pErrorType;
        }
        #endregion
    }
}
