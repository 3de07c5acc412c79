/*
 * Drives a Titan flow sensor over I2C as a measurable product. Load creates the TitanSensor and
 * lists the seven measurement kinds, and most public members cast the stored sensor to TitanSensor
 * and forward to it. A single measurement, and each pass of the background measure thread, run the
 * same chain: configure the chip, read sensor info such as the flow scale factor, send the measure
 * command, then read and convert the raw 16-bit measurand. Register contents are backed up before
 * measuring and restored afterwards or after a failed step. Resolution for every measurement type
 * lives in one 3-bit field of the advanced user register, offset by 9 for flow and by 6 for
 * temperature and supply voltage.
 */
namespace SensorViewer {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// Members that cast _Sensor or Sensor to TitanSensor only work after Load has created the
    /// sensor and before ShutDown clears it; outside that window the forwarding calls hit a null
    /// reference.
    /// </summary>
    [Description("Titan Product (Common)")]
    public class TitanProduct : SensorProductI2c {
        /// <summary>
        /// Divisor for linearized flow readings. It starts at 1 and is replaced by the sensor's
        /// flow scale factor whenever MeasureGetInfoFromSensor runs for FlowMeasLin, which must
        /// happen before MeasureGetMeasurand converts a FlowMeasLin value.
        /// </summary>
        protected ushort _CurrentScalingFactor = 1;
        protected float _ScalingFactorTemp = 0.1f;

        public TitanProduct(IComHwI2c aComHw, ComProtocolConfigI2c aComProtocolConfig)
            : base(aComHw, aComProtocolConfig) {
        }

        /// <summary>
        /// Builds the sensor from the base class's I2C hardware and protocol config, then fills
        /// _PossibleMeasurements. GetMeasureInfo, GetPossibleResolutions, GetResolution and
        /// SetResolution check every requested type against that list. The list is not cleared
        /// here, so calling Load twice adds the seven types again.
        /// </summary>
        public override void Load() {
            _Sensor = new TitanSensor(I2cComHardware, I2cComProtocolConfig);
            // Add possible measurements of the product
            _PossibleMeasurements.Add(new TitanProdMeasType(TitanProdMeasureID.FlowMeasLin));
            _PossibleMeasurements.Add(new TitanProdMeasType(TitanProdMeasureID.FlowMeasTickRaw));
            _PossibleMeasurements.Add(new TitanProdMeasType(TitanProdMeasureID.TempMeasTickRaw));
            _PossibleMeasurements.Add(new TitanProdMeasType(TitanProdMeasureID.TempMeasLinCelsius));
            _PossibleMeasurements.Add(new TitanProdMeasType(TitanProdMeasureID.TempMeasLinFahrenheit));
            _PossibleMeasurements.Add(new TitanProdMeasType(TitanProdMeasureID.VddMeasTickRaw));
            _PossibleMeasurements.Add(new TitanProdMeasType(TitanProdMeasureID.VddMeasLin));

            // Two channels exist: channel 0 starts on raw flow ticks and channel 1 is null,
            // meaning disabled. Measure and GetMeasureInfo throw for a null channel, and the
            // measure thread skips it.
            _MeasurementChannel = new ProdMeasType[2];
            _MeasurementChannel[0] = new TitanProdMeasType(TitanProdMeasureID.FlowMeasTickRaw);
            _MeasurementChannel[1] = null;
        }

        /// <summary>
        /// The thread is stopped before _Sensor is cleared because every measuring step casts the
        /// sensor; afterwards the forwarding members fail until Load runs again.
        /// </summary>
        public override void ShutDown() {
            // stop the measure thread is running
            if (MeasureThreadRunning) {
                StopMeasureThread();
            }
            _Sensor = null;
        }

        /// <summary>
        /// The register, EEPROM, serial, scale factor, calibration and heater members below do no
        /// checks of their own: each casts the sensor to TitanSensor and returns its result or
        /// error code unchanged.
        /// </summary>
        public List<KeyValuePair<TitanSensor.TitanRegID, RegInfo>> GetAllAccessibleRegisters() {
            return ((TitanSensor)_Sensor).GetAllAccessibleRegisters();
        }

        //Get all the accessible registers with a minimum level of accessibility
        public List<KeyValuePair<TitanSensor.TitanRegID, RegInfo>> GetAccessibleRegisters(RegInfo.AccRight aRequiredAccRight) {
            return ((TitanSensor)_Sensor).GetAccessibleRegisters(aRequiredAccRight);
        }

        /// <summary>
        /// GetResolution and SetResolution go through this wrapper to reach AdvUserReg.
        /// </summary>
        public AppLayerError.Type ReadRegister(TitanSensor.TitanRegID aRegister, out ushort aValue) {
            return ((TitanSensor)_Sensor).ReadRegister(aRegister, out aValue);
        }

        public AppLayerError.Type WriteRegister(TitanSensor.TitanRegID aRegister, ushort aValue) {
            return ((TitanSensor)_Sensor).WriteRegister(aRegister, aValue);
        }

