/*
 * Connects the Taifun humidity and temperature sensor to the SensorViewer product layer. Load
 * creates the TaifunSensor on the I2C hardware, lists the measurement types, fills two measurement
 * channels and sets default bit resolutions; ShutDown stops measuring and drops the sensor. A
 * measurement by channel number and each turn of the background loop both go through
 * MeasureInternal. MeasureInternal asks the sensor for raw ticks at the resolution stored in
 * _CurrentResolutions and converts them to %RH, °C or °F. MeasureThread backs up the chip
 * registers, samples every enabled channel on each turn, batches the samples into events and
 * restores the registers on error and on exit. Register access and the serial number go straight
 * to the sensor, so Load must run before any of them.
 */
using ProductLayerException = System.Exception;

using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;


namespace SensorViewer
{
    /// <summary>
    /// The description attribute supplies the display text "Taifun Product" through
    /// System.ComponentModel.
    /// </summary>
    [DescriptionAttribute("Taifun Product")]
    public class TaifunProduct : SensorProductI2c
    {

        /// <summary>
        /// Bit resolution per measurement ID, covering all five IDs including the two tick IDs.
        /// SetResolution keeps the humidity IDs at one shared value and the temperature IDs at
        /// another. MeasureInternal reads this map by indexer on every measurement, so a missing
        /// key there would throw KeyNotFoundException.
        /// </summary>
        private Dictionary<TaifunProdMeasureID, int> _CurrentResolutions = new Dictionary<TaifunProdMeasureID, int>();

        public TaifunProduct(IComHwI2c aComHw, ComProtocolConfigI2c aComProtocolConfig)
            : base(aComHw, aComProtocolConfig)
        {
        }

        /// <summary>
        /// Must run before any measurement or register call, because every other method casts
        /// _Sensor to TaifunSensor and would hit a null sensor otherwise.
        /// </summary>
        public override void Load()
        {
            // create new sensor instance
            _Sensor = new TaifunSensor(I2cComHardware, I2cComProtocolConfig);

            // Measurement Types
            _PossibleMeasurements.Add(new TaifunProdMeasType(TaifunProdMeasureID.TempMeasCelsius));
            // Only these three types go into _PossibleMeasurements, which is the list
            // GetMeasureInfo, GetPossibleResolutions and SetResolution check against. The two tick
            // IDs are not added here.
            _PossibleMeasurements.Add(new TaifunProdMeasType(TaifunProdMeasureID.TempMeasFahrenheit));
            _PossibleMeasurements.Add(new TaifunProdMeasType(TaifunProdMeasureID.HumiMeasPercentRH));


            // Measurement channel
            _MeasurementChannel = new ProdMeasType[2];
            // Channel 0 measures °C and channel 1 measures %RH. A null slot in this array means
            // the channel is disabled, which Measure, GetMeasureInfo and the loop all test for.
            _MeasurementChannel[0] = new TaifunProdMeasType(TaifunProdMeasureID.TempMeasCelsius);
            _MeasurementChannel[1] = new TaifunProdMeasType(TaifunProdMeasureID.HumiMeasPercentRH);


            // MeasureThread waits until this many milliseconds have passed since the start of a
            // loop turn, so enabled channels are sampled about once per second unless the
            // measurements themselves take longer.
            MeasureThreadLoopDelayMs = 1000; // = 1s

            // Resulution default values
            _CurrentResolutions[TaifunProdMeasureID.HumiMeasTickSRH] = 12;
            // The defaults match the top entry of each list from GetPossibleResolutions: 12 bits
            // for humidity and 14 bits for temperature.
            _CurrentResolutions[TaifunProdMeasureID.HumiMeasPercentRH] = 12;
            _CurrentResolutions[TaifunProdMeasureID.TempMeasTickST] = 14;
            _CurrentResolutions[TaifunProdMeasureID.TempMeasCelsius] = 14;
            _CurrentResolutions[TaifunProdMeasureID.TempMeasFahrenheit] = 14;
        }


