using System;
using System.Collections.Generic;
using System.Linq;

namespace SensorViewer
{
    /// <summary>
    /// Sensor reached over an I2C adapter. Every command byte carries the three-bit bus address in
    /// bits 7..5 and the command code in bits 4..0, so the address must stay within 0..7 or it
    /// would spill out of the byte.
    /// </summary>
    public class ElaraSensor : Sensor
    {
        /// <summary>
        /// List of available registers that can be accessed depending on the product type.
        /// </summary>
        private Dictionary<ElaraRegID, RegInfo> _AvailableRegisters;


        /// <summary>
        /// Default bus address. 7 &lt;&lt; 5 gives 0xE0, so a user register read sends 0xE0 | 7 =
        /// 0xE7.
        /// </summary>
        private int _SensiBusAdr = 7;
        /// <summary>
        /// Filled only by BackupRegisters and replayed by RestoreRegisters. Holds the last
        /// successful backup, or nothing if the last backup read failed.
        /// </summary>
        private Dictionary<ElaraRegID, UInt16> _RegBackup = new Dictionary<ElaraRegID, UInt16>();


        /// <summary>
        /// Starts with all five registers available. Only the user register is writable, so
        /// register writes are rejected for every other entry.
        /// </summary>
        public ElaraSensor(IComHwI2c aComHw, ComProtocolConfigI2c aComProtocolConfig)
        {
            this.I2cComHw = aComHw;
            this.ComProtocolConfig = aComProtocolConfig;

            this._AvailableRegisters = new Dictionary<ElaraRegID, RegInfo>();
            this._AvailableRegisters.Add(ElaraRegID.UserReg, new RegInfo("User Register", RegInfo.AccRight.ReadWrite, 8));
            this._AvailableRegisters.Add(ElaraRegID.ReadOnlyReg, new RegInfo("Read Only Register", RegInfo.AccRight.Read, 16));
            this._AvailableRegisters.Add(ElaraRegID.IdReg, new RegInfo("ID Register", RegInfo.AccRight.Read, 16));
            this._AvailableRegisters.Add(ElaraRegID.HiddenReg, new RegInfo("Hidden Register", RegInfo.AccRight.Read, 16));
            this._AvailableRegisters.Add(ElaraRegID.VolatileReg, new RegInfo("Volatile Register", RegInfo.AccRight.Read, 16));
        }


        /// <summary>
        /// Replaces the whole register table. Each entry is cloned so callers cannot change access
        /// rights afterwards through their own RegInfo objects. A duplicate key in the list makes
        /// Dictionary.Add throw, and by then the old table has already been cleared.
        /// </summary>
        public void SetAccessibleRegisters(List<KeyValuePair<ElaraRegID, RegInfo>> aAccessibleRegs)
        {
            this._AvailableRegisters.Clear();
            foreach (KeyValuePair<ElaraRegID, RegInfo> accRegInfoPair in aAccessibleRegs)
            {
                this._AvailableRegisters.Add(accRegInfoPair.Key, (RegInfo)accRegInfoPair.Value.Clone());
            }
        }


        /// <summary>
        /// Returns clones, so changing the returned entries never affects this sensor's table.
        /// </summary>
        public List<KeyValuePair<ElaraRegID, RegInfo>> GetAllAccessibleRegisters()
        {
            List<KeyValuePair<ElaraRegID, RegInfo>> outputList = new List<KeyValuePair<ElaraRegID, RegInfo>>();

            foreach (KeyValuePair<ElaraRegID, RegInfo> accRegInfoPair in this._AvailableRegisters)
            {
                outputList.Add(new KeyValuePair<ElaraRegID, RegInfo>(accRegInfoPair.Key, (RegInfo)accRegInfoPair.Value.Clone()));
            }

            return outputList;
        }