        /// <summary>
        /// Takes one reading on a channel outside the measure thread. Bad channel numbers and
        /// disabled channels throw rather than return an error code. Each step runs only while the
        /// previous one returned NoError, so the first failing step's code is returned. aMeasValue
        /// stays null unless MeasureGetMeasurand was reached.
        /// </summary>
        public override AppLayerError.Type Measure(int aChannel, out MeasValue aMeasValue) {
            AppLayerError.Type lAppLayerError = AppLayerError.Type.NoError;
            aMeasValue = null;

            //Check correctness of input parameters
            if ((aChannel < 0) || (aChannel >= _MeasurementChannel.Length)) {
                throw (new Exception(
                    "TitanProduct.Measure: the measure channel number (" + aChannel.ToString() + ") is out of range."
                ));
            }
            if (_MeasurementChannel[aChannel] == null) {
                throw (new Exception(
                    "TitanProduct.Measure: the measure channel #" + aChannel.ToString() + " is disabled."
                ));
            }

            TitanProdMeasureID lMeasId;

            // A failed backup leaves lAppLayerError set, which skips every measuring step below
            // and is returned as the result.
            lAppLayerError = ((TitanSensor)this.Sensor).BackupRegisters();
            bool lBackupDone = lAppLayerError == AppLayerError.Type.NoError;

            lMeasId = MeasChNbrToTitanProdMeasId(aChannel); //Convert measurement channel nbr to TitanProdMeasId
            // Order matters: configuring sets master-hold mode and the linearization setting, and
            // the info step loads _CurrentScalingFactor, which the FlowMeasLin conversion divides
            // by. The measurand is read only after the measure command for the same measurement
            // was sent.
            if (lAppLayerError == AppLayerError.Type.NoError) {
                lAppLayerError = MeasureConfigure(lMeasId);
            }
            if (lAppLayerError == AppLayerError.Type.NoError) {
                lAppLayerError = MeasureGetInfoFromSensor(lMeasId);
            }
            if (lAppLayerError == AppLayerError.Type.NoError) {
                lAppLayerError = MeasureSendMeasureCommand(lMeasId);
            }
            if (lAppLayerError == AppLayerError.Type.NoError) {
                lAppLayerError = MeasureGetMeasurand(lMeasId, out aMeasValue);
            }

            // Registers are restored only when the backup succeeded, including after a failed
            // measuring step. The restore's own result is discarded, so the returned code is that
            // of the measuring chain.
            if (lBackupDone) {
                ((TitanSensor)this.Sensor).RestoreRegisters();
            }
            return lAppLayerError;
        }

        /// <summary>
        /// Validates the channel the same way Measure does, throwing when it is out of range or
        /// disabled, then delegates to the type-based overload with the channel's configured
        /// measurement type.
        /// </summary>
        public override AppLayerError.Type GetMeasureInfo(int aChannel, out MeasureInfo aMeasureInfo) {
            if ((aChannel < 0) || (aChannel >= _MeasurementChannel.Length)) {
                throw (new Exception(
                    "TitanProduct.GetMeasureInfo: channel number is out of range."
                ));
            }
            if (_MeasurementChannel[aChannel] == null) {
                throw (new Exception(
                    "TitanProduct.GetMeasureInfo: the measurement channel is not enabled."
                ));
            }

            return GetMeasureInfo(_MeasurementChannel[aChannel], out aMeasureInfo);
        }

