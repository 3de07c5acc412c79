using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace SensorViewer
{
    /// <summary>
    /// This class specializes the ProductI2c instance for the Elara sensor.
    /// </summary>
    [System.ComponentModel.Description("Elara Product")]
    public class ElaraProduct : SensorProductI2c
    {
        /// <summary>
        /// Stores the variable resolutions of the RH and temperature mesurement values.
        /// </summary>
        private Dictionary<ElaraProdMeasureID, int> _CurrentResolutions = new Dictionary<ElaraProdMeasureID, int>();



        #region public functions


        /// <summary>
        /// Constructor of the ElaraProduct class.
        /// </summary>
        /// <param name="aComHw">The actually used communication interface hardware.</param>
        /// <param name="aComProtocolConfig">The actually used communication protocol configuration (optional, 
        /// can be null)</param>
        public ElaraProduct(IComHwI2c aComHw, ComProtocolConfigI2c aComProtocolConfig)
            : base(aComHw, aComProtocolConfig)
        {
        }



        /// <summary>
        /// Inherited from ProductI2c.
        /// </summary>
        public override void Load()
        {
            // The Sensor instance needs also the current communication configuration,
            // therefore pass the _ComProtocolConfig object
            _Sensor = new ElaraSensor(I2cComHardware, I2cComProtocolConfig);

            _PossibleMeasurements.Add(new ElaraProdMeasType(ElaraProdMeasureID.TempMeasCelsius));
            _PossibleMeasurements.Add(new ElaraProdMeasType(ElaraProdMeasureID.TempMeasFahrenheit));
            _PossibleMeasurements.Add(new ElaraProdMeasType(ElaraProdMeasureID.HumiMeasPercentRH));

            // Two channels: channel 0 is temperature in Celsius, channel 1 is relative humidity.
            // Measure and MeasureThread index this array, and a null entry marks a disabled
            // channel.
            _MeasurementChannel = new ProdMeasType[2];

            _MeasurementChannel[0] = new ElaraProdMeasType(ElaraProdMeasureID.TempMeasCelsius);
            _MeasurementChannel[1] = new ElaraProdMeasType(ElaraProdMeasureID.HumiMeasPercentRH);

            // This is the target period of one measurement cycle. The wait in MeasureThread counts
            // the measurement time toward it.
            MeasureThreadLoopDelayMs = 1000;

            // This runs with defaults on error, so _CurrentResolutions is always fully filled
            // after Load even without a working connection.
            ReadResolutionsFromSensor(true);
        }


        /// <summary>
        /// Inherited from ProductI2c.
        /// </summary>
        public override void ShutDown()
        {
            // The thread is stopped before the sensor reference is dropped, because the thread
            // loop and its finally block use Sensor.
            if (MeasureThreadRunning)
            {
                StopMeasureThread();
            }

            _Sensor = null;
        }


        /// <summary>
        /// This function retrieves all accessible sensor registers.
        /// </summary>
        /// <returns>All register instances, they hold information about the register.</returns>
        public List<KeyValuePair<ElaraSensor.ElaraRegID, RegInfo>> GetAllAccessibleRegisters()
        {
            // This cast and the ones below assume Load has run; after ShutDown _Sensor is null.
            return ((ElaraSensor)_Sensor).GetAllAccessibleRegisters();
        }

        /// <summary>
        /// This function retrieves all sensor registers that are available with the given access rights.
        /// </summary>
        /// <param name="aRequiredAccRight">The register access rights the returnde registers must have.</param>
        /// <returns>All register instances that meet the access right requirements, they hold information about the 
        /// register.</returns>
        public List<KeyValuePair<ElaraSensor.ElaraRegID, RegInfo>> GetAccessibleRegisters(
            RegInfo.AccRight aRequiredAccRight)
        {
            return ((ElaraSensor)_Sensor).GetAccessibleRegisters(aRequiredAccRight);
        }

        /// <summary>
        /// Inherited from ProductI2c.
        /// </summary>
        /// <param name="aRegister">The register to be read.</param>
        /// <param name="aValue">The function puts the register content into this variable if successful.</param>
        /// <returns>The error or warning type of the communication. <see cref="AppLayerError"/>.</returns>
        public AppLayerError.Type ReadRegister(ElaraSensor.ElaraRegID aRegister, out ushort aValue)
        {
            return ((ElaraSensor)_Sensor).ReadRegister(aRegister, out aValue);
        }

        /// <summary>
        /// Inherited from ProductI2c.
        /// </summary>
        /// <param name="aRegister">The register to be written.</param>
        /// <param name="aValue">The content that will be written to the register.</param>
        /// <returns>The error or warning type of the communication. <see cref="AppLayerError"/>.</returns>
        public AppLayerError.Type WriteRegister(ElaraSensor.ElaraRegID aRegister, ushort aValue)
        {
            return ((ElaraSensor)_Sensor).WriteRegister(aRegister, aValue);
        }


        /// <summary>
        /// Inherited from ProductI2c.
        /// </summary>
        public override AppLayerError.Type Measure(int aChannel, out MeasValue aMeasValue)
        {
            // Return no value if there occurred a communications error
            aMeasValue = null;

            // Check if given channel is valid
            if ((aChannel < 0) || (aChannel >= _MeasurementChannel.Length))
            {
                // An invalid or disabled channel is a caller error and throws; only communication
                // problems come back as an error code.
                throw new Exception("ElaraProduct.Measure: the measure channel number (" + aChannel.ToString() +
                                    ") is out of range.");
            }
            else if (_MeasurementChannel[aChannel] == null)
            {
                throw new Exception("ElaraProduct.Measure: the measure channel #" + aChannel.ToString() +
                                    " is disabled.");
            }
            else
            {
                // Get the measure type object (as sensor specific instance with measure ID value)
                ElaraProdMeasureID measId = ((ElaraProdMeasType)_MeasurementChannel[aChannel]).ID;

                // invoke the measurement execution function
                return MeasureInternal(measId, out aMeasValue);
            }
        }



        /// <summary>
        /// Inherited from ProductI2c.
        /// </summary>
        public override AppLayerError.Type GetMeasureInfo(int aChannel, out MeasureInfo aMeasureInfo)
        {
            if ((aChannel < 0) || (aChannel >= _MeasurementChannel.Length))
            {
                throw new Exception("ElaraProduct.GetMeasureInfo: channel number is out of range.");
            }

            if (_MeasurementChannel[aChannel] == null)
            {
                throw new Exception("ElaraProduct.GetMeasureInfo: the measurement channel is not enabled.");
            }

            return GetMeasureInfo(_MeasurementChannel[aChannel], out aMeasureInfo);
        }


        /// <summary>
        /// Inherited from ProductI2c.
        /// </summary>
        public override AppLayerError.Type GetMeasureInfo(ProdMeasType aMeasurement, out MeasureInfo aMeasureInfo)
        {
            // Only types registered in Load are accepted. Tick-based IDs not in
            // _PossibleMeasurements throw here even though the switch below handles them.
            if (_PossibleMeasurements.Find(aMeasurement.IsEqual) == null)
            {
                throw new Exception("ElaraProduct.GetMeasureInfo: unknown measurement type '" + aMeasurement + "'.");
            }

            // initialisation
            AppLayerError.Type resultCode = AppLayerError.Type.NoError;

            // Identify measurement ID and cast to derived object type
            switch (((ElaraProdMeasType)aMeasurement).ID)
            {
                case ElaraProdMeasureID.HumiMeasPercentRH:

                    // Fill information object
                    aMeasureInfo = new MeasureInfoLin();
                    aMeasureInfo.ProdMeasType = aMeasurement;
                    ((MeasureInfoLin)aMeasureInfo).MinVal = 0.0f;
                    ((MeasureInfoLin)aMeasureInfo).MaxVal = 100.0f;
                    aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
                    aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.percentRH;
                    aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;

                    break;



                case ElaraProdMeasureID.HumiMeasTickSRH:

                    // Fill information object
                    aMeasureInfo = new MeasureInfoTick();
                    aMeasureInfo.ProdMeasType = aMeasurement;
                    ((MeasureInfoTick)aMeasureInfo).MinVal = 0;
                    ((MeasureInfoTick)aMeasureInfo).MaxVal = 4095;
                    aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
                    aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.tick;
                    aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;

                    break;



                case ElaraProdMeasureID.TempMeasCelsius:

                    // Fill information object
                    aMeasureInfo = new MeasureInfoLin();
                    aMeasureInfo.ProdMeasType = aMeasurement;
                    ((MeasureInfoLin)aMeasureInfo).MinVal = -40;
                    ((MeasureInfoLin)aMeasureInfo).MaxVal = 125;
                    aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
                    aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.degreeC;
                    aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;

                    break;



                case ElaraProdMeasureID.TempMeasFahrenheit:

                    // Fill information object
                    aMeasureInfo = new MeasureInfoLin();
                    aMeasureInfo.ProdMeasType = aMeasurement;
                    ((MeasureInfoLin)aMeasureInfo).MinVal = -40;
                    ((MeasureInfoLin)aMeasureInfo).MaxVal = 257;
                    aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
                    aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.degreeF;
                    aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;

                    break;



                case ElaraProdMeasureID.TempMeasTickST:

                    // Fill information object
                    aMeasureInfo = new MeasureInfoTick();
                    aMeasureInfo.ProdMeasType = aMeasurement;
                    ((MeasureInfoTick)aMeasureInfo).MinVal = 0;
                    ((MeasureInfoTick)aMeasureInfo).MaxVal = 16383;
                    aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
                    aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.tick;
                    aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;

                    break;



                default:

                    throw new Exception("ElaraProduct.GetMeasureInfo: unknown ElaraProdMeasureID enum.");
            }

            return resultCode;
        }


        /// <summary>
        /// Inherited from ProductI2c.
        /// </summary>
        /// <param name="aMeasureType">The measurement whose possible resolutions are requested.</param>
        /// <returns>All possible resolutions of the given measurement in bit. An empty list is returned if no
        /// resolution has been found, this can also mean that the resolution configuration is sensor internally
        /// (e.g. determined by a looked up table).</returns>
        public override List<int> GetPossibleResolutions(ProdMeasType aMeasureType)
        {
            // Create and initialize return list
            List<int> resultList = new List<int>();

            // The following check has to follow the concept that the given aMeasureType parameter is of the derived
            // object type. It is also possible that the given object has a different object type, than an error 
            // is returned. Checking is not possible by a simple 'if' statement.
            if (_PossibleMeasurements.Find(aMeasureType.IsEqual) == null)
            {
                throw new Exception("ElaraProduct.GetPossibleResolutions: unknown measurement type '" +
                                    aMeasureType + "'.");
            }

            // Identify measurement ID and cast to derived object type
            switch (((ElaraProdMeasureID)((ElaraProdMeasType)aMeasureType).ID))
            {
                case ElaraProdMeasureID.HumiMeasPercentRH:
                case ElaraProdMeasureID.HumiMeasTickSRH:

                    resultList.Add(8);
                    resultList.Add(10);
                    resultList.Add(11);
                    resultList.Add(12);

                    break;



                case ElaraProdMeasureID.TempMeasCelsius:
                case ElaraProdMeasureID.TempMeasFahrenheit:
                case ElaraProdMeasureID.TempMeasTickST:

                    resultList.Add(11);
                    resultList.Add(12);
                    resultList.Add(13);
                    resultList.Add(14);

                    break;
                default:
                    
                    throw new Exception("ElaraProduct.GetPossibleResolutions: unknown ElaraProdMeasureID enum value.");
            }

            return resultList;
        }

        /// <summary>
        /// Inherited from ProductI2c.
        /// </summary>
        public override AppLayerError.Type GetResolution(ProdMeasType aMeasureType, out int aResolution)
        {
            AppLayerError.Type resultError = AppLayerError.Type.NoError;
            aResolution = 0;

            ElaraProdMeasureID measureId = ((ElaraProdMeasType)aMeasureType).ID;
            // Throws rather than returning an error code when no resolution is stored, for example
            // after a failed read without defaults.
            if (!_CurrentResolutions.ContainsKey(measureId))
            {
                throw new Exception("ElaraProduct.GetResolution: there is no resolution set for the given measure " +
                                    "type.");
            }
            aResolution = _CurrentResolutions[measureId];

            return resultError;
        }

        /// <summary>
        /// The write function saves the new resolution value locally. <see cref="WriteResolutionToSensor"/>
        /// </summary>
        /// <param name="aMeasureType">The measurement for that the resolution shall be set.</param>
        /// <param name="aResolution">The resolution to be set.</param>
        /// <returns>Always returns AppLayerError.Type.NoError.</returns>
        public override AppLayerError.Type SetResolution(ProdMeasType aMeasureType, int aResolution)
        {
            AppLayerError.Type resultError = AppLayerError.Type.NoError;

            // The following check has to follow the concept that the given aMeasureType parameter is of the derived
            // object type. It is also possible that the given object has a different object type, than an error 
            // is returned. Checking is not possible by a simple 'if' statement.
            if (_PossibleMeasurements.Find(aMeasureType.IsEqual) == null)
            {
                throw new Exception("ElaraProduct.SetResolution: unknown measurement type '" +
                                    aMeasureType + "'.");
            }

            // The value must be one of the bit counts in GetPossibleResolutions; anything else
            // throws before the dictionary is touched.
            if (!GetPossibleResolutions(aMeasureType).Contains(aResolution))
            {
                throw new Exception("ElaraProduct.SetResolution: resolution of " + aResolution.ToString() +
                                    "bit is not possible with the measurement '" + aMeasureType + "'.");
            }

            // Identify measurement ID and cast to derived object type
            ElaraProdMeasureID measId = ((ElaraProdMeasureID)((ElaraProdMeasType)aMeasureType).ID);
            switch (measId)
            {
                case ElaraProdMeasureID.HumiMeasPercentRH:
                case ElaraProdMeasureID.HumiMeasTickSRH:

                    // All IDs of the same physical quantity get the same value, because the sensor
                    // holds one setting for the group. Missing keys are added, so this also works
                    // after a failed read left the dictionary empty. Nothing is sent to the sensor
                    // here. The write happens in MeasureInternal before the next measurement.
                    if (_CurrentResolutions.ContainsKey(ElaraProdMeasureID.HumiMeasPercentRH))
                    {
                        _CurrentResolutions[ElaraProdMeasureID.HumiMeasPercentRH] = aResolution;
                    }
                    else
                    {
                        _CurrentResolutions.Add(ElaraProdMeasureID.HumiMeasPercentRH, aResolution);
                    }

                    if (_CurrentResolutions.ContainsKey(ElaraProdMeasureID.HumiMeasTickSRH))
                    {
                        _CurrentResolutions[ElaraProdMeasureID.HumiMeasTickSRH] = aResolution;
                    }
                    else
                    {
                        _CurrentResolutions.Add(ElaraProdMeasureID.HumiMeasTickSRH, aResolution);
                    }

                    break;



                case ElaraProdMeasureID.TempMeasCelsius:
                case ElaraProdMeasureID.TempMeasFahrenheit:
                case ElaraProdMeasureID.TempMeasTickST:

                    if (_CurrentResolutions.ContainsKey(ElaraProdMeasureID.TempMeasCelsius))
                    {
                        _CurrentResolutions[ElaraProdMeasureID.TempMeasCelsius] = aResolution;
                    }
                    else
                    {
                        _CurrentResolutions.Add(ElaraProdMeasureID.TempMeasCelsius, aResolution);
                    }

                    if (_CurrentResolutions.ContainsKey(ElaraProdMeasureID.TempMeasFahrenheit))
                    {
                        _CurrentResolutions[ElaraProdMeasureID.TempMeasFahrenheit] = aResolution;
                    }
                    else
                    {
                        _CurrentResolutions.Add(ElaraProdMeasureID.TempMeasFahrenheit, aResolution);
                    }

                    if (_CurrentResolutions.ContainsKey(ElaraProdMeasureID.TempMeasTickST))
                    {
                        _CurrentResolutions[ElaraProdMeasureID.TempMeasTickST] = aResolution;
                    }
                    else
                    {
                        _CurrentResolutions.Add(ElaraProdMeasureID.TempMeasTickST, aResolution);
                    }

                    break;



                default:
                    
                    throw new Exception("ElaraProduct.SetResolution: Unknown ElaraProdMeasID enum value.");
            }

            return resultError;
        }

        /// <summary>
        /// Inherited from ProductI2c.
        /// </summary>
        public override AppLayerError.Type GetProductSerial(out ulong aSerial)
        {
            // The serial is read from the chip on every call.
            return ((ElaraSensor)Sensor).GetChipSerial(out aSerial);
        }

        /// <summary>
        /// Inherited from ProductI2c.
        /// </summary>
        public override AppLayerError.Type GetProductArticleCode(out string aArticleCode)
        {
            // This is a fixed string; the sensor is not queried.
            aArticleCode = "SHT2x";
            return AppLayerError.Type.NoError;
        }


        /// <summary>
        /// Inherited from ProductI2c.
        /// </summary>
        protected override void MeasureThread(object aMeasureThreadData)
        {
            try
            {
                // Task periodic interval measuring

                AppLayerError.Type resultCode = AppLayerError.Type.NoError;

                // Indicates if an error has occured
                bool errorOccured = false;

                // This is only an initial value. MeasureInternal replaces it on every call.
                MeasValue measValue = new MeasValTick(0);

                // Count the number of measurements
                UInt64 measCount = 0;

                // Keyed by channel index. It is cleared after each cycle, so Add never sees a
                // duplicate key.
                Dictionary<int, MeasSample> measSampledict = new Dictionary<int, MeasSample>();


                List<int> measureChannelList = GetListOfEnabledMeasureChannels();

                // Initialize the MeasureEventData object with the logical channel pool 

                MeasEventData measEventData = new MeasEventData(measureChannelList);

                // Transfer the used timestamp format to the MeasEventData
                measEventData.TimeStampFormat = base.TimeStampFormat;

                // This is the timestamp source for the loop; every sample timestamp in this method
                // comes from it.
                DateTimePrecise measTimestampActual = new DateTimePrecise(10);

                System.Diagnostics.Stopwatch stopWatchMeasDataEvents = new System.Diagnostics.Stopwatch();

                stopWatchMeasDataEvents.Start();



                // Read measurement value informations for all logical enabled measurement channels and
                // pass them as update to the measurement data event object

                foreach (int logicalMeasureChannel in measureChannelList)
                {
                    MeasureInfo measInfo;
                    resultCode = GetMeasureInfo(logicalMeasureChannel, out measInfo);
                    if (resultCode != AppLayerError.Type.NoError)
                    {
                        errorOccured = true;
                    }
                    else
                    {
                        // A clone of the channel's measurement type is stored, so the event data
                        // does not share the object with _MeasurementChannel.
                        measInfo.ProdMeasType = (ProdMeasType)_MeasurementChannel[logicalMeasureChannel].Clone();
                        measEventData.SetMeasureChannelInfo(logicalMeasureChannel, measInfo);
                    }
                }



                // create a Windows stoppwatch and perpetually fire an event to the monitor form to update the measurment values
                System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
                sw.Start();

                // Momentaneous time stamp
                DateTime measTSnow;

                // With Absolute the base is zero, so deltaTS equals the current timestamp.
                // Otherwise deltaTS is the time since this point.
                if (TimeStampFormat == TimeInfoFormat.Absolute)
                {
                    measTSnow = new DateTime(0);
                }
                else
                {
                    measTSnow = measTimestampActual.Now;
                }



                // Prepare the sensor for starting the measurement thread
                if (((ElaraSensor)Sensor).BackupRegisters() != AppLayerError.Type.NoError)
                {
                    // Possibly loose contact to USB sensor cable, abort thread execution
                    errorOccured = true;
                }

                // If above connection establishing has been failed
                if (errorOccured)
                {
                    // The stop flag is set before the event is sent, so any handler sees the
                    // thread as stopping.
                    MeasureThreadStopRequested = true;

                    // Send an event about the stopping of this measurement thread.
                    // Don't wait for even completion because the measure thread
                    // should stopp immediately. If the event would not be fired now
                    // the event handling would have to wait until the measurement
                    // thread is finally stoped (and the SHDLC thread would run into
                    // a timeout respectively a stucking).
                    SendAfterMeasureThreadStopedEvent();
                    Application.DoEvents();

                    // The exception goes to the catch below, which shows the message, and the
                    // finally block still restores registers and clears the running flag.
                    throw new Exception("Could not initialize the sensor devices.");
                }



                // Measurement thread loop
                bool restoreRegisterError = false;
                while (!MeasureThreadStopRequested)
                {
                    // Set new time to the actual (simulated) timestamp
                    DateTime measTSon = measTimestampActual.Now;

                    // Calculate time difference between the last and the actual measured timestamp
                    DateTime deltaTS = new DateTime(measTSon.Ticks - measTSnow.Ticks);



                    /////////////////////////////////////////
                    // Execute actual measurements
                    /////////////////////////////////////////
                    for (int i = 0; i < _MeasurementChannel.Length; i++)
                    {
                        if (_MeasurementChannel[i] != null)
                        {
                            ElaraProdMeasureID measId = ((ElaraProdMeasType)_MeasurementChannel[i]).ID;

                            resultCode = MeasureInternal(measId, out measValue);

                            // The value is cloned because measValue is reassigned on the next
                            // MeasureInternal call while the sample stays stored.
                            measSampledict.Add(i, new MeasSample(resultCode, (MeasValue)measValue.Clone()));

                            // After a failed measurement the saved registers are written back. If
                            // that write-back fails, it is retried after every following channel
                            // until it succeeds.
                            if ((resultCode != AppLayerError.Type.NoError) || restoreRegisterError)
                            {
                                if (((ElaraSensor)Sensor).RestoreRegisters() != AppLayerError.Type.NoError)
                                {
                                    restoreRegisterError = true;
                                }
                                else
                                {
                                    restoreRegisterError = false;
                                }
                            }
                        }
                    }



                    ///////////////////////////////////////////////
                    // Update measure event data
                    ///////////////////////////////////////////////
                    measEventData.Add(measCount, deltaTS, measSampledict);
                    // Cleared only after Add has taken the samples, so each cycle starts with an
                    // empty dictionary.
                    measSampledict.Clear();

                    // Increment measurement counter
                    measCount++;

                    ///////////////////////////////////////////////
                    // Throw an event to the given measure data event receiver
                    // if some measure data events should be thrown.
                    ///////////////////////////////////////////////
                    if (stopWatchMeasDataEvents.ElapsedMilliseconds >= MeasureDataEventIntervalMinMs)
                    {
                        // Events are sent at most once per MeasureDataEventIntervalMinMs. Samples
                        // from several cycles collect in measEventData in between, and no event is
                        // sent when nothing has collected.
                        if (measEventData.NoOfEntries > 0)
                        {
                            // Make deep copy of the measurement data object and throw by this event
                            // Don't pass measEventData directly this would destroy following datalogging.
                            SendNewMeasureDataEvent((MeasEventData)measEventData.Clone());
                            // Cleared only after the clone was handed over, so no sample is lost
                            // or sent twice.
                            measEventData.Clear();
                        }

                        // Reset plus Start restarts the interval from now, not from the previous
                        // deadline.
                        stopWatchMeasDataEvents.Reset();
                        stopWatchMeasDataEvents.Start();
                    }

                    ///////////////////////////////////////////////
                    // Wait until next measure data
                    ///////////////////////////////////////////////
                    while ((sw.ElapsedMilliseconds < MeasureThreadLoopDelayMs) && (!MeasureThreadStopRequested))
                    {
                        System.Threading.Thread.Sleep(1);
                    }

                    // Restart waiting
                    sw.Reset();
                    // sw is restarted at the top of the cycle, so the measurement time is part of
                    // MeasureThreadLoopDelayMs.
                    sw.Start();
                }
            }
            catch (Exception ex)
            {
                // The thread ends here on any exception; the error is only shown to the user, not
                // rethrown.
                MessageBox.Show("Error: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                ((ElaraSensor)Sensor).RestoreRegisters();
                // This is cleared last so ShutDown and other callers see the thread as running
                // until the registers have been restored.
                _MeasureThreadRunning = false;
            }
        }

        /// <summary>
        /// Inherited from ProductI2c.
        /// </summary>
        /// <param name="aMeasureThreadData">The measure thread data to be checked (can be null).</param>
        protected override void CheckMeasurtThreadData(MeasureThreadData aMeasureThreadData)
        {
            // A null value is accepted without checks.
            if (aMeasureThreadData != null)
            {
                // Get the object type as runtime object
                Type objType = aMeasureThreadData.GetType();

                // Accepts MeasureThreadData itself or any subclass of it.
                if ((!objType.IsSubclassOf(typeof(MeasureThreadData))) && (objType != typeof(MeasureThreadData)))
                {
                    throw new Exception("ElaraProduct.CheckMeasurtThreadData: The measure thread data must be " +
                                        "a MeasureThreadData object.");
                }
            }
        }


        #endregion


        #region protected functions


        /// <summary>
        /// Executes the measurement of the given measure specification ID and builds and returns the corresponding
        /// MeasValue object.
        /// </summary>
        /// <param name="aMeasId">The specification ID of the desired measure.</param>
        /// <param name="aMeasValue">Returns a corresponding MeasValue object, if successful and no error has occurred.
        /// </param>
        /// <returns>The error or warning type of the communication. <see cref="AppLayerError"/>.</returns>
        protected AppLayerError.Type MeasureInternal(ElaraProdMeasureID aMeasId, out MeasValue aMeasValue)
        {
            AppLayerError.Type resultCode;
            ushort humiTick = 1;
            ushort tempTick = 1;
            int tRes;
            int rhRes;
            ElaraSensor.ElaraLutId lutId = ElaraSensor.ElaraLutId.Lut1;
            // The resolution is written to the sensor before every measurement. RH and temperature
            // share the same register bits, so a measurement of the other quantity may have left a
            // different setting in place. If this write fails, all later sensor steps are skipped
            // and only the error code is returned.
            resultCode = WriteResolutionToSensor(aMeasId);
            if (resultCode == AppLayerError.Type.NoError)
            {
                resultCode = ReadUsedLutIdFromSensor(out lutId);
            }

            switch (aMeasId)
            {
                case ElaraProdMeasureID.HumiMeasPercentRH:

                    // The temperature resolution for the compensation reading is derived from the
                    // RH setting, because one register code sets both.
                    rhRes = _CurrentResolutions[aMeasId];
                    tRes = RhResToTRes(_CurrentResolutions[aMeasId]);

                    // A value object is created before the sensor calls. For every known ID
                    // aMeasValue is therefore never null, even on error. It then holds the initial
                    // zero, and the caller must check resultCode.
                    aMeasValue = new MeasValLin(0.0f);

                    if(resultCode == AppLayerError.Type.NoError)
                    {
                        resultCode = ((ElaraSensor)Sensor).SendMeasureCommand(ElaraSensor.ElaraMeasureID.HumiMeasHoldmaster);
                    }
                    if (resultCode == AppLayerError.Type.NoError)
                    {
                        resultCode = ((ElaraSensor)Sensor).ReadMeasurand(out humiTick);
                    }

                    // The RH conversion with LUT disabled also needs a temperature reading, so the
                    // percent-RH path always runs a second, temperature measurement after the
                    // humidity one.
                    if (resultCode == AppLayerError.Type.NoError)
                    {
                        resultCode = ((ElaraSensor)Sensor).SendMeasureCommand(ElaraSensor.ElaraMeasureID.TempMeasHoldmaster);
                    }
                    if (resultCode == AppLayerError.Type.NoError)
                    {
                        resultCode = ((ElaraSensor)Sensor).ReadMeasurand(out tempTick);
                    }

                    if (resultCode == AppLayerError.Type.NoError)
                    {
                        // calculate humidity from measured ticks
                        ((MeasValLin)aMeasValue).Value = HumiTickToRh(lutId, humiTick, tempTick, rhRes, tRes);
                    }

                    break;


                case ElaraProdMeasureID.HumiMeasTickSRH:

                    aMeasValue = new MeasValTick(0);

                    if (resultCode == AppLayerError.Type.NoError)
                    {
                        resultCode = ((ElaraSensor)Sensor).SendMeasureCommand(ElaraSensor.ElaraMeasureID.HumiMeasHoldmaster);
                    }
                    if (resultCode == AppLayerError.Type.NoError)
                    {
                        resultCode = ((ElaraSensor)Sensor).ReadMeasurand(out humiTick);
                    }
                    if (resultCode == AppLayerError.Type.NoError)
                    {
                        // shift to the 12-bit value, which drops the last two 'status' bits
                        // for error checking, see datasheet p.11
                        ((MeasValTick)aMeasValue).Value = humiTick >> 4;
                    }

                    break;


                case ElaraProdMeasureID.TempMeasCelsius:

                    tRes = _CurrentResolutions[aMeasId];

                    aMeasValue = new MeasValLin(0.0f);

                    if (resultCode == AppLayerError.Type.NoError)
                    {
                        resultCode = ((ElaraSensor)Sensor).SendMeasureCommand(ElaraSensor.ElaraMeasureID.TempMeasHoldmaster);
                    }
                    if (resultCode == AppLayerError.Type.NoError)
                    {
                        resultCode = ((ElaraSensor)Sensor).ReadMeasurand(out tempTick);
                    }

                    if (resultCode == AppLayerError.Type.NoError)
                    {
                        // calculate temperature from measured ticks
                        ((MeasValLin)aMeasValue).Value = TempTickToTCelsius(lutId, tempTick, tRes);
                    }

                    break;


                case ElaraProdMeasureID.TempMeasTickST:

                    aMeasValue = new MeasValTick(0);

                    if (resultCode == AppLayerError.Type.NoError)
                    {
                        resultCode = ((ElaraSensor)Sensor).SendMeasureCommand(ElaraSensor.ElaraMeasureID.TempMeasHoldmaster);
                    }
                    if (resultCode == AppLayerError.Type.NoError)
                    {
                        resultCode = ((ElaraSensor)Sensor).ReadMeasurand(out tempTick);
                    }
                    if (resultCode == AppLayerError.Type.NoError)
                    {
                        ((MeasValTick)aMeasValue).Value = tempTick >> 2;
                    }

                    break;


                case ElaraProdMeasureID.TempMeasFahrenheit:

                    tRes = _CurrentResolutions[aMeasId];

                    aMeasValue = new MeasValLin(0.0f);

                    if (resultCode == AppLayerError.Type.NoError)
                    {
                        resultCode = ((ElaraSensor)Sensor).SendMeasureCommand(ElaraSensor.ElaraMeasureID.TempMeasHoldmaster);
                    }
                    if (resultCode == AppLayerError.Type.NoError)
                    {
                        resultCode = ((ElaraSensor)Sensor).ReadMeasurand(out tempTick);
                    }

                    if (resultCode == AppLayerError.Type.NoError)
                    {
                        // calculate temperature from measured ticks
                        ((MeasValLin)aMeasValue).Value = TempTickToTFahrenheit(lutId, tempTick, tRes);
                    }

                    break;


                default:
                    throw new Exception("ElaraProduct.MeasureInternal: unknown ElaraProdMeasurdID enum value.");
            }

            return resultCode;
        }

        /// <summary>
        /// Retrieves resolutions from the sensor.
        /// </summary>
        /// <param name="aInitWithDefaultsIfComError">If true: if any error encounters, init _CurrentResolutions
        /// with default values. Use this parameter at startup or new connection creation. If false: if any error
        /// occurs, no data are written to _CurrentResolutions. Do not use this parameter at startup, but if just
        /// one resolution value should be changed. (_CurrentResolution would be partially filled with junk!)</param>
        /// <returns>The error or warning type of the communication. <see cref="AppLayerError"/>.</returns>
        protected AppLayerError.Type ReadResolutionsFromSensor(bool aInitWithDefaultsIfComError)
        {
            AppLayerError.Type resultCode;
            ushort userReg;


            // The dictionary is emptied first. On a read error with aInitWithDefaultsIfComError
            // false it stays empty, and later GetResolution or MeasureInternal lookups throw.
            _CurrentResolutions.Clear();

            resultCode = ((ElaraSensor)Sensor).ReadRegister(ElaraSensor.ElaraRegID.UserReg, out userReg);

            if (resultCode == AppLayerError.Type.NoError)
            {
                byte resBitField = 0;

                // The two resolution bits sit at register bits 7 and 0; bit 7 moves down to bit 1
                // so the pair forms a 0..3 code. For example, userReg 0x81 gives code 3 (11 bit RH
                // / 11 bit T), 0x80 gives 2 (10 / 13) and 0x01 gives 1 (8 / 12).
                resBitField |= (byte)((userReg & (1 << 7)) >> 6);
                resBitField |= (byte)(userReg & 1);

                // Each code fixes RH and temperature resolution together, so all five IDs are
                // always filled as one consistent set. The same pairs appear in RhResToTRes and
                // WriteResolutionToSensor and must stay in step with them.
                switch (resBitField)
                {
                    case 0:
                        _CurrentResolutions.Add(ElaraProdMeasureID.HumiMeasPercentRH, 12);
                        _CurrentResolutions.Add(ElaraProdMeasureID.HumiMeasTickSRH, 12);
                        _CurrentResolutions.Add(ElaraProdMeasureID.TempMeasCelsius, 14);
                        _CurrentResolutions.Add(ElaraProdMeasureID.TempMeasFahrenheit, 14);
                        _CurrentResolutions.Add(ElaraProdMeasureID.TempMeasTickST, 14);

                        break;

                    case 1:
                        _CurrentResolutions.Add(ElaraProdMeasureID.HumiMeasPercentRH, 8);
                        _CurrentResolutions.Add(ElaraProdMeasureID.HumiMeasTickSRH, 8);
                        _CurrentResolutions.Add(ElaraProdMeasureID.TempMeasCelsius, 12);
                        _CurrentResolutions.Add(ElaraProdMeasureID.TempMeasFahrenheit, 12);
                        _CurrentResolutions.Add(ElaraProdMeasureID.TempMeasTickST, 12);

                        break;

                    case 2:
                        _CurrentResolutions.Add(ElaraProdMeasureID.HumiMeasPercentRH, 10);
                        _CurrentResolutions.Add(ElaraProdMeasureID.HumiMeasTickSRH, 10);
                        _CurrentResolutions.Add(ElaraProdMeasureID.TempMeasCelsius, 13);
                        _CurrentResolutions.Add(ElaraProdMeasureID.TempMeasFahrenheit, 13);
                        _CurrentResolutions.Add(ElaraProdMeasureID.TempMeasTickST, 13);

                        break;

                    case 3:
                        _CurrentResolutions.Add(ElaraProdMeasureID.HumiMeasPercentRH, 11);
                        _CurrentResolutions.Add(ElaraProdMeasureID.HumiMeasTickSRH, 11);
                        _CurrentResolutions.Add(ElaraProdMeasureID.TempMeasCelsius, 11);
                        _CurrentResolutions.Add(ElaraProdMeasureID.TempMeasFahrenheit, 11);
                        _CurrentResolutions.Add(ElaraProdMeasureID.TempMeasTickST, 11);

                        break;

                    default:
                        throw new Exception("ElarapProduct.ReadResolutionsFromSensor: unknown resolution.");
                }
            }
            else
            {
                // setting default values
                if (aInitWithDefaultsIfComError)
                {
                    _CurrentResolutions.Add(ElaraProdMeasureID.HumiMeasPercentRH, 12);
                    _CurrentResolutions.Add(ElaraProdMeasureID.HumiMeasTickSRH, 12);
                    _CurrentResolutions.Add(ElaraProdMeasureID.TempMeasCelsius, 14);
                    _CurrentResolutions.Add(ElaraProdMeasureID.TempMeasFahrenheit, 14);
                    _CurrentResolutions.Add(ElaraProdMeasureID.TempMeasTickST, 14);
                }
            }

            return resultCode;
        }

        /// <summary>
        /// Writes the given resolution to the sensor.
        /// </summary>
        /// <param name="aMeasId">The measure specification ID for which the resolution shall be written to the sensor.
        /// </param>
        /// <returns>The error or warning type of the communication. <see cref="AppLayerError"/>.</returns>
        protected AppLayerError.Type WriteResolutionToSensor(ElaraProdMeasureID aMeasId)
        {
            AppLayerError.Type resultCode;
            ushort userReg;

            resultCode = ((ElaraSensor)Sensor).ReadRegister(ElaraSensor.ElaraRegID.UserReg, out userReg);

            if (resultCode == AppLayerError.Type.NoError)
            {
                // clear bits
                userReg &= 0x7E;

                switch (aMeasId)
                {
                    case ElaraProdMeasureID.HumiMeasPercentRH:
                    case ElaraProdMeasureID.HumiMeasTickSRH:

                        // The values written here are the inverse of the decoding in
                        // ReadResolutionsFromSensor: 0x00, 0x01, 0x80, 0x81 are codes 0, 1, 2, 3.
                        // Any resolution outside the four allowed values throws instead of
                        // writing.
                        if (_CurrentResolutions[aMeasId] == 12)
                        {
                            userReg |= 0x0;
                        }
                        else if (_CurrentResolutions[aMeasId] == 8)
                        {
                            userReg |= 0x1;
                        }
                        else if (_CurrentResolutions[aMeasId] == 10)
                        {
                            userReg |= 0x80;
                        }
                        else if (_CurrentResolutions[aMeasId] == 11)
                        {
                            userReg |= 0x81;
                        }
                        else
                        {
                            throw new Exception("ElaraProduct.WriteResolutionsToSensor: illegal resolution " +
                                "in _CurrentRewolutions.");
                        }

                        break;

                    case ElaraProdMeasureID.TempMeasCelsius:
                    case ElaraProdMeasureID.TempMeasFahrenheit:
                    case ElaraProdMeasureID.TempMeasTickST:

                        if (_CurrentResolutions[aMeasId] == 14)
                        {
                            userReg |= 0x00;
                        }
                        else if (_CurrentResolutions[aMeasId] == 12)
                        {
                            userReg |= 0x01;
                        }
                        else if (_CurrentResolutions[aMeasId] == 13)
                        {
                            userReg |= 0x80;
                        }
                        else if (_CurrentResolutions[aMeasId] == 11)
                        {
                            userReg |= 0x81;
                        }
                        else
                        {
                            throw new Exception("ElaraProduct.WriteResolutionsToSensor: illegal resolution " +
                                "in _CurrentRewolutions.");
                        }

                        break;

                    default:
                        throw new Exception("ElaraProduct.WriteResolutionsToSensor: unknown ElaraProdMeasurdID " +
                            "enum value.");
                }

                resultCode = ((ElaraSensor)Sensor).WriteRegister(ElaraSensor.ElaraRegID.UserReg, userReg);
            }
            
            return resultCode;
        }

        /// <summary>
        /// Checks which LUT ID the sensor is currently using.
        /// </summary>
        /// <param name="aLutId">The currently used LUT ID. If resultCode isn't AppLayerError.Type.NoError the value
        /// of the parameter is invalid!</param>
        /// <returns>The error or warning type of the communication. <see cref="AppLayerError"/>.</returns>
        private AppLayerError.Type ReadUsedLutIdFromSensor(out ElaraSensor.ElaraLutId aLutId)
        {
            // Preset so the out parameter is defined on a communication error; callers must check
            // the result code before using it.
            aLutId = ElaraSensor.ElaraLutId.Lut1;

            AppLayerError.Type resultCode;
            ushort userReg;

            resultCode = ((ElaraSensor)Sensor).ReadRegister(ElaraSensor.ElaraRegID.UserReg, out userReg);
            if (resultCode == AppLayerError.Type.NoError)
            {
                // extract LUT status
                switch ((userReg & 0x38) >> 3)
                {
                    case 0:
                        aLutId = ElaraSensor.ElaraLutId.LutDisabled;
                        break;
                    case 1:
                        aLutId = ElaraSensor.ElaraLutId.Lut1;
                        break;
                    case 2:
                        aLutId = ElaraSensor.ElaraLutId.Lut2;
                        break;
                    case 3:
                        aLutId = ElaraSensor.ElaraLutId.Lut3;
                        break;
                    case 4:
                        aLutId = ElaraSensor.ElaraLutId.Lut4;
                        break;
                    case 5:
                        aLutId = ElaraSensor.ElaraLutId.Lut5;
                        break;
                    case 6:
                        aLutId = ElaraSensor.ElaraLutId.Lut6;
                        break;
                    case 7:
                        aLutId = ElaraSensor.ElaraLutId.Lut7;
                        break;
                    default:
                        throw new Exception("ElaraProduct.ReadUsedLutIdFromSensor: illegal LUT ID code read from " +
                            "sensor.");
                }
            }

            return resultCode;
        }

        /// <summary>
        /// Maps a humidity resolution to the corresponding temperature resolution.
        /// </summary>
        /// <param name="aRhRes">The humidity resolution</param>
        /// <returns>The corresponding temperature resolution</returns>
        protected int RhResToTRes(int aRhRes)
        {
            // Pairs follow the register codes: 12/14 (code 0), 8/12 (code 1), 10/13 (code 2),
            // 11/11 (code 3).
            switch (aRhRes)
            {
                case 12:
                    return 14;

                case 8:
                    return 12;

                case 10:
                    return 13;

                case 11:
                    return 11;

                default:
                    throw new Exception("ElaraProduct.RhResToTRes: illegal RH resolution (" + aRhRes.ToString() +
                        " bit).");
            }
        }

        /// <summary>
        /// Maps a temperature resolution to the corresponding humidity resolution.
        /// </summary>
        /// <param name="aTRes">The temperature resolution.</param>
        /// <returns>The corresponding humidity resolution.</returns>
        protected int TResToRhRes(int aTRes)
        {
            // This is the inverse of RhResToTRes over the same four register codes.
            switch (aTRes)
            {
                case 14:
                    return 12;

                case 12:
                    return 8;

                case 13:
                    return 10;

                case 11:
                    return 11;

                default:
                    throw new Exception("ElaraProduct.TResToRhRes: illegal T resolution (" + aTRes.ToString() +
                        " bit).");
            }
        }

        protected float HumiTickToRh(ElaraSensor.ElaraLutId aLutId, ushort aHumiTick, ushort aTempTick, int aHumiRes, 
            int aTempRes)
        {
            switch (aLutId)
            {
                case ElaraSensor.ElaraLutId.LutDisabled:
                    // With LUT disabled the raw words are shifted to 12-bit humidity (>> 4) and
                    // 14-bit temperature (>> 2) before the polynomial is applied.
                    return (float)(-7.7239 + 0.038219 * (aHumiTick >> 4) + 0.00025329 * (aTempTick >> 2) - 
                        3.6634 * Math.Pow(10, -6) * (aHumiTick >> 4) * (aHumiTick >> 4) + 8.6345 * Math.Pow(10, -7) * 
                        (aHumiTick >> 4) * (aTempTick >> 2));

                case ElaraSensor.ElaraLutId.Lut1:
                    // The linear mapping works on the full 16-bit word. For example, tick 32768
                    // gives -6 + 125 * 0.5 = 56.5 %RH.
                    return (float)(-6 + 125 * (aHumiTick / 65536.0));

                case ElaraSensor.ElaraLutId.Lut7:
                    return (float)(-6 + 125 * (aHumiTick / 65536.0));

                default:
                    throw new Exception("ElaraProduct.HumiTickToRh: The humidity calculation for " + 
                        aLutId.ToString() + " is not implemented yet.");
            }
        }

        protected float TempTickToTCelsius(ElaraSensor.ElaraLutId aLutId, ushort aTempTick, int aTempRes)
        {
            switch (aLutId)
            {
                case ElaraSensor.ElaraLutId.LutDisabled:
                    // The polynomial uses the 14-bit temperature value (tick >> 2).
                    return (float)(-46.8375 + 0.011072 * (aTempTick >> 2) - 2.1233 * Math.Pow(10, -8) * 
                        (aTempTick >> 2) * (aTempTick >> 2));

                case ElaraSensor.ElaraLutId.Lut1:
                    // Linear 16-bit mapping. For example, tick 32768 gives -46.85 + 175.72 * 0.5 =
                    // 41.01 degC.
                    return (float)(-46.85 + 175.72 * (aTempTick / 65536.0));

                case ElaraSensor.ElaraLutId.Lut7:
                    return (float)(-46.85 + 175.72 * (aTempTick / 65536.0));

                default:
                    throw new Exception("ElaraProduct.TempTickToTCelsius: The temperature calculation for " +
                        aLutId.ToString() + " is not implemented yet.");
            }
        }

        protected float TempTickToTFahrenheit(ElaraSensor.ElaraLutId aLutId, ushort aTempTick, int aTempRes)
        {
            // The Fahrenheit value is computed from Celsius, so it supports exactly the LUT cases
            // Celsius supports. For example, 41.01 degC gives 105.818 degF.
            return (float)(TempTickToTCelsius(aLutId, aTempTick, aTempRes) * 1.8 + 32.0);
        }


        #endregion
    }
}