        /**
         * @brief This methode returns a list of available and accessible registers that matches the given access right.
         * 
         * If the Elara HW is set to a read access then the method will return a list of all available registers that has an
         * read access (as well as read and write allowed registers).
         * 
         * If the Elara HW is set to write access then the method will return a list of all available registers that has
         * a write access (as well as read and write allowed registers).
         * 
         * If the Elara HW is set to read and write access then the method will return a list of all available registers
         * that has read and write access.
         * 
         * @return Returns a list of available and accessible registers.
         */
        public List<KeyValuePair<ElaraRegID, RegInfo>> GetAccessibleRegisters(RegInfo.AccRight aRequiredAccRight)
        {
            // A ReadWrite request matches only ReadWrite registers, while Read or Write requests
            // also match ReadWrite registers.
            List<KeyValuePair<ElaraRegID, RegInfo>> outputList = new List<KeyValuePair<ElaraRegID, RegInfo>>();

            foreach (KeyValuePair<ElaraRegID, RegInfo> accRegInfoPair in this._AvailableRegisters)
            {
                switch (aRequiredAccRight)
                {
                case RegInfo.AccRight.Read:
                    if (accRegInfoPair.Value.AccessRights == RegInfo.AccRight.Read ||
                        accRegInfoPair.Value.AccessRights == RegInfo.AccRight.ReadWrite)
                    {
                        outputList.Add(new KeyValuePair<ElaraRegID, RegInfo>(accRegInfoPair.Key, (RegInfo)accRegInfoPair.Value.Clone()));
                    }
                    break;
                case RegInfo.AccRight.Write:
                    if (accRegInfoPair.Value.AccessRights == RegInfo.AccRight.Write ||
                        accRegInfoPair.Value.AccessRights == RegInfo.AccRight.ReadWrite)
                    {
                        outputList.Add(new KeyValuePair<ElaraRegID, RegInfo>(accRegInfoPair.Key, (RegInfo)accRegInfoPair.Value.Clone()));
                    }
                    break;
                case RegInfo.AccRight.ReadWrite:
                    if (accRegInfoPair.Value.AccessRights == RegInfo.AccRight.ReadWrite)
                    {
                        outputList.Add(new KeyValuePair<ElaraRegID, RegInfo>(accRegInfoPair.Key, (RegInfo)accRegInfoPair.Value.Clone()));
                    }
                    break;
                default:
                    throw new Exception("ElaraSensor.GetAccessibleRegisters: unknown access right (" + aRequiredAccRight.ToString() + ").");
                }

            }

            return outputList;
        }


        /**
         * @brief This function reads a register content of the selected register ID.
         * 
         * @param[in]  aRegister   Register ID to read.
         * @param[out] aValue      Register value to read.
         * 
         * @return Returns the communication transmit and receive error based on the AppLayerError.Type enum
         *  - AppLayerError.Type.NoError - no error occurred.
         *  - AppLayerError.Type.I2cRecAdrNack - no acknowledge from the sensor module.
         *  - AppLayerError.Type.I2cCrcError - CRC error occurred.
         * 
         * @exception Throws an exception if the given register is not available.
         * @exception Throws an exception if the given register is not readable.
         */
        public AppLayerError.Type ReadRegister(ElaraRegID aRegister, out UInt16 aValue)
        {
            AppLayerError.Type commRetVal = AppLayerError.Type.NoError;
            ComData tmpTxPacket = new ComData();
            ComData tmpRxPacket = new ComData();
            int rxPacketSize;

            aValue = 0;


            if (!this._AvailableRegisters.ContainsKey(aRegister))
            {
                throw new Exception("ElaraSensor.ReadRegister: the register '" + aRegister.ToString() + "' is not available for this sensor product.");
            }


            // Checks the access right from the configurable table, not the register kind. A table
            // set up with wrong rights can therefore let through a request that the switch below
            // rejects.
            if (this._AvailableRegisters[aRegister].AccessRights != RegInfo.AccRight.Read &&
                this._AvailableRegisters[aRegister].AccessRights != RegInfo.AccRight.ReadWrite)
            {
                throw new Exception("ElaraSensor.ReadRegister: the register '" + aRegister.ToString() + "' is not available for read access.");
            }


            switch (aRegister)
            {
            case ElaraRegID.UserReg:
                // One-byte command with no payload. The user register answers with a single byte,
                // while the others answer with two.
                tmpTxPacket.Data.Add((byte)((uint)SensiBusAdr << 5 | 7));
                rxPacketSize = 1;
                break;
            case ElaraRegID.ReadOnlyReg:
                tmpTxPacket.Data.Add((byte)((uint)SensiBusAdr << 5 | 9));
                rxPacketSize = 2;
                break;
            case ElaraRegID.IdReg:
                tmpTxPacket.Data.Add((byte)((uint)SensiBusAdr << 5 | 15));
                rxPacketSize = 2;
                break;
            case ElaraRegID.HiddenReg:
                // Command code 28 is followed by a sub-address byte. The hidden register (3) and
                // the volatile register (5) share the command and differ only in this second byte.
                tmpTxPacket.Data.Add((byte)((uint)SensiBusAdr << 5 | 28));
                tmpTxPacket.Data.Add((byte)3);
                rxPacketSize = 2;
                break;
            case ElaraRegID.VolatileReg:
                tmpTxPacket.Data.Add((byte)((uint)SensiBusAdr << 5 | 28));
                tmpTxPacket.Data.Add((byte)5);
                rxPacketSize = 2;
                break;
            default:
                throw new Exception("ElaraSensor.ReadRegister: Unknown Elara register or software not prepared to read this register (" + aRegister.ToString() + ").");
            }

            // The receive step runs only if the transmit succeeded, so a NACK on the command is
            // returned without a read attempt.
            commRetVal = this.I2cComHw.TransmitFrame(this.ComProtocolConfig, tmpTxPacket);

            if (commRetVal == AppLayerError.Type.NoError)
            {
                commRetVal = this.I2cComHw.ReceiveFrame(this.ComProtocolConfig, rxPacketSize, out tmpRxPacket);
            }

            if (commRetVal == AppLayerError.Type.NoError)
            {
                if (tmpRxPacket.Data.Count == 1)
                {
                    aValue = Convert.ToUInt16(tmpRxPacket.Data[0]);
                }
                else if (tmpRxPacket.Data.Count == 2)
                {
                    // Two-byte answers are big-endian. For example, 0x12, 0x34 gives 0x1234.
                    aValue = Convert.ToUInt16(((UInt32)tmpRxPacket.Data[0] << 8) | tmpRxPacket.Data[1]);
                }
                else
                {
                    // Thrown rather than returned as an error code. This keeps a short frame from
                    // being taken as a valid value.
                    throw new Exception("ElaraSensor.ReadRegister: wrong number of data bytes received.");
                }
            }

            return commRetVal;
        }