        /// <summary>
        /// Builds the display range and unit for a measurement type; unknown types throw. Only
        /// FlowMeasLin talks to the sensor, so it is the only case that can return an error code,
        /// and every other case returns NoError.
        /// </summary>
        public override AppLayerError.Type GetMeasureInfo(ProdMeasType aMeasurement, out MeasureInfo aMeasureInfo) {
            TitanProdMeasureID lMeasurement;
            AppLayerError.Type lAppLayerError = AppLayerError.Type.NoError;

            // The lookup uses the type's IsEqual, so a type counts as known when it matches one
            // added by Load, not only when it is the same object.
            if (_PossibleMeasurements.Find(aMeasurement.IsEqual) == null) {
                throw (new Exception(
                    "TitanProduct.GetMeasureInfo: unknown measurement '" + aMeasurement + "'."
                ));
            }

            lMeasurement = ((TitanProdMeasType)aMeasurement).ID;
            switch (lMeasurement) {
                // Raw tick measurements span the full unsigned 16-bit range the sensor returns, 0
                // to 65535, with a plain tick unit.
                case TitanProdMeasureID.FlowMeasTickRaw:
                case TitanProdMeasureID.TempMeasTickRaw:
                case TitanProdMeasureID.VddMeasTickRaw:
                    aMeasureInfo = new MeasureInfoTick();
                    aMeasureInfo.ProdMeasType = aMeasurement;
                    ((MeasureInfoTick)(aMeasureInfo)).MinVal = 0;
                    ((MeasureInfoTick)(aMeasureInfo)).MaxVal = 65535;
                    aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
                    aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.tick;
                    aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
                    break;

                // The range is the signed 16-bit raw span divided by the flow scale factor. For
                // example, a factor of 500 gives -32768/500 = -65.536 up to 32767/500 = 65.534. If
                // the scale factor cannot be read, neither unit nor range is set and that error is
                // returned. If only the unit read fails, the range is still set, the unit keeps
                // its default and the unit read's error is returned.
                case TitanProdMeasureID.FlowMeasLin:
                    aMeasureInfo = new MeasureInfoLin();
                    aMeasureInfo.ProdMeasType = aMeasurement;
                    UnitCode lFlowUnit;
                    ushort ScaleFactor;
                    lAppLayerError = ((TitanSensor)this.Sensor).GetScaleFactorFlow(out ScaleFactor);
                    if (lAppLayerError == AppLayerError.Type.NoError) {
                        lAppLayerError = ((TitanSensor)this.Sensor).GetFlowUnit(out lFlowUnit);
                        if (lAppLayerError == AppLayerError.Type.NoError) {
                            (aMeasureInfo).UnitCode = lFlowUnit;
                        }
                        ((MeasureInfoLin)(aMeasureInfo)).MinVal = ((float)Int16.MinValue / ScaleFactor);
                        ((MeasureInfoLin)(aMeasureInfo)).MaxVal = ((float)Int16.MaxValue / ScaleFactor);
                    }
                    break;

                // These fixed ranges match the Fahrenheit case below through the same *1.8+32
                // formula MeasureGetMeasurand uses: -20 °C and 80 °C become -4 °F and 176 °F.
                case TitanProdMeasureID.TempMeasLinCelsius:
                    aMeasureInfo = new MeasureInfoLin();
                    aMeasureInfo.ProdMeasType = aMeasurement;
                    ((MeasureInfoLin)(aMeasureInfo)).MinVal = -20;
                    ((MeasureInfoLin)(aMeasureInfo)).MaxVal = 80;
                    aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
                    aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.degreeC;
                    aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
                    break;

                case TitanProdMeasureID.TempMeasLinFahrenheit:
                    aMeasureInfo = new MeasureInfoLin();
                    aMeasureInfo.ProdMeasType = aMeasurement;
                    ((MeasureInfoLin)(aMeasureInfo)).MinVal = -4;
                    ((MeasureInfoLin)(aMeasureInfo)).MaxVal = 176;
                    aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
                    aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.degreeF;
                    aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
                    break;

                // The range 0 to 3.6 V fits the conversion in MeasureGetMeasurand, where the raw
                // value is thousandths of a volt, so a raw 3600 reads as 3.6 V.
                case TitanProdMeasureID.VddMeasLin:
                    aMeasureInfo = new MeasureInfoLin();
                    aMeasureInfo.ProdMeasType = aMeasurement;
                    ((MeasureInfoLin)(aMeasureInfo)).MinVal = 0;
                    ((MeasureInfoLin)(aMeasureInfo)).MaxVal = 3.6f;
                    aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
                    aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.volt;
                    aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
                    break;

                // Reached only if an ID passes the possible-measurements check but has no case
                // here, for example when a new ID is registered in Load without being added to
                // this switch.
                default:
                    throw (new Exception(
                        "TitanProduct.GetMeasureInfo: unknown TitanProdMeasureID enum."
                    ));
            }
            return lAppLayerError;
        }

        public AppLayerError.Type ReadEeprom(int aAddress, out ushort aValue) {
            return ((TitanSensor)(Sensor)).ReadEeprom(aAddress, out aValue);
        }

        public AppLayerError.Type WriteEeprom(int aAddress, ushort aValue) {
            return ((TitanSensor)(Sensor)).WriteEeprom(aAddress, aValue);
        }

        /// <summary>
        /// Lists the bit widths the 3-bit resolution field can encode for a type: eight values
        /// each, 9 to 16 for flow and 6 to 13 for temperature and supply voltage. It reads nothing
        /// from the sensor. SetResolution uses it to reject widths before touching the register.
        /// </summary>
        public override List<int> GetPossibleResolutions(ProdMeasType aMeasureType) {
            List<int> lResList = new List<int>();
            if (_PossibleMeasurements.Find(aMeasureType.IsEqual) == null) {
                throw (new Exception(
                    "TitanProduct.GetPossibleResolutions: unknown measurement type '" + aMeasureType + "'."
                ));
            }
            TitanProdMeasureID lMeasureType = ((TitanProdMeasType)aMeasureType).ID;
            switch (lMeasureType) {
                case TitanProdMeasureID.FlowMeasTickRaw:
                case TitanProdMeasureID.FlowMeasLin:
                    for (int lResolution = 9; lResolution <= 16; lResolution++) {
                        lResList.Add(lResolution);
                    }
                    break;
                case TitanProdMeasureID.TempMeasTickRaw:
                case TitanProdMeasureID.TempMeasLinCelsius:
                case TitanProdMeasureID.TempMeasLinFahrenheit:
                case TitanProdMeasureID.VddMeasTickRaw:
                case TitanProdMeasureID.VddMeasLin:
                    for (int lResolution = 6; lResolution <= 13; lResolution++) {
                        lResList.Add(lResolution);
                    }
                    break;
                default:
                    throw (new Exception(
                        "TitanProduct.GetPossibleResolutions: unknown TitanProdMeasureID enum value."
                    ));
            }
            return lResList;            
        }

