using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;

namespace SensorViewer
{
    public class ArielSensor : Sensor
    {
        #region Interface
        /// <summary>
        /// Every register starts out accessible, which matches the "not set" case described for
        /// SetAccessibleRegisters(). ComProtocolConfig is reused for every frame, so it must
        /// address the sensor before the first call.
        /// </summary>
        public ArielSensor(IComHwI2c aComHw, ComProtocolConfigI2c aComProtocolConfig)
        {
            I2cComHw = aComHw;

            ComProtocolConfig = aComProtocolConfig;

            /// Initialize all available register by default to full read/write access.
            _AvailableRegisters = new Dictionary<ArielRegID, RegInfo>();
            // Each key may be added only once, since Dictionary.Add throws on a duplicate.
            _AvailableRegisters.Add(ArielRegID.UserReg, new RegInfo("UserRegister", RegInfo.AccRight.ReadWrite, 16));
            _AvailableRegisters.Add(ArielRegID.AdvUserReg, new RegInfo("Advanced User Register", RegInfo.AccRight.ReadWrite, 16));
            _AvailableRegisters.Add(ArielRegID.StatusReg, new RegInfo("Status Register", RegInfo.AccRight.Read, 16));
            _AvailableRegisters.Add(ArielRegID.IdReg, new RegInfo("ID Register", RegInfo.AccRight.Read, 16));
        }

        /// <summary>
        /// Set by the application according to the automatic device detection.
        /// When set, only those registers are available for access that are supported by the detected
        /// sensor device.
        /// When not set, all registers are available for access.
        /// </summary>
        /// <param name="aAccessibleRegs"></param>
        public void SetAccessibleRegisters(List<KeyValuePair<ArielRegID, RegInfo>> aAccessibleRegs)
        {
            /// Reset to default.
            _AvailableRegisters.Clear();

            /// Force a copy so it cannot be altered outside.
            foreach (KeyValuePair<ArielRegID, RegInfo> entry in aAccessibleRegs)
            {
                // Add throws if the list contains the same register ID twice, and the map has
                // already been cleared by then. Passing an empty list leaves no register readable
                // or writable, so every later ReadRegister() and WriteRegister() call throws.
                _AvailableRegisters.Add(entry.Key, (RegInfo)entry.Value.Clone());
            }
        }

        /// <summary>
        /// Query all available registers. (E.g. used by application to initialize control elements on GUI.)
        /// </summary>
        /// <returns></returns>
        public List<KeyValuePair<ArielRegID, RegInfo>> GetAllAccessibleRegisters()
        {
            var AccessibleRegs = new List<KeyValuePair<ArielRegID, RegInfo>>();

            /// Force a copy so it cannot be altered outside.
            foreach (KeyValuePair<ArielRegID, RegInfo> entry in _AvailableRegisters)
            {
                AccessibleRegs.Add(new KeyValuePair<ArielRegID, RegInfo>(entry.Key, (RegInfo)entry.Value.Clone()));
            }

            return AccessibleRegs;
        }

