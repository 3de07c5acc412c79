/*
 * Talks to a temperature and humidity sensor over an I2C link, turning method calls into 16-bit
 * command words and decoding the bytes the device sends back. Every transfer starts with
 * SetPointer, which sends a 2-byte command big-endian; readers then call ReceiveFrame on the same
 * IComHwI2c for 2 or 4 bytes, and writers add a 16-bit payload via SetPointerAndWrite. Each
 * multi-step sequence runs inside lock (I2cComHw), so the command and its reply cannot interleave
 * with other code locking the same hardware object. Generic register access is gated by the
 * _AvailableRegisters table, which the constructor seeds and SetAccessibleRegisters replaces. Bad
 * arguments throw System.Exception, while bus failures come back as AppLayerError.Type values.
 */
using System.ComponentModel;
using System;
using System.Collections.Generic;


namespace SensorViewer
{
    /// <summary>
    /// Sensor driver built on Sensor; it holds the I2C hardware, its protocol settings and a
    /// per-product table of the registers that ReadRegister and WriteRegister may touch.
    /// </summary>
    public class MonsunSensor : Sensor
    {
        /// <summary>
        /// Output rate for periodic mode; StartPeriodicMeasurement maps each value, together with a
        /// repeatability, to one Periodic* command code.
        /// </summary>
        public enum MonsunAcquisitionFrequencyID
        {
            Freq0_5Mps = 0,
            Freq1Mps = 1,
            Freq2Mps = 2,
            Freq4Mps = 3,
            Freq10Mps = 4
        };

        /// <summary>
        /// Selects which of the four alert thresholds ReadAlertLimits or WriteAlertLimits
        /// addresses; each maps to a separate read code (0xE1xx) and write code (0x61xx).
        /// </summary>
        public enum MonsunAlertLimitID
        {
            LowSetLimit = 0,
            LowClearLimit = 1,
            HighSetLimit = 2,
            HighClearLimit = 3
        };

        /// <summary>
        /// Measure accepts only ClockStrechingEnabled; passing ClockStrechingDisabled throws before
        /// any bus traffic.
        /// </summary>
        public enum MonsunMeasureID
        {
            ClockStrechingEnabled = 0,
            ClockStrechingDisabled = 1
        };

        /// <summary>
        /// 16-bit codes sent as the first two bytes of a frame, covering register addresses and
        /// command words alike; the Description strings give readable names, and the conversion in
        /// ReadRegister relies on every value fitting in 16 bits.
        /// </summary>
        public enum MonsunRegID : uint
        {
            [Description("Serial0 Register")]
            Serial0Reg = 0xF301,
            [Description("Serial1 Register")]
            Serial1Reg = 0xF30A,
            [Description("Elara User Register")]
            ElaraUserReg = 0xF317,
            [Description("Alert Config Register")]
            AlertCfgReg = 0xF31C,
            [Description("Access Register")]
            AccessReg = 0xF326,
            [Description("System Status Register")]
            SysStatReg = 0xF32D,
            [Description("Scan Register")]
            ScanReg = 0xF368,
            [Description("ID Register")]
            IDReg = 0xF375,
            [Description("Die Position Register")]
            DiePosReg = 0xF37E,
            [Description("Timer Counter Load Fine Register")]
            TimerCntLoadFineReg = 0xF086,
            [Description("Timer Counter Load Coarse Register")]
            TimerCntLoadCoarseReg = 0xF08D,
            [Description("Timer Counter Value Coarse Register")]
            TimerCntValueCoarseReg = 0xF090,
            [Description("Timer Counter Value Fine Register")]
            TimerCntValueFineReg = 0xF09B,
            [Description("Timer Config Register")]
            TimerCfgReg = 0xF0A1,
            [Description("Timer Status Register")]
            TimerStatusReg = 0xF0AA,

            //commands
            [Description("Measure Command, Clock Stretching, High Repeatability")]
            MeasClkStrHigh = 0x2C06,
            [Description("Measure Command, Clock Stretching, Medium Repeatability")]
            MeasClkStrMedium = 0x2C0D,
            [Description("Measure Command, Clock Stretching, Low Repeatability")]
            MeasClkStrLow = 0x2C10,

            [Description("Measure Command, Polling, High Repeatability")]
            MeasClkPollHigh = 0x2400,
            [Description("Measure Command, Polling, Medium Repeatability")]
            MeasClkPollMedium = 0x240B,
            [Description("Measure Command, Polling, Low Repeatability")]
            MeasClkPollLow = 0x2416,

