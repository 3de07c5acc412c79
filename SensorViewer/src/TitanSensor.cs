using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace SensorViewer
{
    /// <summary>
    /// It contains Titan commands.
    /// </summary>
    public class TitanSensor : Sensor
    {
        /// <summary>
        /// For better readability the hijack register addresses are converted to a enumeration.
        /// If the sensor name is not Titan, but something like BigBen for example, most probably the
        /// hijack register addresses stay the same (not BigBen tested, but for BigBen it is likely too).
        /// </summary>
        public enum TitanRegID
        {
            [Description("User Register")]
            UserReg = 0,
            [Description("Advanced User Register")]
            AdvUserReg = 1,
            [Description("ID Register")]
            IdReg = 2,
            [Description("Read only Register 1")]
            ReadOnlyReg1 = 3,
            [Description("Read only Register 2")]
            ReadOnlyReg2 = 4,
            [Description("Hidden Register 1")]
            HiddenReg1 = 5,
            [Description("Hidden Register 2")]
            HiddenReg2 = 6,
            // >>> modify here for new product support part 5 <<<
        }

        /// <summary>
        /// Types of measurement in a Titan sensor.
        /// Currently only the flow related commands are supported,
        /// the temperature and Vdd measurement commands are ignored.
        /// </summary>
        public enum TitanMeasureID
        {
            FlowMeas = 0,
            TempMeas = 1,
            VddMeas = 2,
        }

        public enum HeaterAtMeasureEnd
        {
            ShutDown,
            KeepAsIs,
        }

        public enum HeaterPowerUpBehavior
        {
            PowerUpOnlyForFlow,
            NeverPoerUp,
            PowerUpForFlowTempVdd,
        }

        public IComHwI2c I2cComHw { get; set; }
        public ComProtocolConfigI2c ComProtocolConfig { get; set; }

        /// <summary>
        /// This table should contain all registers of the chip.
        /// They must not be available for this product, so this list can be used to find a request for
        /// read/write access protection.
        /// </summary>
        private Dictionary<TitanRegID, RegInfo> _AvailableRegisters;
        private Dictionary<TitanRegID, ushort> _RegBackup = new Dictionary<TitanRegID, ushort>();

        // >>> modify here for new product support part 6 <<<
        /// <summary>
        /// This constructor sets up the list of the live sensor product.
        /// </summary>
        public TitanSensor(IComHwI2c aComHw, ComProtocolConfigI2c aComProtocolConfig) : base()
        {
            this.I2cComHw = aComHw;
            this.ComProtocolConfig = aComProtocolConfig;
            _AvailableRegisters = new Dictionary<TitanRegID, RegInfo>();
            _AvailableRegisters.Add(TitanRegID.UserReg, new RegInfo("User Register", RegInfo.AccRight.ReadWrite, 16));
            _AvailableRegisters.Add(TitanRegID.AdvUserReg, new RegInfo("Advanced User Register", RegInfo.AccRight.ReadWrite, 16));
            _AvailableRegisters.Add(TitanRegID.IdReg, new RegInfo("ID Register", RegInfo.AccRight.Read, 16));
            _AvailableRegisters.Add(TitanRegID.ReadOnlyReg1, new RegInfo("Read only Register 1", RegInfo.AccRight.Read, 16));
            _AvailableRegisters.Add(TitanRegID.ReadOnlyReg2, new RegInfo("Read only Register 2", RegInfo.AccRight.Read, 16));
        }

        /// <summary>
        /// By calling this procedure one can activate one/none/some/all of the registers written in
        /// the constructor.
        /// </summary>
        /// <param name="aAccessibleRegs"></param>
        public void SetAccessibleRegisters(List<KeyValuePair<TitanRegID, RegInfo>> aAccessibleRegs)
        {
            _AvailableRegisters.Clear();
            foreach (KeyValuePair<TitanRegID, RegInfo> item in aAccessibleRegs)
            {
                _AvailableRegisters.Add(item.Key, (RegInfo)item.Value.Clone());
            }
        }

        /// <summary>
        /// This lists all variables with their read/write properties.
        /// It could be used in the gui.
        /// </summary>
        /// <returns></returns>
        public List<KeyValuePair<TitanRegID, RegInfo>> GetAllAccessibleRegisters()
        {
            List<KeyValuePair<TitanRegID, RegInfo>> accessibleRegs = new List<KeyValuePair<TitanRegID, RegInfo>>();
            foreach (KeyValuePair<TitanRegID, RegInfo> item in _AvailableRegisters)
            {
                accessibleRegs.Add(new KeyValuePair<TitanRegID, RegInfo>(item.Key, (RegInfo)item.Value.Clone()));
            }
            return accessibleRegs;
        }

        /// <summary>
        /// This lists all variables with the required read or/and write properties.
        /// </summary>
        /// <param name="aRequiredAccRight"></param>
        /// <returns></returns>
        public List<KeyValuePair<TitanRegID, RegInfo>> GetAccessibleRegisters(RegInfo.AccRight aRequiredAccRight)
        {
            List<KeyValuePair<TitanRegID, RegInfo>> accessibleRegs = new List<KeyValuePair<TitanRegID, RegInfo>>();
            foreach (KeyValuePair<TitanRegID, RegInfo> item in _AvailableRegisters)
            {
                switch (aRequiredAccRight)
                {
                    case RegInfo.AccRight.Read:
                        if (item.Value.AccessRights == RegInfo.AccRight.Read || item.Value.AccessRights == RegInfo.AccRight.ReadWrite)
                        {
                            accessibleRegs.Add(new KeyValuePair<TitanRegID, RegInfo>(item.Key, (RegInfo)item.Value.Clone()));
                        }
                        break;

                    case RegInfo.AccRight.Write:
                        if (item.Value.AccessRights == RegInfo.AccRight.Write || item.Value.AccessRights == RegInfo.AccRight.ReadWrite)
                        {
                            accessibleRegs.Add(new KeyValuePair<TitanRegID, RegInfo>(item.Key, (RegInfo)item.Value.Clone()));
                        }
                        break;

                    case RegInfo.AccRight.ReadWrite:
                        if (item.Value.AccessRights == RegInfo.AccRight.ReadWrite)
                        {
                            accessibleRegs.Add(new KeyValuePair<TitanRegID, RegInfo>(item.Key, (RegInfo)item.Value.Clone()));
                        }
                        break;

                    default:
                        throw new System.Exception("TitanSensor.GetAccessibleRegisters: unknown access right (" + aRequiredAccRight.ToString() + ").");
                }
            }
            return accessibleRegs;
        }

        /// <summary>
        /// Read the register of the sensor chip.
        /// Attention: the register number defines, which command will be sent to the chip.
        /// This is true, although the sensor could have a different register listing and the API-copy
        /// of the register provided down here has a different listing as well. In this case the user
        /// has to select the right register to read, because all the known Titan sensor chips are
        /// built alike.
        /// </summary>
        /// <param name="aRegister"></param>
        /// <param name="aValue"></param>
        /// <returns></returns>
        public AppLayerError.Type ReadRegister(TitanRegID aRegister, out ushort aValue)
        {
            AppLayerError.Type rc = AppLayerError.Type.NoError;
            ComData comData = new ComData();

            aValue = 0;

            ComData data = new ComData();

            // test, if the register is available; if not abort
            if (!_AvailableRegisters.ContainsKey(aRegister))
            {
                throw new System.Exception("TitanSensor.ReadRegister: the register '" + aRegister.ToString() + "' is not available for this sensor product.");
            }

            // check, if the register can be read
            if (_AvailableRegisters[aRegister].AccessRights != RegInfo.AccRight.Read && _AvailableRegisters[aRegister].AccessRights != RegInfo.AccRight.ReadWrite)
            {
                throw new System.Exception("TitanSensor.ReadRegister: the register '" + aRegister.ToString() + "' is not available for read access.");
            }

            // The command byte depends only on the enum value, not on the RegInfo entry. Renaming
            // or reordering entries in the table does not change what is sent on the bus.
            switch (aRegister)
            {
                case TitanRegID.UserReg:
                    comData.Data.Add(0xE3);
                    break;
                case TitanRegID.AdvUserReg:
                    comData.Data.Add(0xE5);
                    break;
                case TitanRegID.IdReg:
                    comData.Data.Add(0xEF);
                    break;
                case TitanRegID.ReadOnlyReg1:
                    comData.Data.Add(0xE7);
                    break;
                case TitanRegID.ReadOnlyReg2:
                    comData.Data.Add(0xE9);
                    break;
                // The hidden registers take a two-byte command: the 0xFC prefix, then a
                // sub-address.
                case TitanRegID.HiddenReg1:
                    comData.Data.Add(0xFC);
                    comData.Data.Add(0x03);
                    break;
                case TitanRegID.HiddenReg2:
                    comData.Data.Add(0xFC);
                    comData.Data.Add(0x05);
                    break;

                // >>> modify here for new product support part 7 <<<
                default:
                    throw new System.Exception("TitanSensor.ReadRegister: Unknown Titan register or software not prepared to read this register (" + aRegister.ToString() + ").");
            }
            // The command is sent as its own frame and the two data bytes are read in a second
            // frame. If the transmit fails, no read is tried and aValue stays 0.
            rc = I2cComHw.TransmitFrame(ComProtocolConfig, comData);
            if (rc == AppLayerError.Type.NoError)
            {
                rc = I2cComHw.ReceiveFrame(ComProtocolConfig, 2, out data);
                if (rc == AppLayerError.Type.NoError)
                {
                    // The chip sends the most significant byte first. For example, bytes 0x12,
                    // 0x34 give 0x1234.
                    aValue = Convert.ToUInt16((data.Data[0] << 8) | (data.Data[1]));
                }
            }
            return rc;
        }

        /// <summary>
        /// Write the register of the sensor chip.
        /// Attention: the register number defines, which command will be sent to the chip.
        /// This is true, although the sensor could have a different register listing and the API-copy
        /// of the register provided down here has a different listing as well. In this case the user
        /// has to select the right register to write, because all the known Titan sensor chips are
        /// built alike.
        /// </summary>
        /// <param name="aRegister"></param>
        /// <param name="aValue"></param>
        /// <returns></returns>
        public AppLayerError.Type WriteRegister(TitanRegID aRegister, ushort aValue)
        {
            ComData comData = new ComData();

            // test, if the register is available; if not abort
            if (!_AvailableRegisters.ContainsKey(aRegister))
            {
                throw new System.Exception("TitanSensor.WriteRegister: the register '" + aRegister.ToString() + "' is not available for this sensor product.");
            }

            // check, if the register can be written
            if (_AvailableRegisters[aRegister].AccessRights != RegInfo.AccRight.Write && _AvailableRegisters[aRegister].AccessRights != RegInfo.AccRight.ReadWrite)
            {
                throw new System.Exception("TitanSensor.WriteRegister: the register '" + aRegister.ToString() + "' is not available for write access.");
            }

            // Only UserReg and AdvUserReg have write commands. A register marked writable through
            // SetAccessibleRegisters still throws here if it has no case.
            switch (aRegister)
            {
                case TitanRegID.UserReg:
                    comData.Data.Add(0xE2);
                    break;
                case TitanRegID.AdvUserReg:
                    comData.Data.Add(0xE4);
                    break;

                // >>> modify here for new product support part 8 <<<
                default:
                    throw new System.Exception("TitanSensor.WriteRegister: Unknown Titan register or software not prepared to write this register (" + aRegister.ToString() + ").");
            }
            // The frame is the command byte, then the value high byte, then the low byte. For
            // example, 0xABCD to UserReg sends E2 AB CD.
            comData.Data.Add(Convert.ToByte((aValue & 0xFF00) >> 8));
            comData.Data.Add(Convert.ToByte(aValue & 0x00FF));
            return I2cComHw.TransmitFrame(ComProtocolConfig, comData);
        }

        /// <summary>
        /// The chip is masterhold. This is set by masterhold-pin-settings or by setting a bit
        /// int the advanced user register. It is doing no harm to set it again.
        /// </summary>
        /// <returns></returns>
        public AppLayerError.Type SetupChipForMasterholdMeasurement()
        {
            AppLayerError.Type rc = AppLayerError.Type.NoError;
            ushort advUserRegData;

            rc = ReadRegister(TitanRegID.AdvUserReg, out advUserRegData);
            if (rc != AppLayerError.Type.NoError)
            {
                return rc;
            }
            // Reading first and returning early avoids a bus write when bit 1 is already set. The
            // other bits of the register are written back unchanged.
            if ((advUserRegData & 0x02) == 0x02)
            {
                return AppLayerError.Type.NoError;
            }

            // This is a read-modify-write. Only bit 1 changes, and every other bit keeps the value
            // just read.
            advUserRegData |= 0x02;
            rc = WriteRegister(TitanRegID.AdvUserReg, advUserRegData);
            return rc;
        }

        /// <summary>
        /// Enable if the sensor does not offer this setting via a pin.
        /// </summary>
        /// <returns></returns>
        public AppLayerError.Type EnableFlowLinearization()
        {
            AppLayerError.Type rc = AppLayerError.Type.NoError;
            ushort userRegData;

            rc = ReadRegister(TitanRegID.UserReg, out userRegData);
            if (rc != AppLayerError.Type.NoError)
            {
                return rc;
            }
            // Bit 9 (0x200) of the User Register is the flow-linearization flag. If it is already
            // set, nothing is written.
            if ((userRegData & 0x200) == 0x200)
            {
                return AppLayerError.Type.NoError;
            }

            userRegData |= 0x200;
            rc = WriteRegister(TitanRegID.UserReg, userRegData);
            return rc;
        }

        /// <summary>
        /// Only needed if FlowLinEn pin is not wired or not wired to high level, but
        /// for example hang ambigous.
        /// </summary>
        /// <returns></returns>
        public AppLayerError.Type DisableFlowLinearization()
        {
            AppLayerError.Type rc = AppLayerError.Type.NoError;
            ushort userRegData;

            rc = ReadRegister(TitanRegID.UserReg, out userRegData);
            if (rc != AppLayerError.Type.NoError)
            {
                return rc;
            }
            if ((userRegData & 0x200) == 0x0)
            {
                return AppLayerError.Type.NoError;
            }

            // unchecked is needed because ~0x200 is a negative int and does not fit in a ushort.
            // The cast keeps only the low 16 bits, 0xFDFF.
            userRegData &= unchecked((ushort)~0x200);
            rc = WriteRegister(TitanRegID.UserReg, userRegData);
            return rc;
        }

        /// <summary>
        /// Enable if the sensor does not offer this setting via a pin.
        /// </summary>
        /// <returns></returns>
        public AppLayerError.Type EnableTempAndVddLinearization()
        {
            AppLayerError.Type rc = AppLayerError.Type.NoError;
            ushort userRegData;

            rc = ReadRegister(TitanRegID.UserReg, out userRegData);
            if (rc != AppLayerError.Type.NoError)
            {
                return rc;
            }
            // Bit 10 (0x0400) of the User Register is the temperature/Vdd linearization flag, kept
            // apart from bit 9 for flow.
            if ((userRegData & 0x0400) == 0x0400)
            {
                return AppLayerError.Type.NoError;
            }

            userRegData |= 0x0400;
            rc = WriteRegister(TitanRegID.UserReg, userRegData);
            return rc;
        }

        /// <summary>
        /// Only needed if TempVddLinEn pin is not wired or not wired to high level, but
        /// for example hang ambigous.
        /// </summary>
        /// <returns></returns>
        public AppLayerError.Type DisableTempAndVddLinearization()
        {
            AppLayerError.Type rc = AppLayerError.Type.NoError;
            ushort userRegData;

            rc = ReadRegister(TitanRegID.UserReg, out userRegData);
            if (rc != AppLayerError.Type.NoError)
            {
                return rc;
            }
            if ((userRegData & 0x0400) == 0x0)
            {
                return AppLayerError.Type.NoError;
            }

            // This clears only bit 10. The mask becomes 0xFBFF after the unchecked cast.
            userRegData &= unchecked((ushort)~0x0400);
            rc = WriteRegister(TitanRegID.UserReg, userRegData);
            return rc;
        }

        /// <summary>
        /// This command starts a mesurement. It does not wait for completion of the measurement.
        /// The status flags of the chip should be read to wait for measurement completion. In this
        /// software the Titan special command MeasurementComplete will do this and repeat the
        /// status reads until eighter masterhold times out or the measurement is completed.
        /// </summary>
        /// <param name="aMeasureID"></param>
        /// <returns></returns>
        public AppLayerError.Type SendMeasureCommand(TitanMeasureID aMeasureID)
        {
            ComData comData = new ComData();

            switch (aMeasureID)
            {
                case TitanMeasureID.FlowMeas:
                    comData.Data.Add(0xF1);
                    break;
                case TitanMeasureID.TempMeas:
                    comData.Data.Add(0xF3);
                    break;
                case TitanMeasureID.VddMeas:
                    comData.Data.Add(0xF5);
                    break;
                default:
                    throw new System.Exception("TitanSensor.SendMeasureCommand: unknown measure ID (" + aMeasureID.ToString() + ").");
            }
            // This only starts the measurement. The result must be collected later with
            // ReadMeasurand, once the measurement has completed.
            return I2cComHw.TransmitFrame(ComProtocolConfig, comData);
        }

        /// <summary>
        /// After sending a measure comand and no error was received and measurement
        /// has not timed out the readout can follow.
        /// </summary>
        /// <param name="aMeasurand"></param>
        /// <returns></returns>
        public AppLayerError.Type ReadMeasurand(out ushort aMeasurand)
        {
            AppLayerError.Type rc = AppLayerError.Type.NoError;
            ComData data = new ComData();

            aMeasurand = 0;
            // No command byte is sent here. The two bytes are read directly, so this relies on a
            // measure command having been sent just before.
            rc = I2cComHw.ReceiveFrame(ComProtocolConfig, 2, out data);
            if (rc != AppLayerError.Type.NoError)
            {
                return rc;
            }
            // The high byte comes first, as in ReadRegister.
            aMeasurand |= (ushort)(data.Data[0] << 8);
            aMeasurand |= (ushort)(data.Data[1]);
            
            return rc;
        }

        /// <summary>
        /// Read and save User and Advanced User register.
        /// </summary>
        /// <returns></returns>
        public AppLayerError.Type BackupRegisters()
        {
            AppLayerError.Type rc = AppLayerError.Type.NoError;

            //
            // Check if the data is already lost and do notghing
            //
            _RegBackup.Clear();
            ushort roReg2Data;
            rc = ReadRegister(TitanRegID.ReadOnlyReg2, out roReg2Data);
            if (rc != AppLayerError.Type.NoError)
            {
                return rc;
            }
            // Both bits 12 and 13 of ReadOnlyReg2 must be set for the User Register to be saved. A
            // single set bit is not enough.
            if ((roReg2Data & 0x3000) == 0x3000)
            {
                ushort userRegData;
                // A failed read of one register does not stop the other. The last error is
                // returned, and only registers read without error are kept.
                AppLayerError.Type rc2 = ReadRegister(TitanRegID.UserReg, out userRegData);
                if (rc2 == AppLayerError.Type.NoError)
                {
                    _RegBackup.Add(TitanRegID.UserReg, userRegData);
                }
                else
                {
                    rc = rc2;
                }
            }
            // This mask shares bit 12 with the one above and adds bit 14. Both bits must be set
            // for the Advanced User Register to be saved.
            if ((roReg2Data & 0x5000) == 0x5000)
            {
                ushort advUserRegData;
                AppLayerError.Type rc2 = ReadRegister(TitanRegID.AdvUserReg, out advUserRegData);
                if (rc2 == AppLayerError.Type.NoError)
                {
                    _RegBackup.Add(TitanRegID.AdvUserReg, advUserRegData);
                }
                else
                {
                    rc = rc2;
                }
            }
            return rc;
        }

        /// <summary>
        /// This writes back only what the last BackupRegisters call stored. After an empty or
        /// failed backup it writes nothing and returns NoError.
        /// </summary>
        public AppLayerError.Type RestoreRegisters()
        {
            AppLayerError.Type rc = AppLayerError.Type.NoError;

            // Every saved register is written even if an earlier write fails. The error of the
            // last failing write is returned.
            foreach (KeyValuePair<TitanRegID, ushort> item in _RegBackup)
            {
                AppLayerError.Type rc2 = WriteRegister(item.Key, item.Value);
                if (rc2 != AppLayerError.Type.NoError)
                {
                    rc = rc2;
                }
            }
            return rc;
        }

        public AppLayerError.Type ReadEeprom(int aAddress, out ushort aValue)
        {
            AppLayerError.Type rc;
            ComData comData = new ComData();

            aValue = 0;

            ComData data = new ComData();

            // Titan has 4kx16-EEPROM (4096 adrresses), which are used with shifted bits ([x] = bitnumber)
            // aAddress = 0 (0h...FFFh)
            // aMask = 0xFF0 ([11]...[4]) -> bit position in aValue = [7]...[0]
            // aMask = 0x000f ([3]...[0]) -> bit position in aValue = [7]...[4]
            if (aAddress < 0x0000 || aAddress > 0x0FFF)
            {
                throw new System.Exception("TitanSensor.ReadEeprom: address out of range [0...4095].");
            }

            // The 12-bit address is sent left-aligned in two bytes: address bits 11..4 in the
            // first byte, bits 3..0 in the upper nibble of the second. For example, 760 = 0x2F8 is
            // sent as FA 2F 80.
            comData.Data.Add(0xFA);
            comData.Data.Add(Convert.ToByte((aAddress & 0xFF0) >> 4));
            comData.Data.Add(Convert.ToByte((aAddress & 0x000F) << 4));
            rc = I2cComHw.TransmitFrame(ComProtocolConfig, comData);
            if (rc == AppLayerError.Type.NoError)
            {
                rc = I2cComHw.ReceiveFrame(ComProtocolConfig, 2, out data);
                if (rc == AppLayerError.Type.NoError)
                {
                    aValue = Convert.ToUInt16((data.Data[0] << 8) | (data.Data[1]));
                }
            }
            return rc;
        }

        public AppLayerError.Type WriteEeprom(int aAddress, ushort aValue)
        {
            ComData comData = new ComData();

            // Titan has 4kx16-EEPROM (4096 adrresses), which are used with shifted bits ([x] = bitnumber)
            // aAddress = 0 (0h...FFFh)
            // aMask = 0xFF0 ([11]...[4]) -> bit position in aValue = [7]...[0]
            // aMask = 0x000f ([3]...[0]) -> bit position in aValue = [7]...[4]
            if (aAddress < 0x0000 || aAddress > 0x0FFF)
            {
                throw new System.Exception("TitanSensor.WriteEeprom: address out of range [0...4095].");
            }

            // The write frame uses the same 0xFA command and address packing as ReadEeprom,
            // followed by the value high byte, then the low byte.
            comData.Data.Add(0xFA);
            comData.Data.Add(Convert.ToByte((aAddress & 0xFF0) >> 4));
            comData.Data.Add(Convert.ToByte((aAddress & 0x000F) << 4));
            comData.Data.Add(Convert.ToByte((aValue & 0xFF00) >> 8));
            comData.Data.Add(Convert.ToByte(aValue & 0x00FF));
            AppLayerError.Type rc = I2cComHw.TransmitFrame(ComProtocolConfig, comData);
            // The 10 ms pause runs even if the transmit failed. It delays the next frame to the
            // chip, so writing many words takes at least 10 ms each.
            System.Threading.Thread.Sleep(10);
            return rc;
        }

        public AppLayerError.Type GetProductSerial(out ulong aSerial)
        {
            AppLayerError.Type rc = AppLayerError.Type.NoError;
            ushort[] eepromWords = new ushort[2];

            aSerial = 0;

            // The serial is held in words 760 and 761. The loop stops at the first failed read,
            // and then aSerial stays 0.
            for (int i = 0; i < 2; i++)
            {
                rc = ReadEeprom(760 + i, out eepromWords[i]);
                if (rc != AppLayerError.Type.NoError)
                {
                    break;
                }
            }
            if (rc == AppLayerError.Type.NoError)
            {
                // Word 760 is the upper 16 bits. For example, 0x0012 and 0x3456 give 0x123456.
                // Only 32 of the 64 bits are ever used.
                aSerial |= (ulong)eepromWords[0] << 16;
                aSerial |= (ulong)eepromWords[1];
            }
            return rc;
        }

        public AppLayerError.Type GetProductArticleCode(out string aArticleCode)
        {
            AppLayerError.Type rc = AppLayerError.Type.NoError;
            ushort[] eepromWords = new ushort[10];
            char c;

            aArticleCode = "";

            // The article code is held in words 744...753, so at most 20 characters. Decoding
            // starts only after all ten reads succeed, otherwise the string stays empty.
            for (int i = 0; i < 10; i++)
            {
                rc = ReadEeprom(744 + i, out eepromWords[i]);
                if (rc != AppLayerError.Type.NoError)
                {
                    break;
                }
            }
            if (rc == AppLayerError.Type.NoError)
            {
                for (int i = 0; i < 10; i++)
                {
                    // Each word holds two characters, high byte first. The first zero byte ends
                    // the string, even if it is in the middle of a word.
                    c = Convert.ToChar((eepromWords[i] & 0xFF00) >> 8);
                    if (c == 0)
                    {
                        break;
                    }
                    aArticleCode += c;
                    c = Convert.ToChar(eepromWords[i] & 0x00FF);
                    if (c == 0)
                    {
                        break;
                    }
                    aArticleCode += c;
                }
            }
            return rc;
        }

        /// <summary>
        /// In ParStore a field 0 must always exist with a scale factor of 1.
        /// </summary>
        /// <param name="aScaleFactor"></param>
        /// <returns></returns>
        public AppLayerError.Type GetScaleFactorFlow(out ushort aScaleFactor)
        {
            AppLayerError.Type rc = AppLayerError.Type.NoError;

            // The default of 1 is kept when any read fails.
            aScaleFactor = 1;

            ushort calibRegData;
            int field = 0;
            ushort scaleFactor = 0;

            rc = ReadRegister(TitanRegID.UserReg, out calibRegData);
            if (rc == AppLayerError.Type.NoError)
            {   // check whether valid value
                // The active field comes from bits 4..6 of the User Register (0...7). Values above
                // 4 are clamped to 4, because only fields 0...4 exist.
                field = ((calibRegData & 0x0070) >> 4);
                if (field > 4)
                {
                    field = 4;
                }

            }
            if (rc == AppLayerError.Type.NoError)
            {
                // Each calibration field occupies 768 EEPROM words, and the scale factor is at
                // offset 694 within it. For example, field 2 reads address 694 + 1536 = 2230.
                // Field 4 gives 3766, which is still below 4096.
                rc = ReadEeprom(694 + (field * 768), out scaleFactor);
            }
            if (rc == AppLayerError.Type.NoError)
            {
                // The raw EEPROM word is returned unchanged. The caller applies it as the scale.
                aScaleFactor = scaleFactor;    // scaling factor = 10^x-Exponent
            }
            return rc;
        }

        public AppLayerError.Type GetFlowUnit(out UnitCode aFlowUnit)
        {
            AppLayerError.Type rc = AppLayerError.Type.NoError;

            aFlowUnit = new UnitCode();
            
            ushort calibRegData;
            int field = 0;
            ushort unitCode = 0;

            rc = ReadRegister(TitanRegID.UserReg, out calibRegData);
            if (rc == AppLayerError.Type.NoError)
            {   // check whether valid value
                field = ((calibRegData & 0x0070) >> 4);
                if (field > 4)
                {
                    field = 4;
                }

            }
            if (rc == AppLayerError.Type.NoError)
            {
                // The unit code is the word right after the scale factor, at offset 695 within the
                // same field.
                rc = ReadEeprom(695 + (field * 768), out unitCode);
            }
            if (rc == AppLayerError.Type.NoError)
            {
                // The unit word is split into nibbles: bits 0..3 give the prefix, bits 4..7 the
                // time base, and bits 8..12 the unit. For example, 0x0835 gives milli, perSecond
                // and liter, so ml/s.
                switch (unitCode & 0x000F)
                {
                    case 0x0003: aFlowUnit.Prefix.Val = Prefix.PrefixEnum.nano; break;
                    case 0x0004: aFlowUnit.Prefix.Val = Prefix.PrefixEnum.micro; break;
                    case 0x0005: aFlowUnit.Prefix.Val = Prefix.PrefixEnum.milli; break;
                    case 0x0006: aFlowUnit.Prefix.Val = Prefix.PrefixEnum.centi; break;
                    case 0x0007: aFlowUnit.Prefix.Val = Prefix.PrefixEnum.dezi; break;
                    case 0x0008: aFlowUnit.Prefix.Val = Prefix.PrefixEnum.one; break;
                    case 0x0009: aFlowUnit.Prefix.Val = Prefix.PrefixEnum.deca; break;
                    case 0x000A: aFlowUnit.Prefix.Val = Prefix.PrefixEnum.hecto; break;
                    case 0x000B: aFlowUnit.Prefix.Val = Prefix.PrefixEnum.kilo; break;
                    case 0x000C: aFlowUnit.Prefix.Val = Prefix.PrefixEnum.mega; break;
                    case 0x000D: aFlowUnit.Prefix.Val = Prefix.PrefixEnum.giga; break;
                    // Unknown prefix codes fall back to one, and unknown time bases fall back to
                    // none. An unknown unit becomes undefined, so only the unit part shows that a
                    // code was not recognised.
                    default: aFlowUnit.Prefix.Val = Prefix.PrefixEnum.one; break;
                }
                switch ((unitCode & 0x00F0) >> 4)
                {
                    case 0x0000: aFlowUnit.TimeBase.Val = TimeBase.TimeBaseEnum.none; break;
                    case 0x0001: aFlowUnit.TimeBase.Val = TimeBase.TimeBaseEnum.perMicrosecond; break;
                    case 0x0002: aFlowUnit.TimeBase.Val = TimeBase.TimeBaseEnum.perMillisecond; break;
                    case 0x0003: aFlowUnit.TimeBase.Val = TimeBase.TimeBaseEnum.perSecond; break;
                    case 0x0004: aFlowUnit.TimeBase.Val = TimeBase.TimeBaseEnum.perMinute; break;
                    default: aFlowUnit.TimeBase.Val = TimeBase.TimeBaseEnum.none; break;
                }
                // Five bits are used here. Codes 0x10...0x13 need bit 12, which 0x0F00 would lose.
                switch ((unitCode & 0x1F00) >> 8)
                {
                    case 0x0000: aFlowUnit.Unit.Val = Unit.UnitEnum.normLiter; break;
                    case 0x0001: aFlowUnit.Unit.Val = Unit.UnitEnum.StandardLiterT20P1013; break;
                    case 0x0002: aFlowUnit.Unit.Val = Unit.UnitEnum.StandardLiterT15P1013; break;
                    case 0x0003: aFlowUnit.Unit.Val = Unit.UnitEnum.StandardLiterT25P1013; break;
                    case 0x0008: aFlowUnit.Unit.Val = Unit.UnitEnum.liter; break;
                    case 0x0009: aFlowUnit.Unit.Val = Unit.UnitEnum.gram; break;
                    case 0x0010: aFlowUnit.Unit.Val = Unit.UnitEnum.pascal; break;
                    case 0x0011: aFlowUnit.Unit.Val = Unit.UnitEnum.bar; break;
                    case 0x0012: aFlowUnit.Unit.Val = Unit.UnitEnum.meterH2O; break;
                    case 0x0013: aFlowUnit.Unit.Val = Unit.UnitEnum.inchH2O; break;
                    default: aFlowUnit.Unit.Val = Unit.UnitEnum.undefined; break;
                }
            }
            return rc;
        }

        public int[] GetAvailableCalibrationFields()
        {
            // This does not query the chip. It always returns 0...4, matching the range
            // SetActiveCalibrationField accepts.
            int[] fields = new int[5]; // all 5 fields are available
            for (int i = 0; i < fields.Length; i++)
            {
                fields[i] = i;
            }
            return fields;
        }

        public AppLayerError.Type GetActiveCalibrationField(out int aActiveCalibField)
        {
            aActiveCalibField = 0;
            AppLayerError.Type rc;
            ushort userRegData;

            rc = ReadRegister(TitanRegID.UserReg, out userRegData);
            if (rc != AppLayerError.Type.NoError)
            {
                return rc;
            }
            // Unlike the scale and unit readers, this value is not clamped, so 5...7 can be
            // returned as read.
            aActiveCalibField = (userRegData & 0x0070) >> 4;
            return rc;
        }

        public AppLayerError.Type SetActiveCalibrationField(int aCalibrationField)
        {
            // The range check throws before any bus access, so an out-of-range field never reaches
            // the register.
            if (aCalibrationField < 0 || aCalibrationField > 4)
            {
                throw new System.Exception("TitanSensor.SetActiveCalibrationField: calib field outside of allowed range [0...4].");
            }
            AppLayerError.Type rc;
            ushort userRegData;

            rc = ReadRegister(TitanRegID.UserReg, out userRegData);
            if (rc != AppLayerError.Type.NoError)
            {
                return rc;
            }
            // 0xFF8F clears only bits 4..6. The new field is then ORed in. For example, field 3
            // sets 0x0030.
            userRegData &= 0xFF8F;
            userRegData |= (ushort)(aCalibrationField << 4);
            rc = WriteRegister(TitanRegID.UserReg, userRegData);
            return (rc);
        }

        public AppLayerError.Type SetHeaterAtMeasureEndSetting(HeaterAtMeasureEnd aHeaterBehaviour)
        {
            AppLayerError.Type rc;
            ushort userRegData;

            rc = ReadRegister(TitanRegID.AdvUserReg, out userRegData);
            if (rc != AppLayerError.Type.NoError)
            {
                return rc;
            }

            switch (aHeaterBehaviour)
            {
                case HeaterAtMeasureEnd.ShutDown:
                    // Bit 12 of the Advanced User Register selects the heater state after a
                    // measurement. The value is written back even when the bit already matches.
                    userRegData &= unchecked((ushort)~(1 << 12));
                    break;
                case HeaterAtMeasureEnd.KeepAsIs:
                    userRegData |= (ushort)(1 << 12);
                    break;
                default:
                    throw new System.Exception("TitanSensor.SetHeaterAtMeasureEndSetting: unknown setting.");
            }
            rc = WriteRegister(TitanRegID.AdvUserReg, userRegData);
            return (rc);
        }

        public AppLayerError.Type GetHeaterAtMeasureEndSetting(out HeaterAtMeasureEnd aHeaterBehaviour)
        {
            // ShutDown is returned if the read fails, so check rc before using the value.
            aHeaterBehaviour = HeaterAtMeasureEnd.ShutDown;
            AppLayerError.Type rc;
            ushort userRegData;

            rc = ReadRegister(TitanRegID.AdvUserReg, out userRegData);
            if (rc != AppLayerError.Type.NoError)
            {
                return rc;
            }
            if ((userRegData & (ushort)(1 << 12)) == 0)
            {
                aHeaterBehaviour = HeaterAtMeasureEnd.ShutDown;
            }
            else
            {
                aHeaterBehaviour = HeaterAtMeasureEnd.KeepAsIs;
            }
            return (rc);
        }

        public AppLayerError.Type SetHeaterPowerUpBehaviour(HeaterPowerUpBehavior aHeaterBehaviour)
        {
            AppLayerError.Type rc;
            ushort userRegData;

            rc = ReadRegister(TitanRegID.AdvUserReg, out userRegData);
            if (rc != AppLayerError.Type.NoError)
            {
                return rc;
            }

            // 0x9FFF clears bits 13 and 14, the power-up field. Both bits are cleared before the
            // new pattern is ORed in.
            userRegData &= 0x9FFF;
            switch (aHeaterBehaviour)
            {
                // NeverPoerUp is pattern 01 in bits 14..13. The goto reuses the single write in
                // the PowerUpOnlyForFlow case.
                case HeaterPowerUpBehavior.NeverPoerUp:
                    userRegData |= 1 << 13;
                    goto case HeaterPowerUpBehavior.PowerUpOnlyForFlow;
                // PowerUpForFlowTempVdd is pattern 11 in bits 14..13.
                case HeaterPowerUpBehavior.PowerUpForFlowTempVdd:
                    userRegData |= 3 << 13;
                    goto case HeaterPowerUpBehavior.PowerUpOnlyForFlow;
                // PowerUpOnlyForFlow leaves the field at 00 after the mask above, and this is the
                // only case that writes.
                case HeaterPowerUpBehavior.PowerUpOnlyForFlow:
                    rc = WriteRegister(TitanRegID.AdvUserReg, userRegData);
                    break;
                default:
                    throw new System.Exception("TitanSensor.SetHeaterPowerUpBahaviour: unknown setting.");
            }
            return (rc);
        }

        public AppLayerError.Type GetHeaterPowerUpBehaviour(out HeaterPowerUpBehavior aHeaterBehaviour)
        {
            // PowerUpOnlyForFlow is returned if the read fails, so check rc before using the
            // value.
            aHeaterBehaviour = HeaterPowerUpBehavior.PowerUpOnlyForFlow;
            AppLayerError.Type rc;
            ushort userRegData;

            rc = ReadRegister(TitanRegID.AdvUserReg, out userRegData);
            if (rc != AppLayerError.Type.NoError)
            {
                return rc;
            }
            // Only bits 13..14 remain, so the switch sees exactly one of four values.
            userRegData &= (ushort)(3 << 13);
            switch (userRegData)
            {
                case (ushort)(1 << 13):
                    aHeaterBehaviour = HeaterPowerUpBehavior.NeverPoerUp;
                    break;

                case (ushort)(3 << 13):
                    aHeaterBehaviour = HeaterPowerUpBehavior.PowerUpForFlowTempVdd;
                    break;

                // Both 00 and 10 read back as PowerUpOnlyForFlow. The setter only writes 00 for
                // this state.
                case (ushort)(0 << 13):
                case (ushort)(2 << 13):
                    aHeaterBehaviour = HeaterPowerUpBehavior.PowerUpOnlyForFlow;
                    break;

                default:
                    throw new System.Exception("TitanSensor.GetHeaterPowerUpBehaviour: unknown heater behaviour read from sensor.");
            }
            return (rc);
        }

        // >>> modify here for new product support part 9 <<<
    }
}