        /// <summary>
        /// Return all avalaible registers as list of pairs, where the pair's first element is the register ID and again a pair of 
        /// RegInfo, which describes what kind of register access is available.
        /// </summary>
        /// <returns></returns>
        public List<KeyValuePair<ArielRegID, RegInfo>> GetAccessibleRegisters(RegInfo.AccRight aRequiredAccRight)
        {
            var AccessibleRegs = new List<KeyValuePair<ArielRegID, RegInfo>>();

            /// Force a copy so it cannot be altered outside.
            foreach (KeyValuePair<ArielRegID, RegInfo> entry in _AvailableRegisters)
            {
                // The switch sits inside the loop, so an unknown access right throws only when at
                // least one register is available. With an empty map the method returns an empty
                // list.
                switch (aRequiredAccRight)
                {
                    case RegInfo.AccRight.Read:
                        // Asking for Read also returns ReadWrite registers, and asking for Write
                        // also returns ReadWrite registers. Asking for ReadWrite returns only
                        // registers that have both rights.
                        if ((RegInfo.AccRight.Read == entry.Value.AccessRights) ||
                            (RegInfo.AccRight.ReadWrite == entry.Value.AccessRights))
                        {
                            AccessibleRegs.Add(new KeyValuePair<ArielRegID, RegInfo>(entry.Key, (RegInfo)entry.Value.Clone()));
                        }
                        break;
                    case RegInfo.AccRight.Write:
                        if ((RegInfo.AccRight.Write == entry.Value.AccessRights) ||
                            (RegInfo.AccRight.ReadWrite == entry.Value.AccessRights))
                        {
                            AccessibleRegs.Add(new KeyValuePair<ArielRegID, RegInfo>(entry.Key, (RegInfo)entry.Value.Clone()));
                        }
                        break;
                    case RegInfo.AccRight.ReadWrite:
                        if (RegInfo.AccRight.ReadWrite == entry.Value.AccessRights)
                        {
                            AccessibleRegs.Add(new KeyValuePair<ArielRegID, RegInfo>(entry.Key, (RegInfo)entry.Value.Clone()));
                        }
                        break;
                    default:
                        throw new Exception("ArielSensor.GetAccessibleRegisters: unknown access right (" + aRequiredAccRight.ToString() + ").");
                }
            }
            return AccessibleRegs;
        }

        /// <summary>
        /// Generate read commando frame and send it to the sensor. 
        /// </summary>
        /// <param name="aRegister"></param>
        /// <param name="aValue"></param>
        /// <returns></returns>
        public AppLayerError.Type ReadRegister(ArielRegID aRegister, out ushort aValue)
        {
            /// Init. return value.
            aValue = 0;

            /// Check whether register is available at the current sensor.
            if (!_AvailableRegisters.ContainsKey(aRegister))
            {
                throw new Exception("ArielSensor.ReadRegister: the register '" + aRegister.ToString() + "' is not available for this sensor product.");
            }

            /// Are we allowed to read from that register?
            if ((RegInfo.AccRight.Read != _AvailableRegisters[aRegister].AccessRights) &&
                (RegInfo.AccRight.ReadWrite != _AvailableRegisters[aRegister].AccessRights) )
            {
                throw new Exception("ArielSensor.ReadRegister: the register '" + aRegister.ToString() + "' is not available for read access.");
            }

            /// Otherwise select the according pointer address for each register.
            ushort ptrAddress;
            // Availability and access rights are checked first. This switch only maps an ID that
            // has already passed those checks to its pointer address.
            switch(aRegister)
            {
                case ArielRegID.UserReg:
                    ptrAddress = _PtrAdrUserReg;
                    break;
                case ArielRegID.AdvUserReg:
                    ptrAddress = _PtrAdrAdvUserReg;
                    break;
                case ArielRegID.IdReg:
                    ptrAddress = _PtrAdrIdReg;
                    break;
                case ArielRegID.StatusReg:
                    ptrAddress = _PtrAdrStatusReg;
                    break;
                default:
                    throw new Exception("ArielSensor.ReadRegister: Unknown Ariel register or software not prepared to read this register (" + aRegister.ToString() + ").");
            }
            return SetPointerAndRead(ptrAddress, out aValue);
        }