        /// <summary>
        /// The measure thread is stopped first, because its loop and its finally block both call
        /// into the sensor.
        /// </summary>
        public override void ShutDown()
        {
            if (MeasureThreadRunning)
            {
                StopMeasureThread();
            }
            _Sensor = null;

        }


        /// <summary>
        /// The next four methods only cast _Sensor and forward the call, so they need a sensor
        /// created by Load and not yet released by ShutDown.
        /// </summary>
        public List<KeyValuePair<TaifunSensor.TaifunRegID, RegInfo>> GetAllAccessibleRegisters()
        {
            return ((TaifunSensor)_Sensor).GetAllAccessibleRegisters();
        }


        public List<KeyValuePair<TaifunSensor.TaifunRegID, RegInfo>> GetAccessibleRegisters(RegInfo.AccRight aRequiredAccRight)
        {
            return ((TaifunSensor)_Sensor).GetAccessibleRegisters(aRequiredAccRight);
        }


        /// <summary>
        /// The raw 16-bit register value is returned through aValue, and the sensor's error code is
        /// passed back unchanged.
        /// </summary>
        public AppLayerError.Type ReadRegister(TaifunSensor.TaifunRegID aRegister, out ushort aValue)
        {
            return ((TaifunSensor)_Sensor).ReadRegister(aRegister, out aValue);
        }


        public AppLayerError.Type WriteRegister(TaifunSensor.TaifunRegID aRegister, ushort aValue)
        {
            return ((TaifunSensor)_Sensor).WriteRegister(aRegister, aValue);
        }


        /// <summary>
        /// aMeasValue is set to null first so the out parameter is assigned even when an exception
        /// is thrown. Invalid input throws instead of returning an error code.
        /// </summary>
        public override AppLayerError.Type Measure(int aChannel,  out MeasValue aMeasValue)
        {
            aMeasValue = null;

            // With the two channels from Load, only 0 and 1 pass this check. For example, 2 or -1
            // throws.
            if ((aChannel < 0) || (aChannel >= _MeasurementChannel.Length))
            {
                throw new ProductLayerException("TaifunProduct.Measure: the measure channel number (" + aChannel + ") is out of range.");
            }

            if (_MeasurementChannel[aChannel] == null)
            {
                throw new ProductLayerException("TaifunProduct.Measure: the measure channel #" + aChannel + " is disabled.");
            }

            // The channel holds a TaifunProdMeasType, and only its ID is needed to select the
            // sensor command and the conversion.
            TaifunProdMeasureID myMeasId = ((TaifunProdMeasType)_MeasurementChannel[aChannel]).ID;

            return MeasureInternal(myMeasId, out aMeasValue);
        }


        /// <summary>
        /// Uses the same range and enabled checks as Measure, then looks up the info for the type
        /// assigned to that channel.
        /// </summary>
        public override AppLayerError.Type GetMeasureInfo(int aChannel, out MeasureInfo aMeasureInfo)
        {
            // Test measurement channel
            if ((aChannel < 0) || (aChannel >= _MeasurementChannel.Length))
            {
                throw new ProductLayerException("TaifunProduct.GetMeasureInfo: channel number is out of range.");
            }

            // Test if enabled
            if (_MeasurementChannel[aChannel] == null)
            {
                throw new ProductLayerException("TaifunProduct.GetMeasureInfo: the measurement channel is not enabled.");
            }

            // Forwards to the overload below, so info for a channel and info for a type are built
            // the same way.
            return GetMeasureInfo(_MeasurementChannel[aChannel], out aMeasureInfo);
        }