        /// <summary>
        /// Reads AdvUserReg, decodes bits 9 to 11 as a code from 0 to 7, then adds the type's
        /// offset. Example: a register value of 0x0A00 gives (0x0A00 &amp; 0x0E00) &gt;&gt; 9 = 5,
        /// which is 14 bits for flow or 11 bits for temperature or voltage. On a failed read
        /// aResolution is 0 and the error is returned.
        /// </summary>
        public override AppLayerError.Type GetResolution(ProdMeasType aMeasureType, out int aResolution) {
            if (_PossibleMeasurements.Find(aMeasureType.IsEqual) == null) {
                throw (new Exception(
                    "TitanProduct.GetResolution: unknown measurement type '" + aMeasureType + "'."
                ));
            }
            AppLayerError.Type lAppLayerError;
            ushort lTmpReg;

            // One field holds the code for every type, so the same register value decodes to
            // different widths depending on the type asked about.
            lAppLayerError = this.ReadRegister(TitanSensor.TitanRegID.AdvUserReg, out lTmpReg);

            if (lAppLayerError == AppLayerError.Type.NoError) {
                aResolution = (ushort)(lTmpReg & 0x0E00) >> 9;
                switch (((TitanProdMeasType)aMeasureType).ID) {
                    case TitanProdMeasureID.FlowMeasTickRaw:
                    case TitanProdMeasureID.FlowMeasLin:
                        aResolution += 9;
                        break;
                    case TitanProdMeasureID.TempMeasTickRaw:
                    case TitanProdMeasureID.TempMeasLinCelsius:
                    case TitanProdMeasureID.TempMeasLinFahrenheit:
                    case TitanProdMeasureID.VddMeasTickRaw:
                    case TitanProdMeasureID.VddMeasLin:
                        aResolution += 6;
                        break;
                    default:
                        throw (new Exception(
                            "TitanProduct.GetResolution: unknown TitanProdMeasureID enum value."
                        ));
                }                
            } else {
                aResolution = 0;
            }
            return lAppLayerError;
        }

        /// <summary>
        /// Read-modify-write of AdvUserReg. The width is checked against GetPossibleResolutions,
        /// bits 9 to 11 are cleared with 0xF1FF, the type's offset is removed, the code is shifted
        /// in, and the whole register is written back with all other bits as read. Example: 14 bits
        /// for flow gives (14 - 9) &lt;&lt; 9 = 0x0A00. Setting a flow width also changes what
        /// GetResolution reports for temperature and voltage, since they share the field.
        /// </summary>
        public override AppLayerError.Type SetResolution(ProdMeasType aMeasureType, int aResolution) {
            if (_PossibleMeasurements.Find(aMeasureType.IsEqual) == null) {
                throw (new Exception(
                    "TitanProduct.SetResolution: unknown measurement type '" + aMeasureType + "'."
                ));
            }

            if (GetPossibleResolutions(aMeasureType).Contains(aResolution) == false) {
                throw (new Exception(
                    "TitanProduct.SetResolution: resolution of " + aResolution.ToString() +
                    "bit is not possible with the measurement '" + aMeasureType + "'."
                ));
            }

            AppLayerError.Type lAppLayerError;
            ushort lTmpReg;

            lAppLayerError = this.ReadRegister(TitanSensor.TitanRegID.AdvUserReg, out lTmpReg);

            if (lAppLayerError == AppLayerError.Type.NoError) {
                lTmpReg &= 0xF1FF; //Delete old resolution
                switch (((TitanProdMeasType)aMeasureType).ID) {
                    case TitanProdMeasureID.FlowMeasTickRaw:
                    case TitanProdMeasureID.FlowMeasLin:
                        lTmpReg |= (ushort)((aResolution - 9) << 9);
                        break;
                    case TitanProdMeasureID.TempMeasTickRaw:
                    case TitanProdMeasureID.TempMeasLinCelsius:
                    case TitanProdMeasureID.TempMeasLinFahrenheit:
                    case TitanProdMeasureID.VddMeasTickRaw:
                    case TitanProdMeasureID.VddMeasLin:
                         lTmpReg |= (ushort)((aResolution - 6) << 9);
                        break;
                    default:
                        throw (new Exception(
                            "TitanProduct.SetResolution: unknown TitanProdMeasureID enum value."
                        ));
                }            
                // The write happens only after a successful read; a failed read returns its error
                // and leaves the register untouched.
                lAppLayerError = this.WriteRegister(TitanSensor.TitanRegID.AdvUserReg, lTmpReg);
            }
            return lAppLayerError;
        }

        public override AppLayerError.Type GetProductSerial(out UInt64 aSerial) {
            return ((TitanSensor)(Sensor)).GetProductSerial(out aSerial);
        }

        public override AppLayerError.Type GetProductArticleCode(out String aArticleCode) {
            return ((TitanSensor)(Sensor)).GetProductArticleCode(out aArticleCode);
        }

        public AppLayerError.Type GetScaleFactorFlow(out UInt16 aScaleFactor) {
            return ((TitanSensor)(Sensor)).GetScaleFactorFlow(out aScaleFactor);
        }

        public int[] GetAvailableCalibrationFields() {
            return ((TitanSensor)_Sensor).GetAvailableCalibrationFields();
        }

        public AppLayerError.Type GetActiveCalibrationField(out int aActiveCalibField) {
            return ((TitanSensor)_Sensor).GetActiveCalibrationField(out aActiveCalibField);
        }

        public AppLayerError.Type SetActiveCalibrationField(int aCalibrationField) {
            return ((TitanSensor)_Sensor).SetActiveCalibrationField(aCalibrationField);
        }