        /// <summary>
        /// Generate write commando frame and send it to the sensor.
        /// </summary>
        /// <param name="aRegister"></param>
        /// <param name="aValue"></param>
        /// <returns></returns>
        public AppLayerError.Type WriteRegister(ArielRegID aRegister, ushort aValue)
        {
            /// Check whether register is available at the current sensor.
            if (!_AvailableRegisters.ContainsKey(aRegister))
            {
                throw new Exception("ArielSensor.WriteRegister: the register '" + aRegister.ToString() + "' is not available for this sensor product.");
            }

            /// Are we allowed to write to that register?
            if ((_AvailableRegisters[aRegister].AccessRights != RegInfo.AccRight.Write) &&
                (_AvailableRegisters[aRegister].AccessRights != RegInfo.AccRight.ReadWrite))
            {
                throw new Exception("ArielSensor.WriteRegister: the register '" + aRegister.ToString() + "' is not available for write access.");
            }

            /// Otherwise select the according pointer address for each register.
            ushort ptrAddress;
            // StatusReg and IdReg have no write pointer. Even if SetAccessibleRegisters() grants
            // them write rights, they still reach the throwing default.
            switch (aRegister)
            {
                case ArielRegID.UserReg:
                    ptrAddress = _PtrAdrUserReg;
                    break;
                case ArielRegID.AdvUserReg:
                    ptrAddress = _PtrAdrAdvUserReg;
                    break;
                default:
                    throw new Exception("ArielSensor.WriteRegister: Unknown Ariel register or software not prepared to write this register (" + aRegister.ToString() + ").");
            }
            return SetPointerAndWrite(ptrAddress, aValue);
        }

        public enum ArielMeasureID
        {
            TempMeasRaw, TempMeasCalib,
            PressureMeasRaw, PressureMeasCalib, PressureMeasLin
        }

        /// <summary>
        /// IDs to use in calls to ReadRegister() and WriteRegister().
        /// </summary>
        public enum ArielRegID
        {
            [Description("User Register")]
            UserReg,
            [Description("Advanced User Register")]
            AdvUserReg,
            [Description("Status Register")]
            StatusReg,
            [Description("ID Register")]
            IdReg
        }

        /// <summary>
        /// Transmit one frame with the correct pointer address according to the measurand to the sensor, to
        /// trigger starting the measurement and returning the result.
        /// </summary>
        /// <param name="aMeasureID"></param>
        /// <returns></returns>
        public AppLayerError.Type SendMeasureCommand(ArielMeasureID aMeasureID)
        {
            ushort ptrAddress;
            /// Select the according pointer address for each measurement.
            switch (aMeasureID)
            {
                case ArielMeasureID.TempMeasRaw:
                    ptrAddress = _PtrAdrMeasTempRaw;
                    break;
                case ArielMeasureID.TempMeasCalib:
                    ptrAddress = _PtrAdrMeasTempCalib;
                    break;
                case ArielMeasureID.PressureMeasRaw:
                    ptrAddress = _PtrAdrMeasPressRaw;
                    break;
                case ArielMeasureID.PressureMeasCalib:
                    ptrAddress = _PtrAdrMeasPressCalib;
                    break;
                case ArielMeasureID.PressureMeasLin:
                    ptrAddress = _PtrAdrMeasPressLin;
                    break;
                default:
                    throw new Exception("ArielSensor.SendMeasureCommand: unknown measure ID (" + aMeasureID.ToString() + ").");
            }
            // This sends only the 2-byte pointer. The result must be fetched afterwards with
            // ReadMeasurand() or PollForMeasurand(), which read without re-sending a pointer.
            return SetPointer(ptrAddress);
        }

        /// <summary>
        /// Read the result of a measurement by only generating a read command frame.
        /// (Pointer address must be properly set in advance, e.g. with SendMeasureCommand().)
        /// </summary>
        /// <param name="aMeasurand"></param>
        /// <returns></returns>
        public AppLayerError.Type ReadMeasurand(out ushort aMeasurand)
        {
            aMeasurand = 0;
            return Read(out aMeasurand);
        }

