using System;
using System.Collections.Generic;

namespace SensorViewer
{
    /// <summary>
    /// Sensor reached over Sensibus. The command code is set on the shared protocol config before
    /// each transfer, not placed in the data bytes. Calls that share that config must therefore not
    /// run at the same time.
    /// </summary>
    public class PlutoSensor : Sensor
    {
        /// <summary>
        /// List of available registers that can be accessed depending on the product type.
        /// </summary>
        private Dictionary<PlutoRegID, RegInfo> _AvailableRegisters;

        /// <summary>
        /// Holds at most the status register byte from the last successful BackupRegisters call.
        /// </summary>
        private Dictionary<PlutoRegID, Byte> _RegBackup = new Dictionary<PlutoRegID, Byte>();


        /// <summary>
        /// Starts with the 8-bit status register, which can be read and written.
        /// </summary>
        public PlutoSensor(IComHwSensibus aComHw, ComProtocolConfigSensibus aComProtocolConfig)
        {
            this.SensibusComHw = aComHw;
            this.ComProtocolConfig = aComProtocolConfig;

            this._AvailableRegisters = new Dictionary<PlutoRegID, RegInfo>();
            this._AvailableRegisters.Add(PlutoRegID.StatusReg, new RegInfo("Status Register", RegInfo.AccRight.ReadWrite, 8));
        }


        /// <summary>
        /// Replaces the table with clones of the given entries. A duplicate key throws after the
        /// old table has already been cleared.
        /// </summary>
        public void SetAccessibleRegisters(List<KeyValuePair<PlutoRegID, RegInfo>> aAccessibleRegs)
        {
            this._AvailableRegisters.Clear();
            foreach (KeyValuePair<PlutoRegID, RegInfo> accRegInfoPair in aAccessibleRegs)
            {
                this._AvailableRegisters.Add(accRegInfoPair.Key, (RegInfo)accRegInfoPair.Value.Clone());
            }
        }


        public List<KeyValuePair<PlutoRegID, RegInfo>> GetAllAccessibleRegisters()
        {
            List<KeyValuePair<PlutoRegID, RegInfo>> outputList = new List<KeyValuePair<PlutoRegID, RegInfo>>();

            foreach (KeyValuePair<PlutoRegID, RegInfo> accRegInfoPair in this._AvailableRegisters)
            {
                outputList.Add(new KeyValuePair<PlutoRegID, RegInfo>(accRegInfoPair.Key, (RegInfo)accRegInfoPair.Value.Clone()));
            }

            return outputList;
        }