        public AppLayerError.Type SetHeaterAtMeasureEndSetting(TitanSensor.HeaterAtMeasureEnd aHeaterBehaviour) {
            return ((TitanSensor)_Sensor).SetHeaterAtMeasureEndSetting(aHeaterBehaviour);
        }

        public AppLayerError.Type GetHeaterAtMeasureEndSetting(out TitanSensor.HeaterAtMeasureEnd aHeaterBehaviour) {
            return ((TitanSensor)_Sensor).GetHeaterAtMeasureEndSetting(out aHeaterBehaviour);
        }

        public AppLayerError.Type SetHeaterPowerUpBehaviour(TitanSensor.HeaterPowerUpBehavior aHeaterBehaviour) {
            return ((TitanSensor)_Sensor).SetHeaterPowerUpBehaviour(aHeaterBehaviour);
        }

        public AppLayerError.Type GetHeaterPowerUpBehaviour(out TitanSensor.HeaterPowerUpBehavior aHeaterBehaviour) {
            return ((TitanSensor)_Sensor).GetHeaterPowerUpBehaviour(out aHeaterBehaviour);
        }

        /// <summary>
        /// Runs on the measure thread until MeasureThreadStopRequested is set. It first collects
        /// MeasureInfo for every enabled channel and backs up the registers, aborting if either
        /// fails. Each loop pass measures every enabled channel and stores the samples under one
        /// sequence number and elapsed time. Gathered samples are sent at most once per
        /// MeasureDataEventIntervalMinMs, and each pass then waits until MeasureThreadLoopDelayMs
        /// has passed since it began. Exceptions end the thread with a message box, and the finally
        /// block restores registers before clearing the running flag.
        /// </summary>
        protected override void MeasureThread(object aMeasureThreadData) {
            try { //we have to catch all exception in this thread, otherwise they will be ignored - because we call this thread without join
                Stopwatch lLoopTime = new Stopwatch();
                bool lAbort = false;
                AppLayerError.Type lAppLayerError = AppLayerError.Type.NoError;
                bool lFirstLoop = true;
                bool lChangedSensor = false;
                bool lInvalidSamples = false;
                // Holds the last reading. When a step fails before MeasureGetMeasurand, the sample
                // stored for that channel carries the error code with a copy of this previous
                // value, which starts as a zero tick value.
                MeasValue lMeasValue = new MeasValTick(0); //{MeasValLin or MeasValTick}
                // Only a starting value: lFirstLoop forces the full setup on the first pass
                // whatever this holds. Afterwards it tracks the ID measured last, so switching
                // between two differently configured channels triggers setup again.
                TitanProdMeasureID lPreviousMeasure = TitanProdMeasureID.FlowMeasLin; //To avoid reconfiguring the measurement on each loop

                ulong lSeqCntr = 0; //A sequence counter of the acquired measure samples, used to detect sample drops
                DateTime lMeasureStartTime;
                //Save each sample in a dictionary: Key = measure channel number. For indication, if more than 1 measurement was configured
                Dictionary<int, MeasSample> lMeasSamples = new Dictionary<int, MeasSample>();
                // The channel list is taken once at start and the event data is built for it,
                // while the loop below re-checks _MeasurementChannel on every pass.
                List<int> lMeasChannelList = GetListOfEnabledMeasureChannels();
                //Create the data event passed to the listeners
                MeasEventData lMeasEventData = new MeasEventData(lMeasChannelList);
                lMeasEventData.TimeStampFormat = this.TimeStampFormat;
                //Create a 10 ms precision DateTime
                DateTimePrecise lDateTimePrecise = new DateTimePrecise(10);

                //Timer for the interval between measure data events
                Stopwatch lTimestampTimer = new Stopwatch();
                lTimestampTimer.Start();

                //Save the measurement information for each channel (once)
                MeasureInfo lMeasureInfo; //This usually doesn't need many performance, as it is only done once at measure start
                // If any channel's info fails, lAbort is set, but the remaining channels are still
                // processed before the abort check.
                foreach (int lIndex in lMeasChannelList) {
                    lAppLayerError = GetMeasureInfo(lIndex, out lMeasureInfo);
                    if (lAppLayerError != AppLayerError.Type.NoError) {
                        lAbort = true;
                    } else {
                        // Each stored info gets a clone of the channel's measurement type rather
                        // than the channel's own object.
                        lMeasureInfo.ProdMeasType = (ProdMeasType)_MeasurementChannel[lIndex].Clone();
                        lMeasEventData.SetMeasureChannelInfo(lIndex, lMeasureInfo);
                    }
                }

                // The backup is taken once here, and every restore in the loop and in the finally
                // block writes back this same copy.
                if (((TitanSensor)this.Sensor).BackupRegisters() != AppLayerError.Type.NoError) {
                    lAbort = true;
                }

                // On abort the stop flag is set and the stopped event sent before throwing; the
                // exception then reaches the catch below, which shows the message.
                if (lAbort == true) {
                    MeasureThreadStopRequested = true;
                    SendAfterMeasureThreadStopedEvent();
                    Application.DoEvents();
                    throw (new Exception("Could not initialize the sensor devices."));
                }

                //Measure in a loop
                lLoopTime.Start();
                // With relative timestamps, elapsed time counts from the loop start. Otherwise the
                // start is DateTime tick 0, so the subtraction below yields the current absolute
                // time.
                if (TimeStampFormat == TimeInfoFormat.Relative) {
                    lMeasureStartTime = lDateTimePrecise.Now;
                } else {
                    lMeasureStartTime = new DateTime(0L);
                }
                // The loop ends only through MeasureThreadStopRequested; errors in a pass are
                // stored in the samples and do not stop it.
                while (!MeasureThreadStopRequested) {
                    //Calculate acquisition time of sample
                    DateTime lElapsedTime = new DateTime((lDateTimePrecise.Now - lMeasureStartTime).Ticks);

                    for (int lChannelNbr = 0; lChannelNbr < _MeasurementChannel.Length; lChannelNbr++) {
                        if (_MeasurementChannel[lChannelNbr] != null) { //Measurement is enabled
                            // Setup steps run only on the first pass, after a failed sample, or
                            // when this channel's ID differs from the one measured just before.
                            // With both channels enabled on different types, that is true for
                            // every channel on every pass, so each read pays for the full setup.
                            TitanProdMeasureID lMeasId;

                            //Convert measurement channel nbr to TitanProdMeasId
                            lMeasId = MeasChNbrToTitanProdMeasId(lChannelNbr);

                            //Doing fewer MeasConfigure(), MeasGetInfoFromSensor() and MeasSendMeasureCommand() calls makes it faster
                            if (lFirstLoop || lChangedSensor || (lMeasId != lPreviousMeasure)) {
                                lAppLayerError = MeasureConfigure(lMeasId);
                            }
                            // Sensor information such as the flow scale factor is read on the
                            // first pass, after an error, or when the measurement ID
                            // changes.
                            if ((lAppLayerError == AppLayerError.Type.NoError) && (lFirstLoop || lChangedSensor || (lMeasId != lPreviousMeasure))) {
                                lAppLayerError = MeasureGetInfoFromSensor(lMeasId);
                            }
                            if (lAppLayerError == AppLayerError.Type.NoError) {
                                if (lFirstLoop || lChangedSensor || (lMeasId != lPreviousMeasure)) {
                                    lAppLayerError = MeasureSendMeasureCommand(lMeasId);
                                }
                            }
                            if (lAppLayerError == AppLayerError.Type.NoError) {
                                // Unlike the setup steps, the read runs on every pass whenever no
                                // earlier step of this pass failed.
                                lAppLayerError = MeasureGetMeasurand(lMeasId, out lMeasValue);
                            }

                            //Save previous measure ID
                            lPreviousMeasure = lMeasId;

                            //Save measurement sample (do it after measurement so that the measurement is as fast as possible)
                            lMeasSamples.Add(lChannelNbr, new MeasSample(lAppLayerError, (MeasValue)lMeasValue.Clone())); //To avoid any sideeffects, we provide an other object to the thread client - let it do it whatever it wants

                            //Save error state for the next measurement
                            if ((lAppLayerError != AppLayerError.Type.NoError) || lInvalidSamples) {
                                // After a failed step, or while an earlier restore is unconfirmed,
                                // the backed-up registers are written back. lInvalidSamples
                                // records whether that restore failed, so it is retried on the
                                // next enabled channel. lChangedSensor forces full setup there,
                                // because the restore returns the registers to their state before
                                // any configuration.
                                if (((TitanSensor)this.Sensor).RestoreRegisters() != AppLayerError.Type.NoError) {
                                    lInvalidSamples = true;
                                } else {
                                    lInvalidSamples = false;
                                }
                                lChangedSensor = true;
                            } else {
                                lChangedSensor = false;
                            }
                        }
                    }

                    //Add samples to event data set
                    lMeasEventData.Add(lSeqCntr, lElapsedTime, lMeasSamples);
                    // Clearing after each pass keeps each channel number unique in the dictionary,
                    // since Add throws on a repeated key.
                    lMeasSamples.Clear();
                    // The counter steps once per pass, shared by all channels measured in that
                    // pass.
                    lSeqCntr++;

                    //Send measure samples every X ms
                    if (lTimestampTimer.ElapsedMilliseconds >= MeasureDataEventIntervalMinMs) {                        
                        // Empty event data is not sent. A clone goes to listeners and the buffer
                        // is cleared for the next interval, and the timer restarts either way, so
                        // the next event waits another full interval.
                        if (lMeasEventData.NoOfEntries != 0) {
                            SendNewMeasureDataEvent((MeasEventData)lMeasEventData.Clone()); //Clone the sample for sending
                            lMeasEventData.Clear();
                        }
                        lTimestampTimer.Reset();
                        lTimestampTimer.Start();
                    } 

                    if (lFirstLoop) {
                        lFirstLoop = false;
                    }

                    // Polling with 1 ms sleeps instead of one long sleep lets a stop request end
                    // the wait within about a millisecond; a pass that already took longer than
                    // the delay does not wait at all.
                    while ((lLoopTime.ElapsedMilliseconds < MeasureThreadLoopDelayMs) && (!MeasureThreadStopRequested)) { //Delay the measurement rate
                        Thread.Sleep(1);
                    }
                    lLoopTime.Reset();
                    lLoopTime.Start();
                }
            } catch (Exception ex) {
                // The thread is started without a join, so an uncaught error would otherwise go
                // unseen; the box is shown from the measure thread itself.
                MessageBox.Show("Error: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            } finally {
                ((TitanSensor)this.Sensor).RestoreRegisters();

                // Cleared last, so MeasureThreadRunning stays true until the register restore has
                // been attempted.
                _MeasureThreadRunning = false;
            }
        }

        /// <summary>
        /// Accepts null, a MeasureThreadData or any subclass of it; any other type throws.
        /// </summary>
        protected override void CheckMeasurtThreadData(MeasureThreadData aMeasureThreadData) {
            if (aMeasureThreadData != null) {
                Type lType = aMeasureThreadData.GetType();
                if (!lType.IsSubclassOf(typeof(MeasureThreadData)) && (lType != typeof(MeasureThreadData))) {
                    throw (new Exception(
                        "TitanProduct.CheckMeasurtThreadData: The measure thread data " +
                        "must be a MeasureThreadData object."
                    ));
                }
            }
        }

        /// <summary>
        /// Puts the chip in master-hold mode and sets linearization for the type. Raw tick types
        /// disable it and linearized types enable it; temperature and supply voltage share one
        /// setting, and flow has its own. If master-hold setup fails, linearization is left
        /// unchanged and that error is returned.
        /// </summary>
        private AppLayerError.Type MeasureConfigure(TitanProdMeasureID aMeasId) {
            AppLayerError.Type lAppLayerError = AppLayerError.Type.NoError;

            lAppLayerError = ((TitanSensor)Sensor).SetupChipForMasterholdMeasurement();

            if (lAppLayerError == AppLayerError.Type.NoError) {
                switch (aMeasId) {
                    case TitanProdMeasureID.TempMeasTickRaw:
                    case TitanProdMeasureID.VddMeasTickRaw:
                        lAppLayerError = ((TitanSensor)Sensor).DisableTempAndVddLinearization();
                        break;
                    case TitanProdMeasureID.TempMeasLinCelsius:
                    case TitanProdMeasureID.TempMeasLinFahrenheit:
                    case TitanProdMeasureID.VddMeasLin:
                        lAppLayerError = ((TitanSensor)Sensor).EnableTempAndVddLinearization();
                        break;
                    case TitanProdMeasureID.FlowMeasTickRaw:
                        lAppLayerError = ((TitanSensor)Sensor).DisableFlowLinearization();
                        break;
                    case TitanProdMeasureID.FlowMeasLin:
                        lAppLayerError = ((TitanSensor)Sensor).EnableFlowLinearization();
                        break;
                    default:
                        throw (new Exception(
                            "TitanProduct.MeasureConfigure: MeasureConfigure() function does not support the " +
                            "requested measurement."
                        ));
                }
            }
            return lAppLayerError;
        }

        /// <summary>
        /// Only FlowMeasLin needs data from the sensor: its scale factor is stored in
        /// _CurrentScalingFactor. On a failed read the previous factor is kept and the error
        /// returned.
        /// </summary>
        private AppLayerError.Type MeasureGetInfoFromSensor(TitanProdMeasureID aMeasId) {
            AppLayerError.Type lAppLayerError = AppLayerError.Type.NoError;
            switch (aMeasId) {
                case TitanProdMeasureID.FlowMeasTickRaw:
                case TitanProdMeasureID.TempMeasLinCelsius:
                case TitanProdMeasureID.TempMeasLinFahrenheit:
                case TitanProdMeasureID.TempMeasTickRaw:
                case TitanProdMeasureID.VddMeasLin:
                case TitanProdMeasureID.VddMeasTickRaw:
                //No information for these measurements
                    break;
                case TitanProdMeasureID.FlowMeasLin:
                    UInt16 lScaleFactor;
                    lAppLayerError = ((TitanSensor)Sensor).GetScaleFactorFlow(out lScaleFactor);
                    if (lAppLayerError == AppLayerError.Type.NoError) {
                        _CurrentScalingFactor = lScaleFactor;
                    }
                    break;
                default:
                    throw (new Exception(
                        "TitanProduct.MeasureGetInfoFromSensor: MeasureGetInfoFromSensor() function does not support " +
                        "the requested measurement."
                    ));
            }
            return lAppLayerError;
        }

        /// <summary>
        /// Maps the product ID to one of three sensor measure commands. The raw and linearized
        /// variants of a quantity send the same command and differ in the linearization set by
        /// MeasureConfigure and in the conversion in MeasureGetMeasurand.
        /// </summary>
        private AppLayerError.Type MeasureSendMeasureCommand(TitanProdMeasureID aMeasId) {
            AppLayerError.Type lAppLayerError;
            switch (aMeasId) {
                case TitanProdMeasureID.FlowMeasTickRaw:
                case TitanProdMeasureID.FlowMeasLin:
                    lAppLayerError = ((TitanSensor)Sensor).SendMeasureCommand(TitanSensor.TitanMeasureID.FlowMeas);
                    break;
                case TitanProdMeasureID.TempMeasTickRaw:
                case TitanProdMeasureID.TempMeasLinCelsius:
                case TitanProdMeasureID.TempMeasLinFahrenheit:
                    lAppLayerError = ((TitanSensor)Sensor).SendMeasureCommand(TitanSensor.TitanMeasureID.TempMeas);
                    break;
                case TitanProdMeasureID.VddMeasTickRaw:
                case TitanProdMeasureID.VddMeasLin:
                    lAppLayerError = ((TitanSensor)Sensor).SendMeasureCommand(TitanSensor.TitanMeasureID.VddMeas);
                    break;
                default:
                    throw (new Exception(
                        "TitanProduct.MeasureSendMeasureCommand: MeasureSendMeasureCommand() function does not support " +
                        "the requested measurement."
                    ));
            }
            return lAppLayerError;
        }

        /// <summary>
        /// Reads the 16-bit measurand and converts it by type. Every case creates aMeasValue before
        /// reading, so on a failed read it holds a zero value of the right kind along with the
        /// error.
        /// </summary>
        private AppLayerError.Type MeasureGetMeasurand(TitanProdMeasureID aMeasId, out MeasValue aMeasValue) {
            AppLayerError.Type lAppLayerError = AppLayerError.Type.NoError;

            switch (aMeasId) {
                // Raw types pass the unsigned value through unchanged.
                case TitanProdMeasureID.FlowMeasTickRaw:
                case TitanProdMeasureID.TempMeasTickRaw:
                case TitanProdMeasureID.VddMeasTickRaw:
                    aMeasValue = new MeasValTick(0);
                    UInt16 lMeasValUint16;
                    lAppLayerError = ((TitanSensor)Sensor).ReadMeasurand(out lMeasValUint16);
                    if (lAppLayerError == AppLayerError.Type.NoError) {
                        ((MeasValTick)aMeasValue).Value = lMeasValUint16;
                    }
                    break;
                // The reading is signed tenths of a degree: 0xFF38 is 65336, minus 0x10000 gives
                // -200, which is -20.0 °C, or -20.0 * 1.8 + 32 = -4 °F.
                case TitanProdMeasureID.TempMeasLinCelsius:
                case TitanProdMeasureID.TempMeasLinFahrenheit:
                    aMeasValue = new MeasValLin(0);
                    Int16 lMeasValDevInt16;
                    UInt16 lMeasValDevUint16;
                    lAppLayerError = ((TitanSensor)Sensor).ReadMeasurand(out lMeasValDevUint16);
                    if (lAppLayerError == AppLayerError.Type.NoError) {
                        if ((lMeasValDevUint16 & 0x8000) == 0x8000) { //Two complement number
                            lMeasValDevInt16 = (Int16)(lMeasValDevUint16 - 0x10000);
                        }
                        else {
                            lMeasValDevInt16 = (Int16)(lMeasValDevUint16);
                        }
                        if (aMeasId == TitanProdMeasureID.TempMeasLinCelsius) {
                            ((MeasValLin)aMeasValue).Value = lMeasValDevInt16 / 10.0f;
                        }
                        if (aMeasId == TitanProdMeasureID.TempMeasLinFahrenheit) {
                            ((MeasValLin)aMeasValue).Value = (lMeasValDevInt16 / 10.0f) * 1.8f + 32;
                        }
                    }
                    break;
                // Unsigned thousandths of a volt: 3300 becomes 3.3 V.
                case TitanProdMeasureID.VddMeasLin:
                    aMeasValue = new MeasValLin(0);
                    lAppLayerError = ((TitanSensor)Sensor).ReadMeasurand(out lMeasValUint16);
                    if (lAppLayerError == AppLayerError.Type.NoError) {
                        ((MeasValLin)aMeasValue).Value = lMeasValUint16 / 1000.0f;
                    }
                    break;
                // The signed raw value is divided by the scale factor from the last
                // MeasureGetInfoFromSensor call. With a factor of 500, 0xFC18 is 64536 - 65536 =
                // -1000 and becomes -2.0, and 0x03E8 is 1000 and becomes 2.0.
                case TitanProdMeasureID.FlowMeasLin:
                    aMeasValue = new MeasValLin(0);
                    lAppLayerError = ((TitanSensor)Sensor).ReadMeasurand(out lMeasValUint16);
                    if (lAppLayerError == AppLayerError.Type.NoError) {
                        if ((lMeasValUint16 & 0x8000) == 0x8000) { //Two complement number
                            lMeasValDevInt16 = (Int16)(lMeasValUint16 - 0x10000);
                        }
                        else {
                            lMeasValDevInt16 = (Int16)(lMeasValUint16);
                        }
                        ((MeasValLin)aMeasValue).Value = ((float)lMeasValDevInt16) / (float)_CurrentScalingFactor;
                    }
                    break;
                default:
                    throw (new Exception(
                        "TitanProduct.MeasureGetMeasurand: MeasureGetMeasurand() function does not support " +
                        "the requested measurement."
                    ));
            }
            return lAppLayerError;
        }

        /// <summary>
        /// Callers must first check that the channel is in range and not null; a null channel fails
        /// with a null reference when its ID is read.
        /// </summary>
        private TitanProdMeasureID MeasChNbrToTitanProdMeasId(int aMeasChannelNbr) {
            return (((TitanProdMeasType)_MeasurementChannel[aMeasChannelNbr]).ID);
        }
    }
}