        /// <summary>
        /// Read the result of a measurement by only generating a read command frame.
        /// (Pointer address must be properly set in advance, e.g. with SendMeasureCommand().)
        /// 
        /// When polling the sensor for the result, handle negative acknowledges (MissingAck) as
        /// not fatal and continue polling until either the result has arrived or the timeout 
        /// configured with aTimeoutMs expires.
        /// </summary>
        /// <param name="aTimeoutMs"></param>
        /// <param name="aMeasurand"></param>
        /// <returns></returns>
        public AppLayerError.Type PollForMeasurand(int aTimeoutMs, out ushort aMeasurand)
        {
            AppLayerError.Type error = AppLayerError.Type.NoError;
            AppLayerError.Type errorBuf = AppLayerError.Type.NoError;
            Stopwatch sw = new Stopwatch();

            /// Init. out parameter.
            aMeasurand = 0;

            /// Flag used to exit the while loop.
            bool measRetrieved = false;

            /// Wait max. aTimeoutMs for being able to readout the measured value;
            /// Continue polling when sensor does not produce a valid acknowledge.
            sw.Start();
            // The loop has no delay, so it re-sends read frames back to back. Both errors and the
            // timeout are checked only after each read attempt, so at least one read is always
            // made, even when aTimeoutMs is zero or negative.
            do
            {
                errorBuf = Read(out aMeasurand);

                /// Successful.
                if (errorBuf == AppLayerError.Type.NoError)
                {
                    measRetrieved = true;
                }
                /// Handle non-critical error (ACK is not always generated by the sensor)
                /// and check for timeout.
                else if ((errorBuf == AppLayerError.Type.MissingAck) &&
                    (sw.ElapsedMilliseconds > aTimeoutMs))
                {
                    measRetrieved = true;
                    error = AppLayerError.Type.PollTimeout;
                }
                /// Handle all other errors and check for timeout.
                else if ((errorBuf != AppLayerError.Type.MissingAck) &&
                    (sw.ElapsedMilliseconds > aTimeoutMs))
                {
                    measRetrieved = true;
                    error = errorBuf;
                }
            }
            while (measRetrieved == false);

            return error;
        }

        /// <summary>
        /// Only UserReg is backed up. The old backup is cleared before reading, so if the read
        /// fails the backup is left empty.
        /// </summary>
        public AppLayerError.Type BackupRegisters()
        {
            /// Init. return value.
            AppLayerError.Type error = AppLayerError.Type.NoError;

            /// Reset backup.
            _RegBackup.Clear();

            /// Backup user register
            ushort regVal;
            error = ReadRegister(ArielRegID.UserReg, out regVal);
            if (error != AppLayerError.Type.NoError)
            {
                return error;
            }
            _RegBackup.Add(ArielRegID.UserReg, regVal);

            return error;
        }

        public AppLayerError.Type RestoreRegisters()
        {
            /// Init. error status.
            AppLayerError.Type error = AppLayerError.Type.NoError;
            AppLayerError.Type errorBuf;

            // Every entry is written even if an earlier write fails, and only the last failure is
            // reported. An empty backup writes nothing and returns NoError.
            foreach (KeyValuePair<ArielRegID, ushort> entry in _RegBackup)
            {
                errorBuf = WriteRegister(entry.Key, entry.Value);
                if (errorBuf != AppLayerError.Type.NoError)
                {
                    error = errorBuf;
                }
            }

            return error;
        }

        public AppLayerError.Type GetProductSerial(out ulong aSerial)
        {
            aSerial = 0;
            return AppLayerError.Type.NoError;
        }

        /// <summary>
        /// This is a read-modify-write of UserReg. True clears the 0x0800
        /// bit (named "Disable…") and false sets it. The register is written only when the bit
        /// actually has to change.
        /// </summary>
        public AppLayerError.Type MultipleMeasReadout(bool aAllowMultipleReadout)
        {
            /// Init. error status.
            AppLayerError.Type error = AppLayerError.Type.NoError;

            /// Current content of user register, which needs to be updated by this operation.
            ushort regVal;

            /// Read contents of the user register.
            error = ReadRegister(ArielRegID.UserReg, out regVal);

            if (error == AppLayerError.Type.NoError)
            {
                if ((aAllowMultipleReadout == false) && ((regVal & _DisableMultipleMeasReadoutMask) == 0))
                {
                    regVal = (ushort)(regVal | _DisableMultipleMeasReadoutMask);
                    error = WriteRegister(ArielRegID.UserReg, regVal);
                }
                // The two conditions require opposite values of aAllowMultipleReadout, so they cannot
                // both match on the same call. At most one write happens.
                if ((aAllowMultipleReadout) && ((regVal & _DisableMultipleMeasReadoutMask) > 0))
                {
                    regVal = (ushort)(regVal & ~_DisableMultipleMeasReadoutMask);
                    error = WriteRegister(ArielRegID.UserReg, regVal);
                }
            }

            return error;
        }