            /// <summary>
            /// Periodic codes grouped by rate; the second byte of each code encodes the
            /// repeatability, and StartPeriodicMeasurement uses the same values as literals.
            /// </summary>
            [Description("Periodic Measurement, 0.5 mps, High Repeatability")]
            Periodic0_5High = 0x2032,
            [Description("Periodic Measurement, 0.5 mps, Medium Repeatability")]
            Periodic0_5Medium = 0x2024,
            [Description("Periodic Measurement, 0.5 mps, Low Repeatability")]
            Periodic0_5Low = 0x202F,

            [Description("Periodic Measurement, 1 mps, High Repeatability")]
            Periodic1High = 0x2130,
            [Description("Periodic Measurement, 1 mps, Medium Repeatability")]
            Periodic1Medium = 0x2126,
            [Description("Periodic Measurement, 1 mps, Low Repeatability")]
            Periodic1Low = 0x212D,

            [Description("Periodic Measurement, 2 mps, High Repeatability")]
            Periodic2High = 0x2236,
            [Description("Periodic Measurement, 2 mps, Medium Repeatability")]
            Periodic2Medium = 0x2220,
            [Description("Periodic Measurement, 2 mps, Low Repeatability")]
            Periodic2Low = 0x222B,

            [Description("Periodic Measurement, 4 mps, High Repeatability")]
            Periodic4High = 0x2334,
            [Description("Periodic Measurement, 4 mps, Medium Repeatability")]
            Periodic4Medium = 0x2322,
            [Description("Periodic Measurement, 4 mps, Low Repeatability")]
            Periodic4Low = 0x2329,

            [Description("Periodic Measurement, 10 mps, High Repeatability")]
            Periodic10High = 0x2737,
            [Description("Periodic Measurement, 10 mps, Medium Repeatability")]
            Periodic10Medium = 0x2721,
            [Description("Periodic Measurement, 10 mps, Low Repeatability")]
            Periodic10Low = 0x272A,


            /// <summary>
            /// ART variants; StartPeriodicMeasurement only ever sends Periodic4High_ART (0x2B32)
            /// from this group.
            /// </summary>
            [Description("Periodic Measurement, 0.5 mps, High Repeatability with ART")]
            Periodic0_5High_ART = 0x2834,
            [Description("Periodic Measurement, 0.5 mps, Medium Repeatability with ART")]
            Periodic0_5Medium_ART = 0x2822,
            [Description("Periodic Measurement, 0.5 mps, Low Repeatability with ART")]
            Periodic0_5Low_ART = 0x2829,

            [Description("Periodic Measurement, 1 mps, High Repeatability with ART")]
            Periodic1High_ART = 0x2936,
            [Description("Periodic Measurement, 1 mps, Medium Repeatability with ART")]
            Periodic1Medium_ART = 0x2920,
            [Description("Periodic Measurement, 1 mps, Low Repeatability with ART")]
            Periodic1Low_ART = 0x292B,

            [Description("Periodic Measurement, 2 mps, High Repeatability with ART")]
            Periodic2High_ART = 0x2A30,
            [Description("Periodic Measurement, 2 mps, Medium Repeatability with ART")]
            Periodic2Medium_ART = 0x2A26,
            [Description("Periodic Measurement, 2 mps, Low Repeatability with ART")]
            Periodic2Low_ART = 0x2A2D,

            [Description("Periodic Measurement, 4 mps, High Repeatability with ART")]
            Periodic4High_ART = 0x2B32,
            [Description("Periodic Measurement, 4 mps, Medium Repeatability with ART")]
            Periodic4Medium_ART = 0x2B24,
            [Description("Periodic Measurement, 4 mps, Low Repeatability with ART")]
            Periodic4Low_ART = 0x2B2F,

            [Description("Periodic Measurement, 10 mps, High Repeatability with ART")]
            Periodic10High_ART = 0x2F31,
            [Description("Periodic Measurement, 10 mps, Medium Repeatability with ART")]
            Periodic10Medium_ART = 0x2F27,
            [Description("Periodic Measurement, 10 mps, Low Repeatability with ART")]
            Periodic10Low_ART = 0x2F2C,

            // alert limits
            [Description("Read: Low Alert Limit Set")]
            AlertLimitLowSetRead = 0xE102,
            [Description("Read: Low Alert Limit Clear")]
            AlertLimitLowClearRead = 0xE109,
            [Description("Read: High Alert Limit Set")]
            AlertLimitHighSetRead = 0xE11F,
            [Description("Read: High Alert Limit Clear")]
            AlertLimitHighClearRead = 0xE114,