        /**
         * @brief This function writes a register content of the selected register ID.
         * 
         * @param[in]  aRegister   Register ID to write.
         * @param[in]  aValue      Register value to write.
         * 
         * @return Returns the communication transmit and receive error based on the AppLayerError.Type enum
         *  - AppLayerError.Type.NoError - no error occurred.
         *  - AppLayerError.Type.I2cRecAdrNack - no acknowledge from the sensor module.
         *  - AppLayerError.Type.I2cCrcError - CRC error occurred.
         * 
         * @exception Throws an exception if the given register is not available.
         * @exception Throws an exception if the given register is not writable.
         * @exception Throws an exception if the given value is out of range.
         */
        public AppLayerError.Type WriteRegister(ElaraRegID aRegister, UInt16 aValue)
        {
            ComData tmpTxPacket = new ComData();

            if (!this._AvailableRegisters.ContainsKey(aRegister))
            {
                throw new Exception("ElaraSensor.WriteRegister: the register '" + aRegister.ToString() + "' is not available for this sensor product.");
            }


            if (this._AvailableRegisters[aRegister].AccessRights != RegInfo.AccRight.Write &&
                this._AvailableRegisters[aRegister].AccessRights != RegInfo.AccRight.ReadWrite)
            {
                throw new Exception("ElaraSensor.WriteRegister: the register '" + aRegister.ToString() + "' is not available for write access.");
            }


            // A UInt16 can never fall outside 0..65535, so this check never fires.
            if (aValue < 0 || aValue > 0xFFFF)
            {
                throw new Exception("ElaraSensor.WriteRegister: the given register content is out of range [0...65535].");
            }

            switch (aRegister)
            {
            case ElaraRegID.UserReg:
                // The user register is 8 bits wide. A value above 0xFF is rejected here instead of
                // being cut off by Convert.ToByte.
                if (aValue < 0 || aValue > 0xFF)
                {
                    throw new Exception("ElaraSensor.WriteRegister: the given register content is out of range [0...255].");
                }
                // The write command code is 6, one below the read code 7, followed by the value
                // byte. For example, with address 7 the frame is 0xE6, value.
                tmpTxPacket.Data.Add((byte)((uint)SensiBusAdr << 5 | 6));
                tmpTxPacket.Data.Add(Convert.ToByte(aValue));
                break;
            case ElaraRegID.ReadOnlyReg:
                throw new Exception("ElaraSensor.WriteRegister: cannot write read only register.");
            case ElaraRegID.IdReg:
                throw new Exception("ElaraSensor.WriteRegister: cannot write ID register.");
            case ElaraRegID.HiddenReg:
                throw new Exception("ElaraSensor.WriteRegister: cannot write hidden register.");
            case ElaraRegID.VolatileReg:
                throw new Exception("ElaraSensor.WriteRegister: cannot write volatile register.");
            default:
                // Reached only for enum values added later or out of range. The message text names
                // ReadRegister even though this is the write path.
                throw new Exception("ElaraSensor.ReadRegister: Unknown Elara register or software not prepared to read this register (" + aRegister.ToString() + ").");
            }

            return this.I2cComHw.TransmitFrame(this.ComProtocolConfig, tmpTxPacket);
        }