        /// <summary>
        /// Builds a fresh MeasureInfo for the type. Linear types get a physical range and unit, and
        /// tick types get a raw count range with the unit set to tick.
        /// </summary>
        public override AppLayerError.Type GetMeasureInfo(ProdMeasType aMeasurement, out MeasureInfo aMeasureInfo)
        {
            // Test if aMeasureType is implemented
            if (_PossibleMeasurements.Find(new Predicate<ProdMeasType>(aMeasurement.IsEqual)) == null)
            {
                throw new ProductLayerException("TaifunProduct.GetMeasureInfo: unknown measurement type '" + aMeasurement + "'.");
            }

            AppLayerError.Type	myReturn = AppLayerError.Type.NoError;
            // The tick cases below are reached only when a tick type matches an entry of
            // _PossibleMeasurements through IsEqual.
            switch (((TaifunProdMeasType) aMeasurement).ID)
            {
                case TaifunProdMeasureID.HumiMeasPercentRH:
                    aMeasureInfo = new MeasureInfoLin();
                    aMeasureInfo.ProdMeasType = aMeasurement;

                    ((MeasureInfoLin)aMeasureInfo).MinVal = 0.0f;
                    ((MeasureInfoLin)aMeasureInfo).MaxVal = 100.0f;
                    aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
                    aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.percentRH;
                    aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
                    break;
                case TaifunProdMeasureID.HumiMeasTickSRH:
                    aMeasureInfo = new MeasureInfoTick();
                    aMeasureInfo.ProdMeasType = aMeasurement;

                    ((MeasureInfoTick)aMeasureInfo).MinVal = 5461;
                    ((MeasureInfoTick)aMeasureInfo).MaxVal = 60075;
                    aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
                    aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.tick;
                    aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
                    break;
                case TaifunProdMeasureID.TempMeasCelsius:
                    aMeasureInfo = new MeasureInfoLin();
                    aMeasureInfo.ProdMeasType = aMeasurement;

                    ((MeasureInfoLin)aMeasureInfo).MinVal = -30.0f;
                    ((MeasureInfoLin)aMeasureInfo).MaxVal = 100.0f;
                    aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
                    aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.degreeC;
                    aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
                    break;
                case TaifunProdMeasureID.TempMeasFahrenheit:
                    aMeasureInfo = new MeasureInfoLin();
                    aMeasureInfo.ProdMeasType = aMeasurement;

                    ((MeasureInfoLin)aMeasureInfo).MinVal = -22.0f /* -30 * 1.8 + 32 */;
                    ((MeasureInfoLin)aMeasureInfo).MaxVal = 212.0f /* 100 * 1.8 + 32 */;
                    aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
                    aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.degreeF;
                    aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
                    break;
                // Passed through TempTickToTCelsius, 5617 gives about -30 °C and 54302 gives about
                // 100 °C. These are the same limits as the °C case above.
                case TaifunProdMeasureID.TempMeasTickST:
                    aMeasureInfo = new MeasureInfoTick();
                    aMeasureInfo.ProdMeasType = aMeasurement;

                    ((MeasureInfoTick)aMeasureInfo).MinVal = 5617;
                    ((MeasureInfoTick)aMeasureInfo).MaxVal = 54302;
                    aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
                    aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.tick;
                    aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
                    break;
                // Any ID not handled above throws, so no MeasureInfo is returned unset.
                default:
                    throw new ProductLayerException("TaifunProduct.GetMeasureInfo: unknown TaifunProdMeasureID enum.");
            }

            return myReturn;
        }


        /// <summary>
        /// Returns a new list on each call, so callers may change it freely. SetResolution also
        /// uses this list to validate its input.
        /// </summary>
        public override List<int> GetPossibleResolutions(ProdMeasType aMeasureType)
        {
            List<int>	myReturn = new List<int>();

            // Test if aMeasureType is implemented
            if (_PossibleMeasurements.Find(new Predicate<ProdMeasType>(aMeasureType.IsEqual)) == null)
            {
                throw new ProductLayerException("TaifunProduct.GetPossibleResolutions: unknown measurement type '" + aMeasureType + "'.");
            }

            // Get possible resoluitions
            TaifunProdMeasureID whichMeas = ((TaifunProdMeasType)aMeasureType).ID;
            // The three temperature IDs share one set of values and the two humidity IDs share
            // another, because both kinds of ID come from the same chip measurement.
            switch (whichMeas)
            {
                case TaifunProdMeasureID.HumiMeasPercentRH:
                case TaifunProdMeasureID.HumiMeasTickSRH:
                    // Humidity accepts 9 to 12 bits.
                    myReturn.Add(9);
                    myReturn.Add(10);
                    myReturn.Add(11);
                    myReturn.Add(12);
                    break;
                case TaifunProdMeasureID.TempMeasCelsius:
                case TaifunProdMeasureID.TempMeasFahrenheit:
                case TaifunProdMeasureID.TempMeasTickST:
                    // Temperature accepts 11 to 14 bits.
                    myReturn.Add(11);
                    myReturn.Add(12);
                    myReturn.Add(13);
                    myReturn.Add(14);
                    break;
                default:
                    throw new ProductLayerException("TaifunProduct.GetPossibleResolutions: unknown TaifunProdMeasureID enum value.");
            }

            return myReturn;
        }