            [Description("Write: Low Alert Limit Set")]
            AlertLimitLowSetWrite = 0x6100,
            [Description("Write: Low Alert Limit Clear")]
            AlertLimitLowClearWrite = 0x610B,
            [Description("Write: High Alert Limit Set")]
            AlertLimitHighSetWrite = 0x611D,
            [Description("Write: High Alert Limit Clear")]
            AlertLimitHighClearWrite = 0x6116,

            // function commands
            [Description("Enable Heater")]
            FunctionHeaterEnable = 0x306D,
            [Description("Disable Heater")]
            FunctionHeaterDisable = 0x3066,
            [Description("Clear Status Rregister")]
            FunctionClearStatusRegister = 0x3041,
            [Description("Read Serial Number")]
            FunctionSerialNumber = 0x3780,
            [Description("Fetch Data")]
            FunctionFetchData = 0xE000,
            [Description("SoftReset")]
            FunctionSoftReset = 0x30A2,
        };

        /// <summary>
        /// Repeatability level; every switch on it throws in its default branch, so only these
        /// three values reach the bus.
        /// </summary>
        public enum MonsunRepeatabilityID
        {
            LowRepeatability = 0,
            MediumRepeatability = 1,
            HighRepeatability = 2
        };


        //public methods
        
        public MonsunSensor(IComHwI2c aComHw, ComProtocolConfigI2c aComProtocolConfig)
            : base()
        {
            I2cComHw = aComHw;
            ComProtocolConfig = aComProtocolConfig;
            _AvailableRegisters = new Dictionary<MonsunRegID, RegInfo>();
            _AvailableRegisters.Add(MonsunRegID.IDReg, new RegInfo("ID Register", RegInfo.AccRight.Read, 16));
            _AvailableRegisters.Add(MonsunRegID.SysStatReg, new RegInfo("System Status Register", RegInfo.AccRight.ReadWrite, 16));
        }

        /// <summary>
        /// Replaces the whole register table; the old entries are cleared first, so a register
        /// missing from the list becomes inaccessible. A duplicate key makes Dictionary.Add throw
        /// ArgumentException partway through, leaving only the entries added before it.
        /// </summary>
        public void SetAccessibleRegisters(System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<MonsunRegID, RegInfo>> aAccessibleRegs)
        {
            _AvailableRegisters.Clear();
            foreach (System.Collections.Generic.KeyValuePair<MonsunRegID, RegInfo> kvp in aAccessibleRegs)
            {
                // The value stored is the result of Clone(), not the caller's RegInfo instance, so
                // later changes to the caller's objects do not reach this table.
                _AvailableRegisters.Add(kvp.Key, (RegInfo)kvp.Value.Clone());
            }
        }

        /// <summary>
        /// Returns every table entry, each with a cloned RegInfo, so callers can inspect the table
        /// without editing it; an empty table gives an empty list.
        /// </summary>
        public System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<MonsunRegID, RegInfo>> GetAllAccessibleRegisters()
        {
            System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<MonsunRegID, RegInfo>> returnValue = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<MonsunRegID, RegInfo>>();
            foreach (System.Collections.Generic.KeyValuePair<MonsunRegID, RegInfo> kvp in _AvailableRegisters)
            {
                returnValue.Add(new System.Collections.Generic.KeyValuePair<MonsunRegID, RegInfo>(kvp.Key, (RegInfo)kvp.Value.Clone()));
            }
            return returnValue;
        }