        /**
         * @brief This function send a measure command. The command has to be enough to start a specific measurement.
         * 
         * @param[in] aMeasureID   Measure ID to start.
         * 
         * @return Returns the communication transmit error based on the AppLayerError.Type enum
         *  - AppLayerError.Type.NoError - no error occurred.
         *  - AppLayerError.Type.I2cRecAdrNack - no acknowledge from the sensor module.
         * 
         */
        public AppLayerError.Type SendMeasureCommand(ElaraMeasureID aMeasureID)
        {
            // Transmit only. The result is fetched later with ReadMeasurand, so the caller must
            // pair the two in that order.
            ComData tmpTxPacket = new ComData();

            switch (aMeasureID)
            {
            case ElaraMeasureID.TempMeasHoldmaster:
                // Temperature uses command code 3 and humidity uses code 5. For example, with
                // address 7 temperature is 0xE3.
                tmpTxPacket.Data.Add((byte)((uint)SensiBusAdr << 5 | 3));
                break;
            case ElaraMeasureID.HumiMeasHoldmaster:
                tmpTxPacket.Data.Add((byte)((uint)SensiBusAdr << 5 | 5));
                break;


            default:
                throw new Exception("ElaraSensor.SendMeasureCommand: unknown measure ID (" + aMeasureID.ToString() + ").");
            }

            return this.I2cComHw.TransmitFrame(this.ComProtocolConfig, tmpTxPacket);
        }


        /// <summary>
        /// Reads the two-byte, big-endian result of the last measure command. For example, 0x66,
        /// 0x40 gives 0x6640.
        /// </summary>
        public AppLayerError.Type ReadMeasurand(out UInt16 aMeasurand)
        {
            AppLayerError.Type commRetVal = AppLayerError.Type.NoError;
            ComData tmpRxPacket = new ComData();

            aMeasurand = 0;


            commRetVal = this.I2cComHw.ReceiveFrame(this.ComProtocolConfig, 2, out tmpRxPacket);
            if (commRetVal != AppLayerError.Type.NoError)
            {
                return commRetVal;
            }

            aMeasurand |= (UInt16)(tmpRxPacket.Data[0] << 8);
            aMeasurand |= (UInt16)(tmpRxPacket.Data[1]);


            return commRetVal;
        }


        /// <summary>
        /// Backs up only the user register, since it is the only writable one. The old backup is
        /// cleared before the read, so a failed read leaves the backup empty.
        /// </summary>
        public AppLayerError.Type BackupRegisters()
        {
            UInt16 registerData = 0;


            this._RegBackup.Clear();


            AppLayerError.Type commRetVal = this.ReadRegister(ElaraRegID.UserReg, out registerData);
            if (commRetVal == AppLayerError.Type.NoError)
            {
                this._RegBackup.Add(ElaraRegID.UserReg, registerData);
            }


            return commRetVal;
        }


        /// <summary>
        /// Writes back each saved value and stops at the first communication error. With an empty
        /// backup nothing is sent and NoError is returned.
        /// </summary>
        public AppLayerError.Type RestoreRegisters()
        {
            AppLayerError.Type commRetVal = AppLayerError.Type.NoError;

            foreach (KeyValuePair<ElaraRegID, UInt16> thisBackup in this._RegBackup)
            {
                commRetVal = this.WriteRegister(thisBackup.Key, thisBackup.Value);

                if (commRetVal != AppLayerError.Type.NoError)
                {
                    break;
                }
            }

            return commRetVal;
        }