        /// <summary>
        /// Unlike the other methods, this one does not check _PossibleMeasurements. Any ID with a
        /// stored entry is answered, including the tick IDs set in Load.
        /// </summary>
        public override AppLayerError.Type GetResolution(ProdMeasType aMeasureType, out int aResolution)
        {
            AppLayerError.Type myReturn = AppLayerError.Type.NoError;

            aResolution = 0;		// initialize to fault value

            TaifunProdMeasureID whichMeas = ((TaifunProdMeasType)aMeasureType).ID;

            // After Load, all five IDs have an entry, so this throws only if the dictionary lacks
            // the ID.
            if (!_CurrentResolutions.ContainsKey(whichMeas))
            {
                throw new ProductLayerException("TaifunProduct.GetResolution: there is no resolution set for the given measure type.");
            }

            aResolution = _CurrentResolutions[whichMeas];

            return myReturn;
        }


        /// <summary>
        /// Validates the type and the bit count, then writes the value to every ID of the same
        /// quantity. For example, setting °F to 12 also sets °C and temperature ticks to 12.
        /// Nothing is sent to the chip here; MeasureInternal passes the stored value with each
        /// measurement call.
        /// </summary>
        public override AppLayerError.Type SetResolution(ProdMeasType aMeasureType, int aResolution)
        {
            AppLayerError.Type myReturn = AppLayerError.Type.NoError;

            // Test if aMeasureType is implemented
            if (_PossibleMeasurements.Find(new Predicate<ProdMeasType>(aMeasureType.IsEqual)) == null)
            {
                throw new ProductLayerException("TaifunProduct.SetResolution: unknown measurement type '" + aMeasureType + "'.");
            }

            // Check if resolution is a possible setting
            List<int>	myResolutions = GetPossibleResolutions(aMeasureType);
            // For example, 10 bits for a temperature type is not in the list {11, 12, 13, 14} and
            // throws.
            if (!myResolutions.Contains(aResolution))
            {
                throw new ProductLayerException("TaifunProduct.SetResolution: resolution of " + aResolution + "bit is not possible with the measurement '" + aMeasureType + "'.");
            }

            // Set resolutions for both H and T measurements. But only in memory and not on the chip. That is done before measuremnt start
            TaifunProdMeasureID whichMeas = ((TaifunProdMeasType)aMeasureType).ID;
            // Both branches add a missing key and overwrite an existing one, so this works even if
            // Load did not fill the map.
            switch (whichMeas)
            {
                case TaifunProdMeasureID.HumiMeasPercentRH:
                case TaifunProdMeasureID.HumiMeasTickSRH:
                    // Humidity as %RH and humidity as ticks share one resolution.
                    if (_CurrentResolutions.ContainsKey(TaifunProdMeasureID.HumiMeasPercentRH))
                    {
                        _CurrentResolutions[TaifunProdMeasureID.HumiMeasPercentRH] = aResolution;
                    }
                    else
                    {
                        _CurrentResolutions.Add(TaifunProdMeasureID.HumiMeasPercentRH, aResolution);
                    }

                    if (_CurrentResolutions.ContainsKey(TaifunProdMeasureID.HumiMeasTickSRH))
                    {
                        _CurrentResolutions[TaifunProdMeasureID.HumiMeasTickSRH] = aResolution;
                    }
                    else
                    {
                        _CurrentResolutions.Add(TaifunProdMeasureID.HumiMeasTickSRH, aResolution);
                    }
                    break;
                case TaifunProdMeasureID.TempMeasCelsius:
                case TaifunProdMeasureID.TempMeasFahrenheit:
                case TaifunProdMeasureID.TempMeasTickST:
                    // All three temperature IDs get the same resolution, so °C, °F and tick
                    // readings always use the same setting.
                    if (_CurrentResolutions.ContainsKey(TaifunProdMeasureID.TempMeasCelsius))
                    {
                        _CurrentResolutions[TaifunProdMeasureID.TempMeasCelsius] = aResolution;
                    }
                    else
                    {
                        _CurrentResolutions.Add(TaifunProdMeasureID.TempMeasCelsius, aResolution);
                    }

                    if (_CurrentResolutions.ContainsKey(TaifunProdMeasureID.TempMeasFahrenheit))
                    {
                        _CurrentResolutions[TaifunProdMeasureID.TempMeasFahrenheit] = aResolution;
                    }
                    else
                    {
                        _CurrentResolutions.Add(TaifunProdMeasureID.TempMeasFahrenheit, aResolution);
                    }

                    if (_CurrentResolutions.ContainsKey(TaifunProdMeasureID.TempMeasTickST))
                    {
                        _CurrentResolutions[TaifunProdMeasureID.TempMeasTickST] = aResolution;
                    }
                    else
                    {
                        _CurrentResolutions.Add(TaifunProdMeasureID.TempMeasTickST, aResolution);
                    }
                    break;	
                default:
                    throw new ProductLayerException("TaifunProduct.SetResolution: Unknown TaifunProdMeasID enum value.");
            }

            return myReturn;
        }