        /// <summary>
        /// Filters the table by access right: a Read request matches Read and ReadWrite entries, a
        /// Write request matches Write and ReadWrite, and a ReadWrite request matches only
        /// ReadWrite. For example, with the constructor's defaults a Write request returns only
        /// SysStatReg.
        /// </summary>
        public List<KeyValuePair<MonsunRegID, RegInfo>> GetAccessibleRegisters(RegInfo.AccRight aRequiredAccRight)
        {
            System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<MonsunRegID, RegInfo>> returnValue = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<MonsunRegID, RegInfo>>();
            foreach (System.Collections.Generic.KeyValuePair<MonsunRegID, RegInfo> kvp in _AvailableRegisters)
            {
                // The switch sits inside the loop, so an unrecognised access right throws only if
                // the table has at least one entry; with an empty table the method returns an
                // empty list instead.
                switch (aRequiredAccRight)
                {
                    case RegInfo.AccRight.Read:
                        if ((kvp.Value.AccessRights == RegInfo.AccRight.Read) || (kvp.Value.AccessRights == RegInfo.AccRight.ReadWrite))
                        {
                            returnValue.Add(new System.Collections.Generic.KeyValuePair<MonsunRegID, RegInfo>(kvp.Key, (RegInfo)kvp.Value.Clone()));
                        }
                        break;
                    case RegInfo.AccRight.Write:
                        if ((kvp.Value.AccessRights == RegInfo.AccRight.Write) || (kvp.Value.AccessRights == RegInfo.AccRight.ReadWrite))
                        {
                            returnValue.Add(new System.Collections.Generic.KeyValuePair<MonsunRegID, RegInfo>(kvp.Key, (RegInfo)kvp.Value.Clone()));
                        }
                        break;
                    case RegInfo.AccRight.ReadWrite:
                        if (kvp.Value.AccessRights == RegInfo.AccRight.ReadWrite)
                        {
                            returnValue.Add(new System.Collections.Generic.KeyValuePair<MonsunRegID, RegInfo>(kvp.Key, (RegInfo)kvp.Value.Clone()));
                        }
                        break;
                    default:
                        throw new System.Exception("MonsunSensor.GetAccessibleRegisters: unknown access right (" + aRequiredAccRight.ToString() + ").");
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Reads a 16-bit register value after checking the table; a missing register or one
        /// without read access throws, while bus problems are returned as the error code with
        /// aValue left at 0.
        /// </summary>
        public AppLayerError.Type ReadRegister(MonsunRegID aRegister, out ushort aValue)
        {
            if (!_AvailableRegisters.ContainsKey(aRegister))
            {
                throw new System.Exception("MonsunSensor.ReadRegister: the register '" + aRegister.ToString() + "' is not available for this sensor product.");
            }
            if ((_AvailableRegisters[aRegister].AccessRights != RegInfo.AccRight.Read) && (_AvailableRegisters[aRegister].AccessRights != RegInfo.AccRight.ReadWrite))
            {
                throw new System.Exception("MonsunSensor.ReadRegister: the register '" + aRegister.ToString() + "' is not available for read access.");
            }

            // The enum value is the register's 16-bit pointer, e.g. IDReg becomes 0xF375, sent as
            // bytes 0xF3 0x75 before the 2-byte reply is read.
            return SetPointerAndRead(Convert.ToUInt16(aRegister), out aValue);
        }

        /// <summary>
        /// Write counterpart of ReadRegister: the register must be in the table with Write or
        /// ReadWrite access or an exception is thrown, then pointer and value go out in one 4-byte
        /// frame.
        /// </summary>
        public AppLayerError.Type WriteRegister(MonsunRegID aRegister, ushort aValue)
        {
            if (!_AvailableRegisters.ContainsKey(aRegister))
            {
                throw new System.Exception("MonsunSensor.WriteRegister: the register '" + aRegister.ToString() + "' is not available for this sensor product.");
            }
            if ((_AvailableRegisters[aRegister].AccessRights != RegInfo.AccRight.Write) && (_AvailableRegisters[aRegister].AccessRights != RegInfo.AccRight.ReadWrite))
            {
                throw new System.Exception("MonsunSensor.WriteRegister: the register '" + aRegister.ToString() + "' is not available for write access.");
            }

            return SetPointerAndWrite(Convert.ToUInt16(aRegister), aValue);
        }


        /// <summary>
        /// Runs one clock-stretching measurement: it sends the command for the chosen
        /// repeatability, then reads 4 bytes holding two big-endian 16-bit raw values, temperature
        /// first and humidity second.
        /// </summary>
        public AppLayerError.Type Measure(MonsunMeasureID aMeasureType, MonsunRepeatabilityID aMeasureRepeatability, out ushort aMeasuredTempValue, out ushort aMeasuredHumiValue)
        {
            AppLayerError.Type returnValue;

            // These literals equal MeasClkStrLow, MeasClkStrMedium and MeasClkStrHigh in
            // MonsunRegID.
            ushort command = 0;
            if (MonsunMeasureID.ClockStrechingEnabled == aMeasureType)
            {
                switch (aMeasureRepeatability)
                {
                    case MonsunRepeatabilityID.LowRepeatability:
                        command = 0x2C10;
                        break;
                    case MonsunRepeatabilityID.MediumRepeatability:
                        command = 0x2C0D;
                        break;
                    case MonsunRepeatabilityID.HighRepeatability:
                        command = 0x2C06;
                        break;
                    default:
                        throw new System.Exception("MonsunSensor.Measure: illegal repeatability for humi measurement (" + aMeasureRepeatability.ToString() + ").");
                }
            }
            else
            {
                throw new System.Exception("MonsunSensor.Mesure: unknown measure enum value '" + aMeasureType.ToString() + "'.");
            }

            // The lock keeps the command write and the 4-byte read together, so another thread
            // sharing I2cComHw cannot insert a transfer between them.
            lock (I2cComHw)
            {
                returnValue = SetPointer(command);
                if (returnValue == AppLayerError.Type.NoError)
                {
                    ComData receivedData;
                    returnValue = I2cComHw.ReceiveFrame(ComProtocolConfig, 4, out receivedData);
                    if (returnValue == AppLayerError.Type.NoError)
                    {
                        // Bytes are combined big-endian: a reply of 0x66 0x22 0x8A 0x3D gives
                        // temperature 0x6622 and humidity 0x8A3D.
                        aMeasuredTempValue = Convert.ToUInt16(((uint)(receivedData.Data[0]) << 8) | receivedData.Data[1]);
                        aMeasuredHumiValue = Convert.ToUInt16(((uint)(receivedData.Data[2]) << 8) | receivedData.Data[3]);
                    }
                    else
                    {
                        // Both out values must be assigned on every path; 0 marks that no data was
                        // read.
                        aMeasuredTempValue = 0;
                        aMeasuredHumiValue = 0;
                    }
                }
                else 
                {
                    aMeasuredTempValue = 0;
                    aMeasuredHumiValue = 0;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Starts periodic acquisition by sending one command chosen from rate, repeatability and
        /// the ART flag, then sends 0xE000 (FunctionFetchData) so the device is ready for the
        /// buffer reads in ReadMeasurmentBuffer.
        /// </summary>
        public AppLayerError.Type StartPeriodicMeasurement(MonsunAcquisitionFrequencyID aAcquisitionFrequency, MonsunRepeatabilityID aMeasureRepeatability, bool aArtOn)
        {
            AppLayerError.Type returnValue;

            System.UInt16 command = 0;
            // With ART on, only Freq4Mps with HighRepeatability is accepted, giving 0x2B32; any
            // other pair throws before the bus is touched.
            if (aArtOn)
            {
                if (MonsunAcquisitionFrequencyID.Freq4Mps == aAcquisitionFrequency)
                {
                    if (MonsunRepeatabilityID.HighRepeatability == aMeasureRepeatability)
                    {
                        command = 0x2B32;
                    }
                    else
                    {
                        throw new System.Exception("MonsunSensor.StartPeriodicMeasurement: illegal repeatability with ART on (" + aMeasureRepeatability.ToString() + ").");
                    }
                }
                else
                {
                    throw new System.Exception("MonsunSensor.StartPeriodicMeasurement: illegal acquisition frequency with ART on (" + aAcquisitionFrequency.ToString() + ").");
                }
            }
            else
            {
                // Without ART each rate and repeatability pair maps to its Periodic* code, e.g.
                // Freq2Mps with MediumRepeatability gives 0x2220 (Periodic2Medium).
                switch (aAcquisitionFrequency)
                {
                    case MonsunAcquisitionFrequencyID.Freq0_5Mps:
                        switch (aMeasureRepeatability)
                        {
                            case MonsunRepeatabilityID.LowRepeatability:
                                command = 0x202F;
                                break;
                            case MonsunRepeatabilityID.MediumRepeatability:
                                command = 0x2024;
                                break;
                            case MonsunRepeatabilityID.HighRepeatability:
                                command = 0x2032;
                                break;
                            default:
                                throw new System.Exception("MonsunSensor.StartPeriodicMeasurement: illegal repeatability for humi measurement (" + aMeasureRepeatability.ToString() + ").");
                        }
                        break;
                    case MonsunAcquisitionFrequencyID.Freq1Mps:
                        switch (aMeasureRepeatability)
                        {
                            case MonsunRepeatabilityID.LowRepeatability:
                                command = 0x212D;
                                break;
                            case MonsunRepeatabilityID.MediumRepeatability:
                                command = 0x2126;
                                break;
                            case MonsunRepeatabilityID.HighRepeatability:
                                command = 0x2130;
                                break;
                            default:
                                throw new System.Exception("MonsunSensor.StartPeriodicMeasurement: illegal repeatability for humi measurement (" + aMeasureRepeatability.ToString() + ").");
                        }
                        break;
                    case MonsunAcquisitionFrequencyID.Freq2Mps:
                        switch (aMeasureRepeatability)
                        {
                            case MonsunRepeatabilityID.LowRepeatability:
                                command = 0x222B;
                                break;
                            case MonsunRepeatabilityID.MediumRepeatability:
                                command = 0x2220;
                                break;
                            case MonsunRepeatabilityID.HighRepeatability:
                                command = 0x2236;
                                break;
                            default:
                                throw new System.Exception("MonsunSensor.StartPeriodicMeasurement: illegal repeatability for humi measurement (" + aMeasureRepeatability.ToString() + ").");
                        }
                        break;
                    case MonsunAcquisitionFrequencyID.Freq4Mps:
                        switch (aMeasureRepeatability)
                        {
                            case MonsunRepeatabilityID.LowRepeatability:
                                command = 0x2329;
                                break;
                            case MonsunRepeatabilityID.MediumRepeatability:
                                command = 0x2322;
                                break;
                            case MonsunRepeatabilityID.HighRepeatability:
                                command = 0x2334;
                                break;
                            default:
                                throw new System.Exception("MonsunSensor.StartPeriodicMeasurement: illegal repeatability for humi measurement (" + aMeasureRepeatability.ToString() + ").");
                        }
                        break;
                    case MonsunAcquisitionFrequencyID.Freq10Mps:
                        switch (aMeasureRepeatability)
                        {
                            case MonsunRepeatabilityID.LowRepeatability:
                                command = 0x272A;
                                break;
                            case MonsunRepeatabilityID.MediumRepeatability:
                                command = 0x2721;
                                break;
                            case MonsunRepeatabilityID.HighRepeatability:
                                command = 0x2737;
                                break;
                            default:
                                throw new System.Exception("MonsunSensor.StartPeriodicMeasurement: illegal repeatability for humi measurement (" + aMeasureRepeatability.ToString() + ").");
                        }
                        break;
                    default:
                        throw new System.Exception("MonsunSensor.StartPeriodicMeasurement: illegal acquisition frequency (" + aAcquisitionFrequency.ToString() + ").");
                }
            }

            // The result of the follow-up 0xE000 write is not checked; the return value reflects
            // only the start command.
            lock (I2cComHw)
            {
                returnValue = SetPointer(command);
                if (returnValue == AppLayerError.Type.NoError)
                {
                    SetPointer(0xE000);
                }
            }
            return returnValue;
        }


        /// <summary>
        /// Fetches one periodic result: it sends 0xE000 once, then keeps requesting 4 bytes while
        /// the device answers with MissingAck (no data ready yet), decoding temperature and
        /// humidity big-endian on success.
        /// </summary>
        public AppLayerError.Type ReadMeasurmentBuffer(out UInt16 aTemperatureTicks, out UInt16 aHumidityTicks)
        {
            aTemperatureTicks = 0;
            aHumidityTicks = 0;

            AppLayerError.Type returnValue;
            ComData receivedData;
            // The 2500 ms limit is measured from here, before the lock is taken, so time spent
            // waiting for the lock and writing the pointer counts toward it.
            System.DateTime pollStart = System.DateTime.Now;

            bool bMissingAckOccurred = false;

            lock (I2cComHw)
            {
                returnValue = SetPointer(0xE000);
                if (returnValue == AppLayerError.Type.NoError)
                {
                    // The loop ends in three ways: a successful frame sets the flag, any error
                    // other than MissingAck breaks with that error, or the elapsed time passes
                    // 2500 ms and PollTimeout is returned.
                    while (false == bMissingAckOccurred)
                    {
                        returnValue = I2cComHw.ReceiveFrame(ComProtocolConfig, 4, out receivedData);
                        if (returnValue == AppLayerError.Type.NoError)
                        {
                            bMissingAckOccurred = true;
                            aTemperatureTicks = Convert.ToUInt16((int)receivedData.Data[0] << 8 | receivedData.Data[1]);
                            aHumidityTicks = Convert.ToUInt16((int)receivedData.Data[2] << 8 | receivedData.Data[3]);
                        }
                        else if (returnValue != AppLayerError.Type.MissingAck)
                        {
                            //communication error occurred
                            break;
                        }

                        if (System.DateTime.Now.Subtract(pollStart).TotalMilliseconds > 2500)
                        {
                            returnValue = AppLayerError.Type.PollTimeout;
                            break;
                        }
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Same polling scheme as the two-value overload but requests only 2 bytes, so only the
        /// temperature word is decoded; with no successful frame aTemperatureTicks stays 0.
        /// </summary>
        public AppLayerError.Type ReadMeasurmentBuffer(out UInt16 aTemperatureTicks)
        {
            aTemperatureTicks = 0;

            AppLayerError.Type returnValue;
            ComData receivedData;
            System.DateTime pollStart = System.DateTime.Now;

            bool bMissingAckOccurred = false;

            lock (I2cComHw)
            {
                returnValue = SetPointer(0xE000);
                if (returnValue == AppLayerError.Type.NoError)
                {
                    while (false == bMissingAckOccurred)
                    {
                        // The retry only repeats the receive, not the 0xE000 write, so the pointer
                        // sent before the loop stays in effect for every attempt.
                        returnValue = I2cComHw.ReceiveFrame(ComProtocolConfig, 2, out receivedData);
                        if (returnValue == AppLayerError.Type.NoError)
                        {
                            bMissingAckOccurred = true;
                            aTemperatureTicks = Convert.ToUInt16((int)receivedData.Data[0] << 8 | receivedData.Data[1]);
                        }
                        else if (returnValue != AppLayerError.Type.MissingAck)
                        {
                            //communication error occurred
                            break;
                        }

                        if (System.DateTime.Now.Subtract(pollStart).TotalMilliseconds > 2500)
                        {
                            returnValue = AppLayerError.Type.PollTimeout;
                            break;
                        }
                    }
                }
            }

            return returnValue;

        }

        /// <summary>
        /// Sends the FunctionHeaterEnable code alone; SetPointer takes the lock itself, so no outer
        /// lock is needed for this single frame.
        /// </summary>
        public AppLayerError.Type EnableHeater()
        {
            return SetPointer(0x306D);
        }

        /// <summary>
        /// Sends the FunctionHeaterDisable code as a single 2-byte frame, the same way as
        /// EnableHeater.
        /// </summary>
        public AppLayerError.Type DisbaleHeater()
        {
            return SetPointer(0x3066);
        }

        /// <summary>
        /// Reads one alert threshold: the 2-byte reply packs 7 humidity bits in the top of byte 0
        /// and 9 temperature bits in byte 0 bit 0 plus all of byte 1, which are spread back into
        /// the high bits of two 16-bit tick values.
        /// </summary>
        public AppLayerError.Type ReadAlertLimits(MonsunAlertLimitID aLimitType, out UInt16 aTemperatureTicks, out UInt16 aHumidityTicks)
        {
            AppLayerError.Type returnValue;

            ComData receivedData;
            UInt16 pointer = 0;
            // Each limit type maps to its read code from MonsunRegID; the throw runs before any
            // bus traffic.
            switch (aLimitType)
            {
                case MonsunAlertLimitID.LowSetLimit:
                    pointer = 0xE102;
                    break;
                case MonsunAlertLimitID.LowClearLimit:
                    pointer = 0xE109;
                    break;
                case MonsunAlertLimitID.HighSetLimit:
                    pointer = 0xE11F;
                    break;
                case MonsunAlertLimitID.HighClearLimit:
                    pointer = 0xE114;
                    break;
                default:
                    throw new System.Exception("MonsunSensor.ReadAlertLimits: illegal MonsunAlertLimitID");
            }

            aTemperatureTicks = 0;
            aHumidityTicks = 0;
            lock (I2cComHw)
            {
                returnValue = SetPointer(pointer);
                if (returnValue == AppLayerError.Type.NoError)
                {
                    returnValue = I2cComHw.ReceiveFrame(ComProtocolConfig, 2, out receivedData);
                    if (returnValue == AppLayerError.Type.NoError)
                    {
                        // Example: reply 0x35 0x66 gives temperature (1 << 15) | (0x66 << 7) =
                        // 0xB300 and humidity 0x3500 & 0xFE00 = 0x3400; the low bits of both
                        // values are always 0.
                        aTemperatureTicks = Convert.ToUInt16(((receivedData.Data[0] & 0x01) << 15) | (receivedData.Data[1] << 7));
                        aHumidityTicks = Convert.ToUInt16((receivedData.Data[0] << 8) & 0xFE00);
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Writes one alert threshold by packing the top 7 bits of the humidity ticks and the top 9
        /// bits of the temperature ticks into one 16-bit word sent after the limit's write code.
        /// </summary>
        public AppLayerError.Type WriteAlertLimits(MonsunAlertLimitID aLimitType, UInt16 aTemperatureTicks, UInt16 aHumidityTicks)
        {
            ComData sendData = new ComData();
            UInt16 pointer = 0;
            switch (aLimitType)
            {
                case MonsunAlertLimitID.LowSetLimit:
                    pointer = 0x6100;
                    break;
                case MonsunAlertLimitID.LowClearLimit:
                    pointer = 0x610B;
                    break;
                case MonsunAlertLimitID.HighSetLimit:
                    pointer = 0x611D;
                    break;
                case MonsunAlertLimitID.HighClearLimit:
                    pointer = 0x6116;
                    break;
                default:
                    throw new System.Exception("MonsunSensor.WriteAlertLimits: illegal MonsunAlertLimitID");
            }
            // Example: humidity 0x3400 and temperature 0xB300 pack to 0x3400 | 0x166 = 0x3566,
            // sent as 0x61 0x1D 0x35 0x66 for HighSetLimit; ReadAlertLimits decodes 0x35 0x66 back
            // to the same values, while the dropped low bits are lost.
            return SetPointerAndWrite(pointer, Convert.ToUInt16((aHumidityTicks & 0xFE00) | ((aTemperatureTicks >> 7) & 0x01FF)));
        }


        /// <summary>
        /// Sends FunctionSerialNumber and reads 4 bytes, assembling them big-endian into the low 32
        /// bits of aSerial; e.g. 0x12 0x34 0x56 0x78 gives 0x12345678, and on any error aSerial
        /// stays 0.
        /// </summary>
        public AppLayerError.Type GetChipSerial(out UInt64 aSerial)
        {
            aSerial = 0;
            AppLayerError.Type returnValue;
            lock (I2cComHw)
            {
                returnValue = SetPointer(0x3780);
                if (returnValue == AppLayerError.Type.NoError)
                {
                    ComData receivedData;
                    returnValue = I2cComHw.ReceiveFrame(ComProtocolConfig, 4, out receivedData);
                    if (returnValue == AppLayerError.Type.NoError)
                    {
                        aSerial = Convert.ToUInt64(((UInt64)receivedData.Data[0] << 24) | ((UInt64)receivedData.Data[1] << 16) | ((UInt64)receivedData.Data[2] << 8) | receivedData.Data[3]);
                    }
                }
            }
            return returnValue;

        }

        /// <summary>
        /// This instance is both the transport and the lock object for every bus sequence, so all
        /// code locking the same IComHwI2c instance, including other sensors sharing it, has its
        /// transfers serialised.
        /// </summary>
        public IComHwI2c I2cComHw { get; set; }
        public ComProtocolConfigI2c ComProtocolConfig { get; set; }

        /// <summary>
        /// Sends a 16-bit command or register pointer as 2 bytes, high byte first: 0xE000 goes out
        /// as 0xE0 0x00. Other methods call it inside their own lock on the same object; C# locks
        /// are re-entrant for the owning thread, so the nested lock does not block.
        /// </summary>
        private AppLayerError.Type SetPointer(UInt16 aPointer)
        {
            AppLayerError.Type returnValue;

            ComData sendData = new ComData();
            lock (I2cComHw)
            {
                sendData.Data.Add(Convert.ToByte(aPointer >> 8));
                sendData.Data.Add(Convert.ToByte(aPointer & 0xFF));
                returnValue = I2cComHw.TransmitFrame(ComProtocolConfig, sendData);
            }

            return returnValue;
        }

        /// <summary>
        /// Sends pointer and data as one 4-byte big-endian frame, e.g. pointer 0xF32D with value
        /// 0x0102 becomes 0xF3 0x2D 0x01 0x02.
        /// </summary>
        private AppLayerError.Type SetPointerAndWrite(UInt16 aPointer, UInt16 aWriteData)
        {
            AppLayerError.Type returnValue;

            ComData sendData = new ComData();
            lock (I2cComHw)
            {
                sendData.Data.Add(Convert.ToByte(aPointer >> 8));
                sendData.Data.Add(Convert.ToByte(aPointer & 0xFF));
                sendData.Data.Add(Convert.ToByte(aWriteData >> 8));
                sendData.Data.Add(Convert.ToByte(aWriteData & 0xFF));
                returnValue = I2cComHw.TransmitFrame(ComProtocolConfig, sendData);
            }

            return returnValue;
        }

        /// <summary>
        /// Writes the pointer, then reads a 2-byte big-endian reply under one lock; if the pointer
        /// write fails the reply is not read and aReadData stays 0.
        /// </summary>
        private AppLayerError.Type SetPointerAndRead(UInt16 aPointer, out UInt16 aReadData)
        {
            aReadData = 0;

            AppLayerError.Type returnValue;

            lock (I2cComHw)
            {
                returnValue = SetPointer(aPointer);
                if (returnValue != AppLayerError.Type.NoError)
                {
                    // Returning from inside the lock statement still releases the lock.
                    return returnValue;
                }

                ComData receivedData;
                returnValue = I2cComHw.ReceiveFrame(ComProtocolConfig, 2, out receivedData);
                if (returnValue == AppLayerError.Type.NoError)
                {
                    // Example: reply bytes 0x12 0x34 give 0x1234.
                    aReadData = Convert.ToUInt16(((uint)(receivedData.Data[0]) << 8) | receivedData.Data[1]);
                }
                else
                {
                    aReadData = 0;
                }
            }

            return returnValue;
        }

        //private attributes
        private System.Collections.Generic.Dictionary<MonsunRegID, RegInfo> _AvailableRegisters;
        private System.Collections.Generic.Dictionary<MonsunRegID, UInt16> _RegBackup = new Dictionary<MonsunRegID, ushort>();
    }
}