        /// <summary>
        /// This is a read-modify-write of UserReg on bit 0x0010. Other bits keep the value that was
        /// just read, and nothing is written when the bit is already in the requested state.
        /// </summary>
        public AppLayerError.Type ContinuousMeasMode(bool aSetContinuousMeasMode)
        {
            /// Init. error status.
            AppLayerError.Type error = AppLayerError.Type.NoError;

            /// Current content of user register, which needs to be updated by this operation.
            ushort regVal;

            /// Read contents of the user register.
            error = ReadRegister(ArielRegID.UserReg, out regVal);

            if (error == AppLayerError.Type.NoError)
            {
                if ((aSetContinuousMeasMode) && ((regVal & _EnableContinuousMeasMask) == 0))
                {
                    regVal = (ushort)(regVal | _EnableContinuousMeasMask);
                    error = WriteRegister(ArielRegID.UserReg, regVal);
                }
                if ((aSetContinuousMeasMode == false) && ((regVal & _EnableContinuousMeasMask) > 0))
                {
                    regVal = (ushort)(regVal & ~_EnableContinuousMeasMask);
                    error = WriteRegister(ArielRegID.UserReg, regVal);
                }
            }

            return error;
        }

        public IComHwI2c I2cComHw { get; set; }

        public ComProtocolConfigI2c ComProtocolConfig { get; set; }
        #endregion

        #region Implementation
        /// <summary>
        /// Pointer address for Read/Write of UserReg.
        /// </summary>
        const ushort _PtrAdrUserReg = 0x0000;
        /// <summary>
        /// Pointer address for Read/Write of AdvUserReg.
        /// </summary>
        const ushort _PtrAdrAdvUserReg = 0xE000;
        /// <summary>
        /// Pointer address for read of StatusReg.
        /// </summary>
        const ushort _PtrAdrStatusReg = 0xE001;
        /// <summary>
        /// Pointer address for read of ID-Register.
        /// </summary>
        const ushort _PtrAdrIdReg = 0xEF00;
        /// <summary>
        /// Pointer address to trigger raw temperature measurement and readout
        /// of the result (with a read pointer command).
        /// </summary>
        const ushort _PtrAdrMeasTempRaw = 0x3000;
        /// <summary>
        /// Pointer address to trigger calibrated temperature measurement and readout
        /// of the result (with a read pointer command).
        /// </summary>
        const ushort _PtrAdrMeasTempCalib = 0x3002;
        /// <summary>
        /// Pointer address to trigger raw pressure measurement and readout
        /// of the result (with a read pointer command).
        /// </summary>
        const ushort _PtrAdrMeasPressRaw = 0x3001;
        /// <summary>
        /// Pointer address to trigger calibrated pressure measurement and readout
        /// of the result (with a read pointer command).
        /// </summary>
        const ushort _PtrAdrMeasPressCalib = 0x3003;
        /// <summary>
        /// Pointer address to trigger linearized pressure measurement and readout
        /// of the result (with a read pointer command).
        /// </summary>
        const ushort _PtrAdrMeasPressLin = 0x3004;

        /// <summary>
        /// User register bit that controls multiple readout of a measurement.
        /// </summary>
        const ushort _DisableMultipleMeasReadoutMask = 0x0800;
        /// <summary>
        /// User register bit that enables continuous measurement mode.
        /// </summary>
        const ushort _EnableContinuousMeasMask = 0x0010;