        /**
         * @brief This methode returns a list of available and accessible registers that matches the given access right.
         * 
         * If the Pluto HW is set to a read access then the method will return a list of all available registers that has an
         * read access (as well as read and write allowed registers).
         * 
         * If the Pluto HW is set to write access then the method will return a list of all available registers that has
         * a write access (as well as read and write allowed registers).
         * 
         * If the Pluto HW is set to read and write access then the method will return a list of all available registers
         * that has read and write access.
         * 
         * @return Returns a list of available and accessible registers.
         */
        public List<KeyValuePair<PlutoRegID, RegInfo>> GetAccessibleRegisters(RegInfo.AccRight aRequiredAccRight)
        {
            // A ReadWrite request matches only ReadWrite registers, while Read or Write requests
            // also match ReadWrite registers.
            List<KeyValuePair<PlutoRegID, RegInfo>> outputList = new List<KeyValuePair<PlutoRegID, RegInfo>>();

            foreach (KeyValuePair<PlutoRegID, RegInfo> accRegInfoPair in this._AvailableRegisters)
            {
                switch (aRequiredAccRight)
                {
                case RegInfo.AccRight.Read:
                    if (accRegInfoPair.Value.AccessRights == RegInfo.AccRight.Read ||
                        accRegInfoPair.Value.AccessRights == RegInfo.AccRight.ReadWrite)
                    {
                        outputList.Add(new KeyValuePair<PlutoRegID, RegInfo>(accRegInfoPair.Key, (RegInfo)accRegInfoPair.Value.Clone()));
                    }
                    break;
                case RegInfo.AccRight.Write:
                    if (accRegInfoPair.Value.AccessRights == RegInfo.AccRight.Write ||
                        accRegInfoPair.Value.AccessRights == RegInfo.AccRight.ReadWrite)
                    {
                        outputList.Add(new KeyValuePair<PlutoRegID, RegInfo>(accRegInfoPair.Key, (RegInfo)accRegInfoPair.Value.Clone()));
                    }
                    break;
                case RegInfo.AccRight.ReadWrite:
                    if (accRegInfoPair.Value.AccessRights == RegInfo.AccRight.ReadWrite)
                    {
                        outputList.Add(new KeyValuePair<PlutoRegID, RegInfo>(accRegInfoPair.Key, (RegInfo)accRegInfoPair.Value.Clone()));
                    }
                    break;
                default:
                    throw new Exception("PlutoSensor.GetAccessibleRegisters: unknown access right (" + aRequiredAccRight.ToString() + ").");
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
         *  - AppLayerError.Type.**TYPE** - the type of transmit and receive error.
         * 
         * @exception Throws an exception if the given register is not available.
         * @exception Throws an exception if the given register is not readable.
         */
        public AppLayerError.Type ReadRegister(PlutoRegID aRegister, out Byte aValue)
        {
            ComData tmpRxPacket = new ComData();

            aValue = 0;

            if (!this._AvailableRegisters.ContainsKey(aRegister))
            {
                throw new Exception("PlutoSensor.ReadRegister: the register '" + aRegister.ToString() + "' is not available for this sensor.");
            }


            if (this._AvailableRegisters[aRegister].AccessRights != RegInfo.AccRight.Read &&
                this._AvailableRegisters[aRegister].AccessRights != RegInfo.AccRight.ReadWrite)
            {
                throw new Exception("PlutoSensor.ReadRegister: the register '" + aRegister.ToString() + "' is not available for read access.");
            }

            switch (aRegister)
            {
            case PlutoRegID.StatusReg:
                // The command must be set before ReceiveFrame, because the frame takes its command
                // from the config. The read command is 0x07.
                this.ComProtocolConfig.SensibusCommand = 0x07;
                break;

            default:
                throw new Exception("PlutoSensor.ReadRegister: Unknown Pluto register or software not prepared to read this register (" + aRegister.ToString() + ").");
            }

            // Asks for two bytes, but only the first is used as the register value.
            AppLayerError.Type retVal = this.SensibusComHw.ReceiveFrame(this.ComProtocolConfig, 2, out tmpRxPacket);

            if (retVal == AppLayerError.Type.NoError)
            {
                aValue = tmpRxPacket.Data[0];
            }

            return retVal;
        }



        /**
         * @brief This function writes a register content of the selected register ID.
         * 
         * @param[in]  aRegister   Register ID to write.
         * @param[in]  aValue      Register value to write.
         * 
         * @return Returns the communication transmit and receive error based on the AppLayerError.Type enum
         *  - AppLayerError.Type.NoError - no error occurred.
         * 
         * @exception Throws an exception if the given register is not available.
         * @exception Throws an exception if the given register is not writable.
         */
        public AppLayerError.Type WriteRegister(PlutoRegID aRegister, Byte aValue)
        {
            ComData tmpTxPacket = new ComData();

            if (!this._AvailableRegisters.ContainsKey(aRegister))
            {
                throw new Exception("PlutoSensor.WriteRegister: the register '" + aRegister.ToString() + "' is not available for this sensor product.");
            }


            if (this._AvailableRegisters[aRegister].AccessRights != RegInfo.AccRight.Write &&
                this._AvailableRegisters[aRegister].AccessRights != RegInfo.AccRight.ReadWrite)
            {
                throw new Exception("PlutoSensor.WriteRegister: the register '" + aRegister.ToString() + "' is not available for write access.");
            }


            switch (aRegister)
            {
            case PlutoRegID.StatusReg:
                // The write command 0x06 is set on the config and the data holds only the value
                // byte.
                this.ComProtocolConfig.SensibusCommand = 0x06;
                tmpTxPacket.Data.Add(aValue);

                break;

            default:
                throw new Exception("PlutoSensor.ReadRegister: Unknown Pluto register or software not prepared to read this register (" + aRegister.ToString() + ").");
            }

            return this.SensibusComHw.TransmitFrame(this.ComProtocolConfig, tmpTxPacket);
        }



        /// <summary>
        /// Sends the measure command and reads the result in one call, unlike the two-step flow of
        /// the I2C sensor. Humidity uses command 0x05 and temperature uses 0x03.
        /// </summary>
        public AppLayerError.Type Measure(PlutoMeasureID aMeasureID, out ushort aValue)
        {
            ComData tmpRxPacket = new ComData();

            aValue = 0;

            switch (aMeasureID)
            {
            case PlutoMeasureID.HumiMeas:
                this.ComProtocolConfig.SensibusCommand = 0x05;
                break;

            case PlutoMeasureID.TempMeas:
                this.ComProtocolConfig.SensibusCommand = 0x03;
                break;

            default:
                throw new Exception("PlutoSensor.SendMeasureCommand: unknown measure ID (" + aMeasureID.ToString() + ").");
            }


            // Reads three bytes. The first two are the big-endian value, for example 0x01, 0x2C
            // gives 300, and the third byte is not used here.
            AppLayerError.Type retVal = this.SensibusComHw.ReceiveFrame(this.ComProtocolConfig, 3, out tmpRxPacket);

            if (retVal == AppLayerError.Type.NoError)
            {
                aValue |= (UInt16)(tmpRxPacket.Data[0] << 8);
                aValue |= (UInt16)(tmpRxPacket.Data[1]);
            }

            return retVal;
        }



        public AppLayerError.Type BackupRegisters()
        {
            Byte registerData = 0;


            this._RegBackup.Clear();


            // Only the status register is backed up. The old backup is cleared first, so a failed
            // read leaves nothing to restore.
            AppLayerError.Type commRetVal = this.ReadRegister(PlutoRegID.StatusReg, out registerData);
            if (commRetVal == AppLayerError.Type.NoError)
            {
                this._RegBackup.Add(PlutoRegID.StatusReg, registerData);
            }


            return commRetVal;
        }


        /// <summary>
        /// Writes back the saved bytes and stops at the first error. With an empty backup it
        /// returns NoError.
        /// </summary>
        public AppLayerError.Type RestoreRegisters()
        {
            AppLayerError.Type commRetVal = AppLayerError.Type.NoError;

            foreach (KeyValuePair<PlutoRegID, Byte> thisBackup in this._RegBackup)
            {
                commRetVal = this.WriteRegister(thisBackup.Key, thisBackup.Value);

                if (commRetVal != AppLayerError.Type.NoError)
                {
                    break;
                }
            }

            return commRetVal;
        }


        public IComHwSensibus SensibusComHw
        {
            get;
            set;
        }


        public ComProtocolConfigSensibus ComProtocolConfig
        {
            get;
            set;
        }


        public enum PlutoRegID
        {
            [System.ComponentModel.Description("Statur Register")]   StatusReg,
        }


        public enum PlutoMeasureID
        {
            HumiMeas,
            TempMeas
        }
    }
}
