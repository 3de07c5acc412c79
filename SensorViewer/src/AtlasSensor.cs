using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace SensorViewer
{
    /// <summary>
    /// This class provides access to all protocol-specific functions of Atlas sensors.
    /// </summary>
    public class AtlasSensor:Sensor
    {
        // available registers
        private Dictionary<AtlasRegID, RegInfo> _AvailableRegisters;

        #region register pointer addresses
        private const ushort _PtrAdrUserReg1 = 0x0000;
        private const ushort _PtrAdrUserReg2 = 0x0001;
        private const ushort _PtrAdrAdvUserReg1 = 0x0010;
        private const ushort _PtrAdrAdvUserReg2 = 0x0011;
        private const ushort _PtrAdrReadOnlyReg1 = 0x0020;
        private const ushort _PtrAdrReadOnlyReg2 = 0x0021;
        private const ushort _PtrAdrHiddenReg1 = 0x0030;
        private const ushort _PtrAdrHiddenReg2 = 0x0031;
        private const ushort _PtrAdrFlowFactSet1 = 0x0040;
        private const ushort _PtrAdrFlowFactSet2 = 0x0041;
        private const ushort _PtrAdrTempFactSet1 = 0x0042;
        private const ushort _PtrAdrTempFactSet2 = 0x0043;
        private const ushort _PtrAdrXpdReg = 0x0060;
        private const ushort _PtrAdrCtrlReg = 0x0061;
        private const ushort _PtrAdrD2FCorrectionReg = 0x0072;
        private const ushort _PtrAdrStatusReg = 0x0080;
        private const ushort _PtrAdrIdReg = 0x7700;
        private const ushort _PtrAdrFlowReg = 0x1000;
        private const ushort _PtrAdrTempReg = 0x1001;
        private const ushort _PtrAdrEeSerialMsb = 0x31AE;
        private const ushort _PtrAdrEeSerialLsb = 0x31AF;
        private const ushort _PtrAdrEeScaleFactorFlow = 0x30DE;
        private const ushort _PtrAdrEeOffsetFlow = 0x30DF;
        private const ushort _PtrAdrEeScaleFactorTemp = 0x31AC;
        private const ushort _PtrAdrEeOffsetTemp = 0x31AD;
        private const ushort _PtrAdrEeFlowUnit = 0x31E1;
        #endregion

        // Registers that are to be backuped
        private Dictionary<AtlasRegID, ushort> _RegBackup = new Dictionary<AtlasRegID,ushort>();

        /// <summary>
        /// Constructor of Atlas sensor protocol.
        /// </summary>
        public AtlasSensor(IComHwI2c aComHw, ComProtocolConfigI2c aComProtocolConfig)
        {
            // initialize available registers
            I2cComHw = aComHw;
            ComProtocolConfig = aComProtocolConfig;
            //
            _AvailableRegisters = new Dictionary<AtlasRegID,RegInfo>();
            //
            _AvailableRegisters.Add(AtlasRegID.UserReg1,		new RegInfo("User Register 1",				RegInfo.AccRight.ReadWrite,	16));
            _AvailableRegisters.Add(AtlasRegID.UserReg2,		new RegInfo("User Register 2",				RegInfo.AccRight.ReadWrite,	16));
            _AvailableRegisters.Add(AtlasRegID.AdvUserReg1,     new RegInfo("Advanced User Register 1",     RegInfo.AccRight.ReadWrite, 16));
            _AvailableRegisters.Add(AtlasRegID.AdvUserReg2,     new RegInfo("Advanced User Register 2",     RegInfo.AccRight.ReadWrite, 16));
            _AvailableRegisters.Add(AtlasRegID.ReadOnlyReg1,	new RegInfo("Read Only Register 1",			RegInfo.AccRight.Read,		16));
            _AvailableRegisters.Add(AtlasRegID.ReadOnlyReg2,	new RegInfo("Read Only Register 2",			RegInfo.AccRight.Read,		16));
            _AvailableRegisters.Add(AtlasRegID.StatusReg,		new RegInfo("Status Register",				RegInfo.AccRight.Read,		16));
            _AvailableRegisters.Add(AtlasRegID.IdReg,			new RegInfo("ID Register",					RegInfo.AccRight.Read,		16));
        }

        /// <summary>
        /// Sets all available registers. This is used after the sensor was recognized to update the availability of registers.
        /// </summary>
        /// <param name="aAccessibleRegs">List of available registers</param>
        public void SetAccessibleRegisters(List<KeyValuePair<AtlasRegID, RegInfo>> aAccessibleRegs)
        {
            // The old set is discarded first, so registers missing from aAccessibleRegs become
            // unusable and ReadRegister or WriteRegister will throw for them. A duplicate key in
            // the list throws from Dictionary.Add after the clear, leaving a partial set.
            _AvailableRegisters.Clear();
            foreach (KeyValuePair<AtlasRegID, RegInfo> info in aAccessibleRegs)
            {
                // Each entry is cloned so that later changes made by the caller to its RegInfo
                // objects do not change this sensor's access rights.
                _AvailableRegisters.Add(info.Key, (RegInfo)info.Value.Clone()); 
            }
        }

        /// <summary>
        /// Returns a deep copy of all registers that are available for this sensor.
        /// </summary>
        /// <returns>list of all available registers</returns>
        public List<KeyValuePair<AtlasRegID, RegInfo>> GetAllAccessibleRegisters()
        {
            List<KeyValuePair<AtlasRegID, RegInfo>> regs = new List<KeyValuePair<AtlasRegID, RegInfo>>();
            foreach (KeyValuePair<AtlasRegID, RegInfo> reg in _AvailableRegisters)
            {
                // deep clone
                regs.Add(new KeyValuePair<AtlasRegID, RegInfo>(reg.Key, ((RegInfo)reg.Value.Clone())));
            }
            return regs;
        }

        /// <summary>
        /// Returns a deep copy of all registers that are available with a specific access right for this sensor.
        /// </summary>
        /// <param name="aRequiredAccRight">provide 'Read' access rights to get all registers which provide read access.</param>
        /// <returns>list of all registers with requested access </returns>
        public List<KeyValuePair<AtlasRegID, RegInfo>> GetAccessibleRegisters(RegInfo.AccRight aRequiredAccRight)
        {
            List<KeyValuePair<AtlasRegID, RegInfo>> regs = new List<KeyValuePair<AtlasRegID, RegInfo>>();
            foreach (KeyValuePair<AtlasRegID, RegInfo> reg in _AvailableRegisters)
            {
                // Read also matches ReadWrite registers, and Write also matches ReadWrite
                // registers, but ReadWrite matches only ReadWrite registers. The check is made per
                // register, so with no registers available an unknown access right returns an
                // empty list instead of throwing.
                switch (aRequiredAccRight)
                {
                    case RegInfo.AccRight.Read:
                        if (reg.Value.AccessRights == RegInfo.AccRight.Read || reg.Value.AccessRights == RegInfo.AccRight.ReadWrite)
                        {
                            // deep clone
                            regs.Add(new KeyValuePair<AtlasRegID, RegInfo>(reg.Key, (RegInfo)reg.Value.Clone()));
                        }
                        break;
                    case RegInfo.AccRight.Write:
                        if (reg.Value.AccessRights == RegInfo.AccRight.Write || reg.Value.AccessRights == RegInfo.AccRight.ReadWrite)
                        {
                            // deep clone
                            regs.Add(new KeyValuePair<AtlasRegID, RegInfo>(reg.Key, (RegInfo)reg.Value.Clone()));
                        }
                        break;
                    case RegInfo.AccRight.ReadWrite:
                        if (reg.Value.AccessRights == RegInfo.AccRight.ReadWrite)
                        {
                            // deep clone
                            regs.Add(new KeyValuePair<AtlasRegID, RegInfo>(reg.Key, (RegInfo)reg.Value.Clone()));
                        }
                        break;
                    default:
                        throw new Exception("AtlasSensor.GetAccessibleRegisters: unknown access right (" + aRequiredAccRight.ToString() + ").");
                }
            }
            return regs;
        }

        /// <summary>
        /// Reads the value of an requested register.
        /// </summary>
        /// <param name="aRegister">[in] Identifier of the register which shall be read.</param>
        /// <param name="aValue">[out] Content of the read register.</param>
        /// <returns>the last error code of the protocol specific read command.</returns>
        public AppLayerError.Type ReadRegister(AtlasRegID aRegister, out ushort aValue)
        {
            ushort ptrAddress;
            aValue = 0x00;

            // check if the register is available for read access (by software interface, not by hardware)
            if (!_AvailableRegisters.ContainsKey(aRegister))
            {
                throw new Exception("AtlasSensor.ReadRegister: the register '" + aRegister.ToString() + "' is not available for this sensor product.");
            }

            if (_AvailableRegisters[aRegister].AccessRights != RegInfo.AccRight.Read && _AvailableRegisters[aRegister].AccessRights != RegInfo.AccRight.ReadWrite)
            {
                throw new Exception("AtlasSensor.ReadRegister: the register '" + aRegister.ToString() + "' is not available for read access.");
            }

            // translate register identifier to sensor's internal register pointer address
            switch (aRegister)
            {
                case AtlasRegID.UserReg1:
                    ptrAddress = _PtrAdrUserReg1;
                    break;
                case AtlasRegID.UserReg2:
                    ptrAddress = _PtrAdrUserReg2;
                    break;
                case AtlasRegID.AdvUserReg1:
                    ptrAddress = _PtrAdrAdvUserReg1;
                    break;
                case AtlasRegID.AdvUserReg2:
                    ptrAddress = _PtrAdrAdvUserReg2;
                    break;
                case AtlasRegID.ReadOnlyReg1:
                    ptrAddress = _PtrAdrReadOnlyReg1;
                    break;
                case AtlasRegID.ReadOnlyReg2:
                    ptrAddress = _PtrAdrReadOnlyReg2;
                    break;
                case AtlasRegID.StatusReg:
                    ptrAddress = _PtrAdrStatusReg;
                    break;
                case AtlasRegID.IdReg:
                    ptrAddress = _PtrAdrIdReg;
                    break;
                default:
                    throw new Exception("AtlasSensor.ReadRegister: Unknown Atlas register or software not prepared to read this register (" + aRegister.ToString() + ").");
            }

            // The read is a two-step transfer: the 16-bit pointer is sent first, then two bytes
            // are received and combined most significant byte first.
            return SetPointerAndRead(ptrAddress, out aValue);
        }

        /// <summary>
        /// Writes a requested value to a requested register.
        /// </summary>
        /// <param name="aRegister">[in] Identifier of the register which shall be written.</param>
        /// <param name="aValue">[in] input value which shall be written into the register.</param>
        /// <returns>the last error code of the protocol specific read commands.</returns>
        public AppLayerError.Type WriteRegister(AtlasRegID aRegister, ushort aValue)
        {
            ushort ptrAddress;

            // check if the register is available for write access (by software interface, not by hardware)
            if (!_AvailableRegisters.ContainsKey(aRegister))
            {
                throw new Exception("AtlasSensor.WriteRegister: the register '" + aRegister.ToString() + "' is not available for this sensor product.");
            }
            if (_AvailableRegisters[aRegister].AccessRights != RegInfo.AccRight.Write && _AvailableRegisters[aRegister].AccessRights != RegInfo.AccRight.ReadWrite)
            {
                throw new Exception("AtlasSensor.WriteRegister: the register '" + aRegister.ToString() + "' is not available for write access.");
            }
            // translate register identifier to sensor's internal register pointer address
            switch (aRegister)
            {
                case AtlasRegID.UserReg1:
                    ptrAddress = _PtrAdrUserReg1;
                    break;
                case AtlasRegID.UserReg2:
                    ptrAddress = _PtrAdrUserReg2;
                    break;
                case AtlasRegID.AdvUserReg1:
                    ptrAddress = _PtrAdrAdvUserReg1;
                    break;
                case AtlasRegID.AdvUserReg2:
                    ptrAddress = _PtrAdrAdvUserReg2;
                    break;
                default:
                    throw new Exception("AtlasSensor.WriteRegister: Unknown Atlas register or software not prepared to write this register (" + aRegister.ToString() + ").");
            }


            return SetPointerAndWrite(ptrAddress, aValue);
        }
        /// <summary>
        /// Sends the sensors's measure command and thereby triggers a new measurement.
        /// </summary>
        /// <param name="aMeasureID">identifier of the measure command</param>
        /// <returns>the last error code of the protocol specific read command.</returns>
        public AppLayerError.Type SendMeasureCommand(AtlasMeasureID aMeasureID)
        {
            ushort ptrAddress;
            switch (aMeasureID)
            {
                case AtlasMeasureID.FlowMeas:
                    ptrAddress = _PtrAdrFlowReg;
                    break;
                case AtlasMeasureID.TempMeas:
                    ptrAddress = _PtrAdrTempReg;
                    break;
                default:
                    throw new Exception("AtlasSensor.SendMeasureCommand: unknown measure ID (" + aMeasureID.ToString() + ").");
            }

            // Only the pointer is sent; the result is later fetched by ReadMeasurand or
            // PollForMeasurand, which read without resending a pointer and so depend on this
            // pointer staying in place.
            return SetPointer(ptrAddress);
        }
        /// <summary>
        /// Only reads out the latest value of the current measure (which was specified use 'SendMeasureCommand').
        /// </summary>
        /// <param name="aMeasurand">[out] The measurand that was measurand since the last measure command.</param>
        /// <returns>the last error code of the protocol specific read command.</returns>
        public AppLayerError.Type ReadMeasurand(out ushort aMeasurand)
        {
            aMeasurand = 0x00;
            // No pointer is written before this read, so it returns whatever the last pointer
            // selected, normally the measure command sent by SendMeasureCommand.
            return Read(out aMeasurand);
        }
        /// <summary>
        /// Polls for an availabe measurand after a measure command was sent.<br/>
        /// WARNING! This method is designed to run in a separate thread!
        /// </summary>
        /// <param name="aTimeoutMs">[in] Timeout in milliseconds</param>
        /// <param name="aMeasurand">[out] The gathered measurand</param>
        /// <returns>the last error code of the protocol specific read command.</returns>
        public AppLayerError.Type PollForMeasurand(int aTimeoutMs, out ushort aMeasurand)
        {
            AppLayerError.Type error = AppLayerError.Type.NoError;
            error = AppLayerError.Type.NoError;
            Stopwatch timer = new Stopwatch();
            aMeasurand = 0x00;
            bool canceled = false;

            timer.Start();
            // The loop has no sleep and no cancellation, so it occupies the calling thread at full
            // load until a value arrives or the timeout passes; the timeout is checked only after
            // each read attempt returns.
            do
            {
                // read
                error = this.Read(out aMeasurand);

                // check result
                if (error == AppLayerError.Type.NoError)
                {
                    // we got something, cancel
                    canceled = true;
                }
                else if (error == AppLayerError.Type.MissingAck && timer.ElapsedMilliseconds > aTimeoutMs)
                {
                    // timeout, cancel
                    canceled = true;
                    error = AppLayerError.Type.PollTimeout;
                }
                else if (error != AppLayerError.Type.MissingAck && timer.ElapsedMilliseconds > aTimeoutMs)
                {
                    // uncritical timeout, cancel
                    canceled = true;
                }

            } while (!canceled);

            return error;
        }
        /// <summary>
        /// Aborts the sensor's periodic measurement.
        /// </summary>
        /// <returns>communication error code</returns>
        public AppLayerError.Type StopMeasuring()
        {
            // Pointer 0x0000 is the same address as User Register 1, so this sends just that
            // pointer with no data, which moves the sensor off the measure command.
            return SetPointer(0x0000);
        }
        /// <summary>
        /// Memorizes user register 1 & 2 and advanced user register 1 & 2. The number of memorized registers depends on the regsiter protecting configuration.
        /// </summary>
        /// <returns>communication error code</returns>
        public AppLayerError.Type BackupRegisters()
        {
            //read back for backup
            AppLayerError.Type error = AppLayerError.Type.NoError, tempErr;
            ushort readValue, lockReadValue;

            // The backup is emptied before the lock register is read, so a failed read leaves
            // nothing to restore instead of the previous backup.
            _RegBackup.Clear();

            // check lock register
            error = ReadRegister(AtlasRegID.ReadOnlyReg2, out lockReadValue);
            if (error != AppLayerError.Type.NoError) return error;
            
            // check whether user registers are locked for write
            if ((lockReadValue & 0x0030) == 0x0030)
            {
                // backup normal user registers
                tempErr = ReadRegister(AtlasRegID.UserReg1, out readValue);
                // A register that fails to read is skipped and its error is kept, but the
                // remaining registers are still read; the returned error is the last failure seen.
                if (tempErr == AppLayerError.Type.NoError) _RegBackup.Add(AtlasRegID.UserReg1, readValue);
                else error = tempErr;
                //
                tempErr = ReadRegister(AtlasRegID.UserReg2, out readValue);
                if (tempErr == AppLayerError.Type.NoError) _RegBackup.Add(AtlasRegID.UserReg2, readValue);
                else error = tempErr;
            }

            // check which of the advanced user registers are locked for write
            if ((lockReadValue & 0x0050) == 0x0050)
            {
                // backup advanced user registers
                tempErr = ReadRegister(AtlasRegID.AdvUserReg1, out readValue);
                if (tempErr == AppLayerError.Type.NoError) _RegBackup.Add(AtlasRegID.AdvUserReg1, readValue);
                else error = tempErr;
                //
                tempErr = ReadRegister(AtlasRegID.AdvUserReg2, out readValue);
                if (tempErr == AppLayerError.Type.NoError) _RegBackup.Add(AtlasRegID.AdvUserReg2, readValue);
                else error = tempErr;
            }


            return error;
        }
        /// <summary>
        /// Restores all user registers that were memorized during 'BackupRegisters'.
        /// </summary>
        /// <returns>communication error code</returns>
        public AppLayerError.Type RestoreRegisters()
        {
            AppLayerError.Type error = AppLayerError.Type.NoError, tempErr;

            // restore memorized registers
            foreach (KeyValuePair<AtlasRegID, ushort> reg in _RegBackup)
            {
                // WriteRegister throws instead of returning an error if a memorized register has
                // since lost write access through SetAccessibleRegisters.
                tempErr = WriteRegister(reg.Key, reg.Value);
                if (tempErr != AppLayerError.Type.NoError) error = tempErr;
            }

            return error;
        }
        /// <summary>
        /// This is a convinience method. It reads the msb and lsb part of the sensor's seial number. They are glued together and returned as a single value.
        /// </summary>
        /// <param name="aSerial"></param>
        /// <returns></returns>
        public AppLayerError.Type GetProductSerial(out ulong aSerial)
        {
            AppLayerError.Type error = AppLayerError.Type.NoError;
            ulong result32Bit = 0x00000000;
            ushort serMsb = 0x0000, serLsb = 0x0000;
            aSerial = 0x00000000;

            if (error == AppLayerError.Type.NoError)
            {
                error = SetPointerAndRead(_PtrAdrEeSerialMsb, out serMsb);
            }
            if (error == AppLayerError.Type.NoError)
            {
                error = SetPointerAndRead(_PtrAdrEeSerialLsb, out serLsb);
            }
            if (error == AppLayerError.Type.NoError)
            {
                // The serial is two 16-bit words, most significant first; for example serMsb
                // 0x0012 and serLsb 0x3456 give 0x00123456. Both reads must succeed or aSerial
                // stays 0.
                result32Bit |= (System.Convert.ToUInt64(serMsb) << 16);
                result32Bit |= (System.Convert.ToUInt64(serLsb) << 0);
                aSerial = result32Bit;
            }

            return error;
        }
        /// <summary>
        /// Reads the EEPROM content which represents the factory setting of the sensor's flow calibration's scale factor.
        /// </summary>
        /// <param name="aScaleFactor">[out] The scale factor as read out from the sensor's EEPROM.</param>
        /// <returns></returns>
        public AppLayerError.Type GetScaleFactorFlow(out ushort aScaleFactor)
        {
            // The default of 1 is returned when the read fails, so callers that ignore the error
            // still get a scale factor that is not zero.
            aScaleFactor = 0x01;
            ushort eepromContent = 0x0000;
            AppLayerError.Type error = SetPointerAndRead(_PtrAdrEeScaleFactorFlow, out eepromContent);
            if (error == AppLayerError.Type.NoError)
            {
                aScaleFactor = eepromContent;
            }
            return error;
        }
        /// <summary>
        /// Reads the EEPROM content which represents the factory setting of the sensor's flow calibration's offset.
        /// </summary>
        /// <param name="aOffset">[out] The offset as read out from the sensor's EEPROM.</param>
        /// <returns></returns>
        public AppLayerError.Type GetOffsetFlow(out ushort aOffset)
        {
            // On a failed read the offset stays 0.
            aOffset = 0x00;
            ushort eepromContent = 0x0000;
            AppLayerError.Type error = SetPointerAndRead(_PtrAdrEeOffsetFlow, out eepromContent);
            if (error == AppLayerError.Type.NoError)
            {
                aOffset = eepromContent;
            }
            return error;
        }
        /// <summary>
        /// Reads the EEPROM content which represents the factory setting of the sensor's temperature calibration's scale factor.
        /// </summary>
        /// <param name="aScaleFactor">[out] The scale factor as read out from the sensor's EEPROM.</param>
        /// <returns></returns>
        public AppLayerError.Type GetScaleFactorTemp(out ushort aScaleFactor)
        {
            aScaleFactor = 0x01;
            ushort eepromContent = 0x0000;
            AppLayerError.Type error = SetPointerAndRead(_PtrAdrEeScaleFactorTemp, out eepromContent);
            if (error == AppLayerError.Type.NoError)
            {
                aScaleFactor = eepromContent;
            }
            return error;
        }
        /// <summary>
        /// Reads the EEPROM content which represents the factory setting of the sensor's temperature calibration's offset.
        /// </summary>
        /// <param name="aOffset">[out] The offset as read out from the sensor's EEPROM.</param>
        /// <returns></returns>
        public AppLayerError.Type GetOffsetTemp(out ushort aOffset)
        {
            aOffset = 0x00;
            ushort eepromContent = 0x0000;
            AppLayerError.Type error = SetPointerAndRead(_PtrAdrEeOffsetTemp, out eepromContent);
            if (error == AppLayerError.Type.NoError)
            {
                aOffset = eepromContent;
            }
            return error;
        }
        /// <summary>
        /// Decodes the flow unit word from three fields: bits 0-3 hold the prefix, bits 4-7 the
        /// time base and bits 8-12 the unit. For example 0x0835 gives milli, per second and liter.
        /// Unknown codes fall back to one, none and undefined. On a failed read aFlowUnit remains a
        /// freshly constructed UnitCode.
        /// </summary>
        public AppLayerError.Type GetFlowUnit(out UnitCode aFlowUnit)
        {
            AppLayerError.Type error = AppLayerError.Type.NoError;
            // initialize flow unit
            aFlowUnit = new UnitCode();
            ushort eepromContent = 0x0000;

            error = SetPointerAndRead(_PtrAdrEeFlowUnit, out eepromContent);
            
            if (error == AppLayerError.Type.NoError)
            {
                
                // interpret prefix nibble
                switch ((eepromContent & 0x0F))
                {
                    case 0x03:
                        aFlowUnit.Prefix.Val = Prefix.PrefixEnum.nano;
                        break;
                    case 0x04:
                        aFlowUnit.Prefix.Val = Prefix.PrefixEnum.micro;
                        break;
                    case 0x05:
                        aFlowUnit.Prefix.Val = Prefix.PrefixEnum.milli;
                        break;
                    case 0x06:
                        aFlowUnit.Prefix.Val = Prefix.PrefixEnum.centi;
                        break;
                    case 0x07:
                        aFlowUnit.Prefix.Val = Prefix.PrefixEnum.dezi;
                        break;
                    case 0x08:
                        aFlowUnit.Prefix.Val = Prefix.PrefixEnum.one;
                        break;
                    case 0x09:
                        aFlowUnit.Prefix.Val = Prefix.PrefixEnum.deca;
                        break;
                    case 0x0A:
                        aFlowUnit.Prefix.Val = Prefix.PrefixEnum.hecto;
                        break;
                    case 0x0B:
                        aFlowUnit.Prefix.Val = Prefix.PrefixEnum.kilo;
                        break;
                    case 0x0C:
                        aFlowUnit.Prefix.Val = Prefix.PrefixEnum.mega;
                        break;
                    case 0x0D:
                        aFlowUnit.Prefix.Val = Prefix.PrefixEnum.giga;
                        break;
                    default:
                        aFlowUnit.Prefix.Val = Prefix.PrefixEnum.one;
                        break;
                }

                // interpret time base nibble
                switch ((eepromContent & 0xF0) >> 4)
                {
                    case 0x00:
                        aFlowUnit.TimeBase.Val = TimeBase.TimeBaseEnum.none;
                        break;
                    case 0x01:
                        aFlowUnit.TimeBase.Val = TimeBase.TimeBaseEnum.perMicrosecond;
                        break;
                    case 0x02:
                        aFlowUnit.TimeBase.Val = TimeBase.TimeBaseEnum.perMillisecond;
                        break;
                    case 0x03:
                        aFlowUnit.TimeBase.Val = TimeBase.TimeBaseEnum.perSecond;
                        break;
                    case 0x04:
                        aFlowUnit.TimeBase.Val = TimeBase.TimeBaseEnum.perMinute;
                        break;
                    default:
                        aFlowUnit.TimeBase.Val = TimeBase.TimeBaseEnum.none;
                        break;
                }

                // get unit byte
                switch ((eepromContent & 0x1F00) >> 8)
                {
                    case 0x00:
                        aFlowUnit.Unit.Val = Unit.UnitEnum.normLiter;
                        break;
                    case 0x01:
                        aFlowUnit.Unit.Val = Unit.UnitEnum.StandardLiterT20P1013;
                        break;
                    case 0x02:
                        aFlowUnit.Unit.Val = Unit.UnitEnum.StandardLiterT15P1013;
                        break;
                    case 0x03:
                        aFlowUnit.Unit.Val = Unit.UnitEnum.StandardLiterT25P1013;
                        break;
                    case 0x08:
                        aFlowUnit.Unit.Val = Unit.UnitEnum.liter;
                        break;
                    case 0x09:
                        aFlowUnit.Unit.Val = Unit.UnitEnum.gram;
                        break;
                    case 0x10:
                        aFlowUnit.Unit.Val = Unit.UnitEnum.pascal;
                        break;
                    case 0x11:
                        aFlowUnit.Unit.Val = Unit.UnitEnum.bar;
                        break;
                    case 0x12:
                        aFlowUnit.Unit.Val = Unit.UnitEnum.meterH2O;
                        break;
                    case 0x13:
                        aFlowUnit.Unit.Val = Unit.UnitEnum.inchH2O;
                        break;
                    default:
                        aFlowUnit.Unit.Val = Unit.UnitEnum.undefined;
                        break;
                }
            }
            return error;
        }
        /// <summary>
        /// Changes setting of multiple measurand readout.
        /// </summary>
        public AppLayerError.Type MultipleMeasReadout(bool aAllowMultipleReadout)
        {

            AppLayerError.Type error;
            ushort readValue;
            // If the read fails, nothing is written and the read error is returned.
            error = ReadRegister(AtlasRegID.AdvUserReg1, out readValue);
            if(error == AppLayerError.Type.NoError)
            {
                if (aAllowMultipleReadout)
                {
                    // Clearing the three bits 6-8 (mask 0x01C0) allows multiple readout; setting
                    // them forbids it. All other bits of Advanced User Register 1 are kept through
                    // a read-modify-write.
                    readValue &= 0xFE3F;
                    error = WriteRegister(AtlasRegID.AdvUserReg1, readValue);
                }
                else
                {
                    readValue |= 0x1C0;
                    error = WriteRegister(AtlasRegID.AdvUserReg1, readValue);
                }
            }
            return error;
        }

        public AppLayerError.Type SoftReset()
        {
            // Sending pointer 0x2000 triggers the reset; the 20 ms wait gives the sensor time to
            // restart before the next command is sent, and it happens even when the transmit
            // failed.
            AppLayerError.Type error = SetPointer(0x2000);
            System.Threading.Thread.Sleep(20);
            return error;
        }

        #region public  members
        /// <summary>
        /// This enum is used to provide the different measure commands for two different actuation ways.
        /// </summary>
        public enum AtlasMeasureID
        {
            FlowMeas,
            TempMeas
        };

        /// <summary>
        /// This enum provides an identifier for applicable registers.
        /// </summary>
        public enum AtlasRegID
        {
            [System.ComponentModel.Description("User Register 1")]
            UserReg1,
            [System.ComponentModel.Description("User Register 2")]
            UserReg2,
            [System.ComponentModel.Description("Advanced User Register 1")]
            AdvUserReg1,
            [System.ComponentModel.Description("Advanced User Register 2")]
            AdvUserReg2,
            [System.ComponentModel.Description("Read Only Register 1")]
            ReadOnlyReg1,
            [System.ComponentModel.Description("Read Only Register 2")]
            ReadOnlyReg2,
            [System.ComponentModel.Description("Hidden Register 1")]
            HiddenReg1,
            [System.ComponentModel.Description("Hidden Register 2")]
            HiddenReg2,
            [System.ComponentModel.Description("Flow Factory Settings 1")]
            FlowFactSet1,
            [System.ComponentModel.Description("Flow Factory Settings 2")]
            FlowFactSet2,
            [System.ComponentModel.Description("Temperature Factory Settings 1")]
            TempFactSet1,
            [System.ComponentModel.Description("Temperature Factory Settings 2")]
            TempFactSet2,
            [System.ComponentModel.Description("XPD Register")]
            XpdReg,
            [System.ComponentModel.Description("CTRL Register")]
            CtrlReg,
            [System.ComponentModel.Description("D2F correction Register")]
            D2FCorrectionReg,
            [System.ComponentModel.Description("Status Register")]
            StatusReg,
            [System.ComponentModel.Description("ID Register")]
            IdReg
        };
        #endregion
        #region public properties
        /// <summary>
        /// gets or sets the I2C com port.
        /// </summary>
        public IComHwI2c I2cComHw { get; set; }

        public ComProtocolConfigI2c ComProtocolConfig { get; set; }

        public int Resolution
        {
            get
            {
                ushort regVal;
                if (ReadRegister(AtlasRegID.AdvUserReg1, out regVal) != AppLayerError.Type.NoError)
                {
                    throw new Exception("AtlasSensor.Resolution (get): could not read advanced user register 1.");
                }
                // Bit 0 of Advanced User Register 1 selects the resolution: set means 12 bit,
                // clear means 14 bit. Unlike the other members, this property throws on a
                // communication error instead of returning an error code.
                if ((regVal & 1) == 1) return 12;
                else return 14;
            }
            set
            {
                ushort regVal;
                if (ReadRegister(AtlasRegID.AdvUserReg1, out regVal) != AppLayerError.Type.NoError)
                {
                    throw new Exception("AtlasSensor.Resolution (set): could not read advanced user register 1.");
                }
                // Only 12 and 14 are accepted; any other value throws after the register has been
                // read but before anything is written, so the sensor is unchanged.
                if (value == 14) regVal &= 0xFFFE;
                else if (value == 12) regVal |= (1 << 0);
                else
                {
                    throw new Exception("AtlasSensor.Resolution (set): illegal resolution (" + value.ToString() + ").");
                }
                if (WriteRegister(AtlasRegID.AdvUserReg1, regVal) != AppLayerError.Type.NoError)
                {
                    throw new Exception("AtlasSensor.Resolution (set): could not writeback advanced user register 1.");
                }
            }
        }
        #endregion

        #region private functions
        private AppLayerError.Type SetPointer(ushort aPtrAddress)
        {
            ComData data = new ComData();
            // The pointer goes out as two bytes, high byte first; for example 0x31AE is sent as
            // 0x31 then 0xAE.
            data.Data.Add(System.Convert.ToByte((aPtrAddress & 0xFF00) >> 8));
            data.Data.Add(System.Convert.ToByte(aPtrAddress & 0x00FF));
            return I2cComHw.TransmitFrame(this.ComProtocolConfig, data);
        }

        private AppLayerError.Type SetPointerAndWrite(ushort aPtrAddress, ushort aWriteData)
        {
            ComData data = new ComData();
            data.Data.Add(System.Convert.ToByte((aPtrAddress & 0xFF00) >> 8));
            data.Data.Add(System.Convert.ToByte(aPtrAddress & 0x00FF));
            // The data word follows the pointer in the same frame, also high byte first.
            data.Data.Add(System.Convert.ToByte((aWriteData & 0xFF00) >> 8));
            data.Data.Add(System.Convert.ToByte(aWriteData & 0x00FF));
            return I2cComHw.TransmitFrame(this.ComProtocolConfig, data);
        }

        private AppLayerError.Type SetPointerAndRead(ushort aPtrAddress, out ushort aReadData)
        {
            AppLayerError.Type error = AppLayerError.Type.NoError;
            ComData data = new ComData();
            ComData readData = new ComData();
            aReadData = 0x0000;

            data.Data.Add(System.Convert.ToByte((aPtrAddress & 0xFF00) >> 8));
            data.Data.Add(System.Convert.ToByte(aPtrAddress & 0x00FF));

            error = I2cComHw.TransmitFrame(this.ComProtocolConfig, data);
            if (error == AppLayerError.Type.NoError)
            {
                error = I2cComHw.ReceiveFrame(this.ComProtocolConfig, 2, out readData);
            }
            if (error == AppLayerError.Type.NoError)
            {
                // Exactly two bytes are requested, and the first received byte is the most
                // significant one.
                aReadData = System.Convert.ToUInt16((readData.Data[0]<<8) | readData.Data[1]);
            }
            
            return error;
        }

        private AppLayerError.Type Read(out ushort aReadData)
        {
            AppLayerError.Type error = AppLayerError.Type.NoError;
            ComData readData = new ComData();
            aReadData = 0x0000;
            error = I2cComHw.ReceiveFrame(this.ComProtocolConfig, 2, out readData);
            if (error == AppLayerError.Type.NoError)
            {
                aReadData = System.Convert.ToUInt16((readData.Data[0] << 8) | readData.Data[1]);
            }
            return error;
        }
        #endregion

    }
}