        /**
        * @brief This methode reads the chip serial number.
        *
        * @note This methode only works of the CRC calculator is of a CrcCalculatorElara type.
         * 
        * @exception Throws an exception if the using CRC calculator is not of a CrcCalculatorElara type.
        * 
        * @return Returns the communication transmit and receive error based on the AppLayerError.Type enum
        *  - AppLayerError.Type.NoError - no error occurred.
        *  - AppLayerError.Type.I2cRecAdrNack - no acknowledge from the sensor module.
        *  - AppLayerError.Type.I2cCrcError - CRC error occurred.
        */
        public AppLayerError.Type GetChipSerial(out UInt64 aSerial)
        {
            AppLayerError.Type commRetVal = AppLayerError.Type.NoError;
            ComData tmpTxPacket = new ComData();
            ComData tmpRxPacket = new ComData();


            // Needs the exact type CrcCalculatorElara, so a subclass is rejected too. The flag set
            // below exists only on that type.
            if (this.ComProtocolConfig.CrcCalculator.GetType() != typeof(CrcCalculatorElara))
            {
                throw new Exception("ElaraSensor.GetChipSerial: CRC calculator must be a CrcCalculatorElara type.");
            }


            try
            {
                aSerial = 0;
                // First half of the serial: command code 26 with parameter 15. The answer is read
                // with a CRC on every second byte, as set just below.
                tmpTxPacket.Data.Add((byte)((uint)SensiBusAdr << 5 | 26));
                tmpTxPacket.Data.Add((byte)15);
                commRetVal = this.I2cComHw.TransmitFrame(this.ComProtocolConfig, tmpTxPacket);

                ((CrcCalculatorElara)this.ComProtocolConfig.CrcCalculator).CrcEverySecondByte = true;

                if (commRetVal == AppLayerError.Type.NoError)
                {
                    commRetVal = this.I2cComHw.ReceiveFrame(this.ComProtocolConfig, 4, out tmpRxPacket);
                }

                ((CrcCalculatorElara)this.ComProtocolConfig.CrcCalculator).CrcEverySecondByte = false;

                if (commRetVal == AppLayerError.Type.NoError)
                {
                    // The first four bytes fill serial bits 47..16. For example, 0xAA in Data[0]
                    // ends up as 0xAA << 40.
                    aSerial |= (UInt64)tmpRxPacket.Data[0] << 0x28;
                    aSerial |= (UInt64)tmpRxPacket.Data[1] << 0x20;
                    aSerial |= (UInt64)tmpRxPacket.Data[2] << 0x18;
                    aSerial |= (UInt64)tmpRxPacket.Data[3] << 0x10;
                }

                tmpTxPacket.Data.Clear();
                // Second half of the serial: command code 28 with sub-address 0xC9. It is read
                // with the normal CRC setting.
                tmpTxPacket.Data.Add((byte)((uint)SensiBusAdr << 5 | 28));
                tmpTxPacket.Data.Add((byte)0xC9);

                if (commRetVal == AppLayerError.Type.NoError)
                {
                    commRetVal = this.I2cComHw.TransmitFrame(this.ComProtocolConfig, tmpTxPacket);
                }

                if (commRetVal == AppLayerError.Type.NoError)
                {
                    commRetVal = this.I2cComHw.ReceiveFrame(this.ComProtocolConfig, 4, out tmpRxPacket);
                }

                if (commRetVal == AppLayerError.Type.NoError)
                {
                    // These bytes go to the low 16 bits and to the top 16 bits. Data[2] goes to
                    // bits 63..56 and Data[3] to bits 55..48, so the final layout is D2 D3 a0 a1
                    // a2 a3 D0 D1.
                    aSerial |= (UInt64)tmpRxPacket.Data[0] << 8;
                    aSerial |= (UInt64)tmpRxPacket.Data[1];
                    aSerial |= (UInt64)tmpRxPacket.Data[2] << 0x38;
                    aSerial |= (UInt64)tmpRxPacket.Data[3] << 0x30;
                }
            }
            catch (Exception ex)
            {
                // Rethrowing this way resets the exception's stack trace to this line.
                throw ex;
            }
            finally
            {
                ((CrcCalculatorElara)this.ComProtocolConfig.CrcCalculator).CrcEverySecondByte = false;
            }

            return commRetVal;
        }


        public IComHwI2c I2cComHw { get; set; }


        public ComProtocolConfigI2c ComProtocolConfig { get; set; }


        /// <summary>
        /// Limited to 0..7 because the address fills only the top three bits of a command byte.
        /// </summary>
        public int SensiBusAdr
        {
            get
            {
                return this._SensiBusAdr;
            }

            set
            {
                if (value < 0 || value > 7)
                {
                    throw new Exception("ElaraSensor.SensiBusAdr: Sensibus address out of range [0...7].");
                }

                this._SensiBusAdr = value;
            }
        }


        public enum ElaraRegID
        {
            [System.ComponentModel.Description("User Register")]   UserReg,
            [System.ComponentModel.Description("Read only Register")] ReadOnlyReg,
            [System.ComponentModel.Description("ID Register")]     IdReg,
            [System.ComponentModel.Description("Hidden Register")] HiddenReg,
            [System.ComponentModel.Description("Volatile Register")] VolatileReg,
        }


        public enum ElaraMeasureID
        {
            TempMeasHoldmaster,
            HumiMeasHoldmaster
        }


        /// <summary>
        /// Values 1..7 follow in order from Lut1, so Lut7 is 7.
        /// </summary>
        public enum ElaraLutId
        {
            LutDisabled = 0x0,
            Lut1 = 0x1,
            Lut2,
            Lut3,
            Lut4,
            Lut5,
            Lut6,
            Lut7,
        }
    }
}