        /// <summary>
        /// A copy of register model as backup.
        /// </summary>
        Dictionary<ArielRegID, ushort> _RegBackup = new Dictionary<ArielRegID,ushort>();

        /// <summary>
        /// List of key-value pairs where the key is the register ID and the value is the RegInfo record
        /// which describes the access rights for that particular register.
        /// </summary>
        Dictionary<ArielRegID, RegInfo> _AvailableRegisters;

        /// <summary>
        /// Cmd. Frame: write the register at the given pointer address.
        /// </summary>
        /// <param name="aPtrAddress"></param>
        /// <param name="aWriteData"></param>
        /// <returns></returns>
        AppLayerError.Type SetPointerAndWrite(ushort aPtrAddress, ushort aWriteData)
        {
            // The frame is four bytes: the pointer high byte, pointer low byte, data high byte and
            // data low byte. For example, pointer 0xE000 with value 0x1234 gives E0 00 12 34.
            ComData comData = new ComData();

            /// 1st byte indicates which register shall be written.
            comData.Data.Add(Convert.ToByte((aPtrAddress & 0xff00)>>8));
            comData.Data.Add(Convert.ToByte(aPtrAddress & 0x00ff));

            comData.Data.Add(Convert.ToByte((aWriteData & 0xff00)>>8));
            comData.Data.Add(Convert.ToByte(aWriteData & 0x00ff));

            return I2cComHw.TransmitFrame(this.ComProtocolConfig, comData);
        }

        /// <summary>
        /// Cmd. Frame: read the register at the given pointer address.
        /// Map received Data to buffer and return it.
        /// </summary>
        /// <param name="aPtrAddress"></param>
        /// <param name="aReadData"></param>
        /// <returns></returns>
        AppLayerError.Type SetPointerAndRead(ushort aPtrAddress, out ushort aReadData)
        {
            AppLayerError.Type error = AppLayerError.Type.NoError;
            ComData comData = new ComData();
            ComData comDataResult = new ComData();
            aReadData = 0;

            /// Write register.
            comData.Data.Add(Convert.ToByte((aPtrAddress & 0xff00) >> 8));
            comData.Data.Add(Convert.ToByte(aPtrAddress & 0x00ff));

            // This is two separate I2C transactions, first writing the pointer and then reading 2
            // bytes. The read is attempted only if the pointer write succeeded.
            error = I2cComHw.TransmitFrame(this.ComProtocolConfig, comData);

            /// Read access with pointer access.
            if (error == AppLayerError.Type.NoError)
            {
                /// First transmit register pointer address, then read.
                error = I2cComHw.ReceiveFrame(this.ComProtocolConfig, 2, out comDataResult);
            }
            /// Map received frame content to return value.
            if (error == AppLayerError.Type.NoError)
            {
                // The result is assembled big-endian. For example, 0x12, 0x34 gives 0x1234.
                aReadData = Convert.ToUInt16((comDataResult.Data[0] << 8) | comDataResult.Data[1]);
            }

            return error;
        }

        AppLayerError.Type SetPointer(ushort aPtrAddress)
        {
            ComData comData = new ComData();

            /// Set Read command using pointer.
            comData.Data.Add(Convert.ToByte((aPtrAddress & 0xff00) >> 8));
            comData.Data.Add(Convert.ToByte(aPtrAddress & 0x00ff));

            return I2cComHw.TransmitFrame(this.ComProtocolConfig, comData);
        }

        /// <summary>
        /// Read out a measurement.
        /// </summary>
        AppLayerError.Type Read(out ushort aReadData)
        {
            ComData comData = new ComData();
            aReadData = 0;

            /// Send read command using pointer in only command frame.
            AppLayerError.Type error = I2cComHw.ReceiveFrame(this.ComProtocolConfig, 2, out comData);

            /// Map received frame content to return value.
            if (error == AppLayerError.Type.NoError)
            {
                aReadData = Convert.ToUInt16((comData.Data[0] << 8) | comData.Data[1]);
            }
            return error;
        }


        #endregion
    }
}