        /// <summary>
        /// The serial number is read from the chip through the Sensor property rather than the
        /// _Sensor field.
        /// </summary>
        public override AppLayerError.Type GetProductSerial(out ulong aSerial)
        {
            return ((TaifunSensor)Sensor).GetChipSerial(out aSerial);
        }


        /// <summary>
        /// This is a fixed text, and the method always reports NoError.
        /// </summary>
        public override AppLayerError.Type GetProductArticleCode(out string aArticleCode)
        {
            aArticleCode = "SHTC1";

            return AppLayerError.Type.NoError;
        }


        /// <summary>
        /// Methods run in the Measure Thread
        /// </summary>
        /// <param name="aMeasureThreadData"></param>
        protected override void MeasureThread(object aMeasureThreadData)
        {
            // Any exception in setup or in the loop ends the thread through the catch below, and
            // the finally block always restores the chip registers and clears the running flag.
            try
            {
                Stopwatch myMesaureLoopStopwatch = new Stopwatch();

                // Despite its name, true here marks a failure. During setup it means that a
                // channel info lookup or the register backup failed. In the loop it means that a
                // register restore is still pending.
                bool relInitOk = false;

                AppLayerError.Type myRet = AppLayerError.Type.NoError;

                MeasValue myMeasValue = new MeasValTick(0);
                ulong myMeasCounter = 0;
                // Holds one sample per enabled channel for the current loop turn, keyed by channel
                // number, and is cleared after each turn.
                Dictionary<int, MeasSample> myMeasSamples = new Dictionary<int, MeasSample>();
                List<int> enabledMeasChs = GetListOfEnabledMeasureChannels();

                // Prepare the meas even data entry
                MeasEventData myMeasData = new MeasEventData(enabledMeasChs);
                // The event data is built for the enabled channels as they are when the thread
                // starts. A channel enabled later gets no info here.
                myMeasData.TimeStampFormat = this.TimeStampFormat;

                // Create precise time object for timestamp measurement
                DateTimePrecise myDateTimePrecise = new DateTimePrecise(10);

                // Stopwatch to controll sending the measure data event
                Stopwatch myMeasDataEvtTimer = new Stopwatch();
                // This stopwatch times event sending and runs separately from the loop stopwatch,
                // so sampling and event intervals can differ.
                myMeasDataEvtTimer.Start();

                // Set up measure info on the MeasDataEvent
                foreach (int aMeasChNr in enabledMeasChs)
                {
                    MeasureInfo aMeasureInfo;
                    // Each enabled channel's info is attached to the event data once, before
                    // sampling begins.
                    myRet = GetMeasureInfo(aMeasChNr, out aMeasureInfo);
                    if (myRet != AppLayerError.Type.NoError)
                    {
                        relInitOk = true;
                        continue;
                    }

                    // The channel's measurement type is cloned, so the event info does not share
                    // the object held in _MeasurementChannel.
                    aMeasureInfo.ProdMeasType = (ProdMeasType)_MeasurementChannel[aMeasChNr].Clone();
                    myMeasData.SetMeasureChannelInfo(aMeasChNr, aMeasureInfo);
                }

                // Start stopwatch for measure loop turn
                myMesaureLoopStopwatch.Start();

                DateTime myTimeStampStart;        // First timestamp as a reference - value from DateTime.Now.Ticks.

                // In Absolute mode nothing is subtracted, so myClockSpan holds absolute time. In
                // Relative mode each sample's time is the span since the thread started.
                if (TimeStampFormat == TimeInfoFormat.Absolute)
                {
                    myTimeStampStart = new DateTime(0);
                }
                else
                {
                    // In Relative mode, the reference point is the moment the thread starts.
                    myTimeStampStart = myDateTimePrecise.Now;        // First timestamp as a reference - value from DateTime.Now.Ticks.
                }

                // Backup all chip registers
                if (((TaifunSensor)Sensor).BackupRegisters() != AppLayerError.Type.NoError)
                {
                    relInitOk = true;
                }


                // Check if there was any error during the initialization. If so send stop event and return from thread
                if (relInitOk == true)
                {
                    // On a setup failure, stop is requested and the stop event is sent before
                    // throwing, so listeners learn the thread has ended. The throw then leads to
                    // the catch and finally blocks.
                    MeasureThreadStopRequested = true;
                    SendAfterMeasureThreadStopedEvent();
                    System.Windows.Forms.Application.DoEvents();

                    throw new ProductLayerException("Could not initialize the sensor devices.");
                }

                // Loop
                while (MeasureThreadStopRequested == false)
                {
                    // The difference is wrapped back into a DateTime. In Relative mode, a sample
                    // taken 2.5 s after start becomes a DateTime 2.5 s past DateTime(0). In
                    // Absolute mode, the value equals the current time.
                    DateTime myClockSpan = new DateTime((myDateTimePrecise.Now - myTimeStampStart).Ticks);

                    // Get measurement value from each meas channel
                    for (int aChannelNr = 0; aChannelNr < _MeasurementChannel.Length; aChannelNr++)
                    {
                        // Test of channel is enabled
                        if (_MeasurementChannel[aChannelNr] != null)
                        {
                            // Get internal enum value from channel info
                            TaifunProdMeasureID myMeasId = ((TaifunProdMeasType)_MeasurementChannel[aChannelNr]).ID;

                            // Measure
                            myRet = MeasureInternal(myMeasId, out myMeasValue);

                            // Add to MeasureSample Dictionary
                            myMeasSamples.Add(aChannelNr, new MeasSample(myRet, (MeasValue)myMeasValue.Clone()));

                            // A failed measurement, or a restore still pending from an earlier
                            // channel, triggers a register restore. A successful restore clears
                            // the pending mark, and a failed one keeps it set so the next channel
                            // tries again.
                            if ((myRet != AppLayerError.Type.NoError) || relInitOk)
                            {
                                // restore cnip on error
                                if (((TaifunSensor)Sensor).RestoreRegisters() != AppLayerError.Type.NoError)
                                {
                                    relInitOk = true;
                                }
                                else
                                {
                                    relInitOk = false;
                                }
                            }
                        }
                    }


                    // Add measure sample to measure event data
                    myMeasData.Add(myMeasCounter, myClockSpan, myMeasSamples);
                    // Clearing is needed because the next turn adds the same channel numbers, and
                    // Dictionary.Add throws on a key that already exists.
                    myMeasSamples.Clear();

                    // Increase measure counter
                    myMeasCounter++;

                    // Send MeasureDataEvent but only after specified interval
                    if (myMeasDataEvtTimer.ElapsedMilliseconds >= MeasureDataEventIntervalMinMs)
                    {
                        // Turns that arrive before the interval has passed pile up in myMeasData.
                        // They are sent together as one event and then cleared.
                        if (myMeasData.NoOfEntries != 0)
                        {
                            // Send MeasureDataEvent object
                            SendNewMeasureDataEvent((MeasEventData)myMeasData.Clone());
            
                            // Create a complete new MeasureDataEvent object for the next incoming data
                            myMeasData.Clear();
                        }

                        // Restart timer
                        myMeasDataEvtTimer.Reset();
                        // The timer restarts even when nothing was sent, so the next event waits a
                        // full interval.
                        myMeasDataEvtTimer.Start();
                    }

                    
                    // Wait for next loop trigger
                    while (
                        (myMesaureLoopStopwatch.ElapsedMilliseconds < MeasureThreadLoopDelayMs) 
                        && (MeasureThreadStopRequested == false)
                        )
                    {
                        // Sleeping 1 ms per check lets a stop request end the wait within about a
                        // millisecond, instead of waiting out the whole loop delay.
                        System.Threading.Thread.Sleep(1);
                    }
                    // The loop stopwatch restarts after the wait, so the delay covers measuring
                    // time as well. For example, 300 ms of measuring leaves about 700 ms of
                    // waiting at 1000 ms.
                    myMesaureLoopStopwatch.Reset();
                    myMesaureLoopStopwatch.Start();
                }
            }
            catch (System.Exception e)
            {
                // The error is shown in a message box from the measure thread, and the thread then
                // ends through the finally block.
                System.Windows.Forms.MessageBox.Show("Error: " + e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Restore cnip
                ((TaifunSensor)Sensor).RestoreRegisters();
                // This flag is cleared after the restore, so MeasureThreadRunning stays true until
                // the chip registers have been put back.
                _MeasureThreadRunning = false;
            }
        }


        /// <summary>
        /// A null argument passes without any check. Otherwise, the runtime type must be
        /// MeasureThreadData or derive from it.
        /// </summary>
        protected override void CheckMeasurtThreadData(MeasureThreadData aMeasureThreadData)
        {
            if (aMeasureThreadData != null)
            {
                System.Type t = aMeasureThreadData.GetType();

                if ((!t.IsSubclassOf(typeof(MeasureThreadData))) && (t != typeof(MeasureThreadData)))
                {
                    throw new ProductLayerException("TaifunProduct.CheckMeasurtThreadData: The measure thread data must be a MeasureThreadData object.");
                }
            }
        }


        /// <summary>
        /// Methods to get measure values and convert to physical units
        /// </summary>
        protected AppLayerError.Type MeasureInternal(TaifunProdMeasureID aMeasId, out MeasValue aMeasValue)
        {
            // Returns the sensor's error code. On failure, aMeasValue still holds a zero value of
            // the right type (linear or tick), so callers such as the loop can clone it safely.
            AppLayerError.Type myRet = AppLayerError.Type.NoError;
            ushort myMeasValue1 = 1;
            ushort myMeasValue2 = 1;

            // Each case creates the value object for its type, reads raw ticks from the humidity
            // or temperature command at the stored resolution, and converts them only when the
            // read succeeded.
            switch (aMeasId)
            {
                case TaifunProdMeasureID.HumiMeasPercentRH:
                    aMeasValue = new MeasValLin(0.0f);
                    if (myRet == AppLayerError.Type.NoError)
                    {
                        // _CurrentResolutions[aMeasId] is read on every call, so a change made by
                        // SetResolution takes effect on the next measurement.
                        myRet = ((TaifunSensor)Sensor).Measure(TaifunSensor.TaifunMeasureID.HumiMeasHoldmaster, _CurrentResolutions[aMeasId], out myMeasValue1);
                    }
                    if (myRet == AppLayerError.Type.NoError)
                    {
                        ((MeasValLin)aMeasValue).Value = HumiTickToRh(myMeasValue1);
                    }
                    break;
                case TaifunProdMeasureID.HumiMeasTickSRH:
                    aMeasValue = new MeasValTick(0);
                    if (myRet == AppLayerError.Type.NoError)
                    {
                        // The tick variant issues the same humidity command but stores the raw
                        // 16-bit value without conversion.
                        myRet = ((TaifunSensor)Sensor).Measure(TaifunSensor.TaifunMeasureID.HumiMeasHoldmaster, _CurrentResolutions[aMeasId], out myMeasValue1);
                    }
                    if (myRet == AppLayerError.Type.NoError)
                    {
                        ((MeasValTick)aMeasValue).Value = myMeasValue1;
                    }
                    break;
                case TaifunProdMeasureID.TempMeasCelsius:
                    aMeasValue = new MeasValLin(0.0f);
                    if (myRet == AppLayerError.Type.NoError)
                    {
                        myRet = ((TaifunSensor)Sensor).Measure(TaifunSensor.TaifunMeasureID.TempMeasHoldmaster, _CurrentResolutions[aMeasId], out myMeasValue2);
                    }
                    if (myRet == AppLayerError.Type.NoError)
                    {
                        ((MeasValLin)aMeasValue).Value = TempTickToTCelsius(myMeasValue2);
                    }
                    break;
                case TaifunProdMeasureID.TempMeasFahrenheit:
                    aMeasValue = new MeasValLin(0.0f);
                    if (myRet == AppLayerError.Type.NoError)
                    {
                        myRet = ((TaifunSensor)Sensor).Measure(TaifunSensor.TaifunMeasureID.TempMeasHoldmaster, _CurrentResolutions[aMeasId], out myMeasValue2);
                    }
                    if (myRet == AppLayerError.Type.NoError)
                    {
                        ((MeasValLin)aMeasValue).Value = TempTickToTFahrenheit(myMeasValue2);
                    }
                    break;
                case TaifunProdMeasureID.TempMeasTickST:
                    aMeasValue = new MeasValTick(0);
                    if (myRet == AppLayerError.Type.NoError)
                    {
                        // The tick variant issues the same temperature command but stores the raw
                        // 16-bit value without conversion.
                        myRet = ((TaifunSensor)Sensor).Measure(TaifunSensor.TaifunMeasureID.TempMeasHoldmaster, _CurrentResolutions[aMeasId], out myMeasValue2);
                    }
                    if (myRet == AppLayerError.Type.NoError)
                    {
                        ((MeasValTick)aMeasValue).Value = myMeasValue2;
                    }
                    break;
                default:
                    throw new ProductLayerException("TaifunProduct.MeasureInternal: unknown TaifunProdMeasurdID enum value.");
            }

            return myRet;
        }



        /// <summary>
        /// Scales the 16-bit tick linearly to 0 up to just below 100 %RH in float arithmetic. For
        /// example, 32768 gives 100 * 32768 / 65536 = 50.0.
        /// </summary>
        protected float HumiTickToRh(ushort aHumiTick)
        {
            return 100.0f * aHumiTick / 65536;
        }

        /// <summary>
        /// Maps the tick linearly from -45 °C at 0 to just below 130 °C at 65535. For example,
        /// 32768 gives -45 + 175 * 0.5 = 42.5 °C.
        /// </summary>
        protected float TempTickToTCelsius(ushort aTempTick)
        {
            return -45.0f + 175.0f * aTempTick / 65536;
        }

        /// <summary>
        /// Converts the Celsius result in double precision and casts it back to float. For example,
        /// 42.5 °C gives 42.5 * 1.8 + 32 = 108.5 °F.
        /// </summary>
        protected float TempTickToTFahrenheit(ushort aTempTick)
        {
            return (float)(TempTickToTCelsius(aTempTick) * 1.8 + 32);
        }
    }
}
