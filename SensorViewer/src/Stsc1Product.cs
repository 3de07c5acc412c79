/*
 * Drives a temperature sensor over I2C as a one-channel product. Load creates the sensor and sets
 * up the Celsius and Fahrenheit measurement types, one active channel and a 14-bit resolution, and
 * it must run before any other call. Measure and the background MeasureThread both go through
 * MeasureInternal, which reads a raw tick at the stored resolution and converts it to the
 * requested unit. The thread backs up the chip registers first. It then samples every enabled
 * channel once per loop period and sends the samples to listeners in batches. The registers are
 * restored when a read fails, while an earlier restore still needs retrying, and when the thread
 * ends.
 */
#pragma warning disable 0168, 0219, 1591, 1573, 0109

using System;
using System.Collections.Generic;
using System.ComponentModel;

using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace SensorViewer
{
    /// <summary>
    /// Adds product-level checks, unit conversion and timed sampling on top of TaifunSensor, the
    /// sensor object Load creates.
    /// </summary>
    [Description("Stsc1 Product")]
    public class Stsc1Product : SensorProductI2c
    {
        /// <summary>
        /// Holds one resolution in bits per measurement ID. SetResolution keeps all three entries
        /// equal, and GetResolution and MeasureInternal read from here.
        /// </summary>
        Dictionary<TaifunProdMeasureID, int> _CurrentResolutions = new Dictionary<TaifunProdMeasureID, int>();

        /// <summary>
        /// The sensor is not created here; Load creates it, so the product cannot measure until
        /// Load has run.
        /// </summary>
        public Stsc1Product(IComHwI2c aComHw, ComProtocolConfigI2c aComProtocolConfig) : base(aComHw, aComProtocolConfig)
        {
        }        

        /// <summary>
        /// Sets the loop period to 1000 ms, so the thread takes at most one sample set per second.
        /// </summary>
        public override void Load()
        {
            _Sensor = new TaifunSensor(I2cComHardware, I2cComProtocolConfig);
            _PossibleMeasurements.Add(new TaifunProdMeasType(TaifunProdMeasureID.TempMeasCelsius));
            _PossibleMeasurements.Add(new TaifunProdMeasType(TaifunProdMeasureID.TempMeasFahrenheit));

            _MeasurementChannel = new ProdMeasType[1];  // There are no two channels any more!
            _MeasurementChannel[0] = new TaifunProdMeasType(TaifunProdMeasureID.TempMeasCelsius);

            MeasureThreadLoopDelayMs = 1000;

            // The tick ID has its own entry even though it is not offered as a possible
            // measurement, because MeasureInternal looks up the resolution for whichever ID it is
            // given.
            _CurrentResolutions[TaifunProdMeasureID.TempMeasTickST] = 14;
            _CurrentResolutions[TaifunProdMeasureID.TempMeasCelsius] = 14;
            _CurrentResolutions[TaifunProdMeasureID.TempMeasFahrenheit] = 14;
        }

        /// <summary>
        /// The thread is stopped before the sensor reference is cleared, because the measure loop
        /// and its finally block call into the sensor.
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
        /// This and the three register methods below cast the sensor to TaifunSensor and pass the
        /// call through unchanged. Before Load or after ShutDown the sensor is null and the call
        /// throws.
        /// </summary>
        public List<KeyValuePair<TaifunSensor.TaifunRegID, RegInfo>> GetAllAccessibleRegisters()
        {
            return ((TaifunSensor)_Sensor).GetAllAccessibleRegisters();
        }

        public List<KeyValuePair<TaifunSensor.TaifunRegID, RegInfo>> GetAccessibleRegisters(RegInfo.AccRight aRequiredAccRight)
        {
            return ((TaifunSensor)_Sensor).GetAccessibleRegisters(aRequiredAccRight);
        }

        public AppLayerError.Type ReadRegister(TaifunSensor.TaifunRegID aRegister, out ushort aValue)
        {
            return ((TaifunSensor)_Sensor).ReadRegister(aRegister, out aValue);
        }

        public AppLayerError.Type WriteRegister(TaifunSensor.TaifunRegID aRegister, ushort aValue)
        {
            return ((TaifunSensor)_Sensor).WriteRegister(aRegister, aValue);
        }

        /// <summary>
        /// Only index 0 exists, so any other channel throws. The channel's ID then picks the unit
        /// and conversion in MeasureInternal.
        /// </summary>
        public override AppLayerError.Type Measure(int aChannel, out MeasValue aMeasValue)
        {
            aMeasValue = null;

            if (aChannel < 0 || aChannel >= _MeasurementChannel.Length)
            {
                throw (new Exception("Stsc1Product.Measure: the measure channel number (" + aChannel.ToString() + ") is out of range."));
            }
            if (_MeasurementChannel[aChannel] == null)
            {
                throw (new Exception("Stsc1Product.Measure: the measure channel #" + aChannel.ToString() + " is disabled."));
            }

            TaifunProdMeasureID Meas = ((TaifunProdMeasType)_MeasurementChannel[aChannel]).ID;
            return MeasureInternal(Meas, out aMeasValue);
        }

        /// <summary>
        /// Checks the channel index and that the channel is enabled, then hands its measurement
        /// type to the overload below.
        /// </summary>
        public override AppLayerError.Type GetMeasureInfo(int aChannel, out MeasureInfo aMeasureInfo)
        {
            if (aChannel < 0 || aChannel >= _MeasurementChannel.Length)
            {
                throw (new Exception("Stsc1Product.GetMeasureInfo: channel number is out of range."));
            }
            if (_MeasurementChannel[aChannel] == null)
            {
                throw (new Exception("Stsc1Product.GetMeasureInfo: the measurement channel is not enabled."));
            }
            return GetMeasureInfo(_MeasurementChannel[aChannel], out aMeasureInfo);
        }

        /// <summary>
        /// Rejects any type not listed in _PossibleMeasurements, so after Load only Celsius and
        /// Fahrenheit get past this check. Each case builds a new info object that reports the unit
        /// and the displayed min and max limits.
        /// </summary>
        public override AppLayerError.Type GetMeasureInfo(ProdMeasType aMeasurement, out MeasureInfo aMeasureInfo)
        {
            if (_PossibleMeasurements.Find(aMeasurement.IsEqual) == null)
            {
                throw (new Exception("Stsc1Product.GetMeasureInfo: unknown measurement type '" + aMeasurement.ToString() + "'."));
            }
            AppLayerError.Type rc = AppLayerError.Type.NoError;

            switch (((TaifunProdMeasType)aMeasurement).ID)
            {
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
                    ((MeasureInfoLin)aMeasureInfo).MinVal = -22;
                    ((MeasureInfoLin)aMeasureInfo).MaxVal = 212;
                    aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
                    aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.degreeF;
                    aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
                    break;
                case TaifunProdMeasureID.TempMeasTickST:
                    aMeasureInfo = new MeasureInfoTick();
                    aMeasureInfo.ProdMeasType = aMeasurement;
                    ((MeasureInfoTick)aMeasureInfo).MinVal = 5617;
                    ((MeasureInfoTick)aMeasureInfo).MaxVal = 54302;
                    aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
                    aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.tick;
                    aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
                    break;
                default:
                    throw (new Exception("Stsc1Product.GetMeasureInfo: unknown TaifunProdMeasureID enum."));
            }
            return rc;
        }

        /// <summary>
        /// All temperature IDs share one resolution of 11 to 14 bits, the range TaifunSensor
        /// accepts for temperature.
        /// </summary>
        public override List<int> GetPossibleResolutions(ProdMeasType aMeasureType)
        {
            // Gives the same 11 to 14 list for every accepted type, and it is a new list on each
            // call, so callers may change it.
            if (_PossibleMeasurements.Find(aMeasureType.IsEqual) == null)
            {
                throw (new Exception("Stsc1Product.GetPossibleResolutions: unknown measurement type '" + aMeasureType.ToString() + "'."));
            }
            return new List<int>(new int[] { 11, 12, 13, 14 });
        }

        /// <summary>
        /// Does no validation, so an ID with no stored entry (for example, before Load) makes the
        /// dictionary throw KeyNotFoundException.
        /// </summary>
        public override AppLayerError.Type GetResolution(ProdMeasType aMeasureType, out int aResolution)
        {
            aResolution = _CurrentResolutions[((TaifunProdMeasType)aMeasureType).ID];
            return AppLayerError.Type.NoError;
        }

        /// <summary>
        /// Only the stored value is changed; the next measurement sends it to the chip.
        /// </summary>
        public override AppLayerError.Type SetResolution(ProdMeasType aMeasureType, int aResolution)
        {
            // Goes through GetPossibleResolutions, so an unknown type throws from there before the
            // value itself is checked. For example, 10 is rejected while 12 is accepted.
            if (!GetPossibleResolutions(aMeasureType).Contains(aResolution))
            {
                throw (new Exception("Stsc1Product.SetResolution: resolution of " + aResolution + "bit is not possible with the measurement '" + aMeasureType.ToString() + "'."));
            }
            // All three IDs are set together whatever type was passed, so Celsius, Fahrenheit and
            // raw tick always read at the same resolution.
            _CurrentResolutions[TaifunProdMeasureID.TempMeasTickST] = aResolution;
            _CurrentResolutions[TaifunProdMeasureID.TempMeasCelsius] = aResolution;
            _CurrentResolutions[TaifunProdMeasureID.TempMeasFahrenheit] = aResolution;
            return AppLayerError.Type.NoError;
        }

        public override AppLayerError.Type GetProductSerial(out ulong aSerial)
        {
            return ((TaifunSensor)Sensor).GetChipSerial(out aSerial);
        }

        public override AppLayerError.Type GetProductArticleCode(out string aArticleCode)
        {
            // Returns a fixed article code without talking to the sensor.
            aArticleCode = "STSC1";
            return AppLayerError.Type.NoError;
        }

        // measure thread
        protected override void MeasureThread(object aMeasureThreadData)
        {
            // Restarted at the end of each loop, so the time spent measuring counts toward the
            // MeasureThreadLoopDelayMs period instead of adding to it.
            Stopwatch SWInterval = new Stopwatch();
            bool Error = false;
            AppLayerError.Type rc = AppLayerError.Type.NoError;

            try
            {
                DateTime WhenMeasStartAbsolute;
                // Set while a register restore has failed, so the restore is tried again after
                // every later channel read until it succeeds.
                bool RegisterAreCurrentlyChanged = false;
                MeasValue aMeasTick = new MeasValTick(0);
                ulong SeqNoOfSample = 0;
                // Reused on every cycle and keyed by channel index. It is emptied after each cycle
                // so the next Add calls with the same keys don't throw on duplicate keys.
                Dictionary<int, MeasSample> MeasSamples = new Dictionary<int, MeasSample>();
                // The enabled channels are read once when the thread starts, so channel changes
                // made later do not reach this thread's MeasData until the thread is restarted.
                List<int> ListOfEnabledMeasureChannels = GetListOfEnabledMeasureChannels();
                MeasEventData MeasData = new MeasEventData(ListOfEnabledMeasureChannels);
                MeasData.TimeStampFormat = TimeStampFormat;

                DateTimePrecise DTNow = new DateTimePrecise(10);

                // Times how long batched samples have been collected since the last data event was
                // sent.
                Stopwatch SWMeasureDataEvent = new Stopwatch();
                SWMeasureDataEvent.Start();

                // Load the MeasureInfo for all the measurement channels.
                foreach (int Ch in ListOfEnabledMeasureChannels)
                {
                    MeasureInfo MeasInfo;
                    rc = GetMeasureInfo(Ch, out MeasInfo);

                    if (rc != AppLayerError.Type.NoError)
                    {
                        Error = true;
                    }
                    else
                    {
                        MeasInfo.ProdMeasType = (ProdMeasType)_MeasurementChannel[Ch].Clone();  // Uses another object. That is necessary, because the caller
                        // may change the ProdMeasType object in the list _MeasInfoUpdateList.
                        MeasData.SetMeasureChannelInfo(Ch, MeasInfo);
                    }
                }

                SWInterval.Start();             

                // In Relative mode the start time is subtracted from every timestamp. Otherwise
                // DateTime(0) has zero ticks, so the subtraction leaves absolute time unchanged.
                if (TimeStampFormat == TimeInfoFormat.Relative)
                    WhenMeasStartAbsolute = DTNow.Now;
                else
                    WhenMeasStartAbsolute = new DateTime(0);

                // Saves the register contents so they can be put back after failed reads and when
                // the thread ends.
                if (((TaifunSensor)Sensor).BackupRegisters() != AppLayerError.Type.NoError)
                {
                    Error = true;
                }

                // es necesario usar la variable Error porque cuando se usa el ventanjo de multiples sensores -- Showing messages -- , si ocurre algun 
                // otro error primero se muestra la ventana del error ocurrido y luego esta ventana
                if (Error)
                {
                    // The stop flag and the after-stop event are set before the throw, so
                    // listeners learn that the thread stopped. The exception then reaches the
                    // catch below, which shows it in a message box.
                    MeasureThreadStopRequested = true;
                    SendAfterMeasureThreadStopedEvent();
                    Application.DoEvents();
                    throw (new Exception("Could not initialize the sensor devices."));
                }

                while (!MeasureThreadStopRequested)
                {
                    // we do the measurements of all channels here.
                    DateTime WhenMeasStart = new DateTime(DTNow.Now.Ticks - WhenMeasStartAbsolute.Ticks);

                    // Goes through the whole channel array rather than the enabled list, and skips
                    // the null (disabled) slots.
                    for (int i = 0; i < _MeasurementChannel.Length; i++)
                    {
                        if (_MeasurementChannel[i] != null)
                        {
                            TaifunProdMeasureID Meas = ((TaifunProdMeasType)_MeasurementChannel[i]).ID;
                            rc = MeasureInternal(Meas, out aMeasTick);
                            // The value is cloned so each stored sample has its own object,
                            // separate from the value returned by the sensor call.
                            MeasSamples.Add(i, new MeasSample(rc, (MeasValue)aMeasTick.Clone()));

                            if (rc != AppLayerError.Type.NoError || RegisterAreCurrentlyChanged)
                            {
                                if (((TaifunSensor)Sensor).RestoreRegisters() != AppLayerError.Type.NoError)
                                {
                                    RegisterAreCurrentlyChanged = true;
                                }
                                else
                                {
                                    RegisterAreCurrentlyChanged = false;
                                }
                            }
                        }
                    }

                    // Every sample in one cycle gets the same sequence number and timestamp.
                    MeasData.Add(SeqNoOfSample, WhenMeasStart, MeasSamples);
                    MeasSamples.Clear();

                    ++SeqNoOfSample;                    

                    // we send the them all in a single block.
                    if (SWMeasureDataEvent.ElapsedMilliseconds >= MeasureDataEventIntervalMinMs)
                    {                        
                        // A clone is sent and the buffer is then cleared, so listeners get a copy
                        // that later cycles do not change. The stopwatch restarts even when
                        // nothing was sent.
                        if (MeasData.NoOfEntries != 0)
                        {
                            SendNewMeasureDataEvent((MeasEventData)MeasData.Clone());
                            MeasData.Clear();
                        }

                        SWMeasureDataEvent.Reset();
                        SWMeasureDataEvent.Start();
                    }

                    // Waits in 1 ms steps instead of one long sleep, so a stop request ends the
                    // wait within about a millisecond.
                    while (SWInterval.ElapsedMilliseconds < MeasureThreadLoopDelayMs && !MeasureThreadStopRequested)
                    {
                        Thread.Sleep(1);
                    }                    
                    
                    SWInterval.Reset();
                    SWInterval.Start();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Error: " + e.Message, "Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                ((TaifunSensor)Sensor).RestoreRegisters();
                // Clearing this flag in finally means MeasureThreadRunning reads false after every
                // exit: a normal stop, a startup error or an exception.
                _MeasureThreadRunning = false;
            }
        }

        /// <summary>
        /// A null argument is accepted. Any other value must be a MeasureThreadData or a subclass
        /// of it.
        /// </summary>
        protected override void CheckMeasurtThreadData(MeasureThreadData aMeasureThreadData)
        {
            if (aMeasureThreadData != null)
            {
                Type Typ = aMeasureThreadData.GetType();

                if (!Typ.IsSubclassOf(typeof(MeasureThreadData)) && Typ != typeof(MeasureThreadData))
                {
                    throw (new Exception("Stsc1Product.CheckMeasurtThreadData: The measure thread data must be a MeasureThreadData object."));
                }
            }
        }

        /// <summary>
        /// Every case reads the same hold-master temperature from the chip at the stored resolution
        /// for the ID, and the cases differ only in how the raw tick is turned into a value. If the
        /// read fails, the returned value keeps its starting 0 and rc carries the error.
        /// </summary>
        protected AppLayerError.Type MeasureInternal(TaifunProdMeasureID aMeasId, out MeasValue aMeasValue)
        {
            AppLayerError.Type rc = AppLayerError.Type.NoError;

            ushort RawTemp = 1;     // AD tick.

            switch (aMeasId)
            {
                case TaifunProdMeasureID.TempMeasCelsius:
                    aMeasValue = new MeasValLin(0.0f);
                    if (rc == AppLayerError.Type.NoError)
                    {
                        rc = ((TaifunSensor)Sensor).Measure(TaifunSensor.TaifunMeasureID.TempMeasHoldmaster, _CurrentResolutions[aMeasId], out RawTemp);
                    }
                    if (rc == AppLayerError.Type.NoError)
                    {
                        ((MeasValLin)aMeasValue).Value = TempTickToTCelsius(RawTemp);
                    }
                    break;
                case TaifunProdMeasureID.TempMeasFahrenheit:
                    aMeasValue = new MeasValLin(0.0f);
                    if (rc == AppLayerError.Type.NoError)
                    {
                        rc = ((TaifunSensor)Sensor).Measure(TaifunSensor.TaifunMeasureID.TempMeasHoldmaster, _CurrentResolutions[aMeasId], out RawTemp);
                    }
                    if (rc == AppLayerError.Type.NoError)
                    {
                        ((MeasValLin)aMeasValue).Value = TempTickToTFahrenheit(RawTemp);
                    }
                    break;
                case TaifunProdMeasureID.TempMeasTickST:
                    aMeasValue = new MeasValTick(0);
                    if (rc == AppLayerError.Type.NoError)
                    {
                        rc = ((TaifunSensor)Sensor).Measure(TaifunSensor.TaifunMeasureID.TempMeasHoldmaster, _CurrentResolutions[aMeasId], out RawTemp);
                    }
                    if (rc == AppLayerError.Type.NoError)
                    {
                        ((MeasValTick)aMeasValue).Value = RawTemp;
                    }
                    break;
                default:
                    // An ID with no case here throws instead of returning a default value.
                    throw (new Exception("Stsc1Product.MeasureInternal: unknown TaifunProdMeasurdID enum value."));
            }
            return rc;
        }

        /// <summary>
        /// Maps the 16-bit raw tick linearly onto -45 to 130 degrees. For example, tick 0 gives
        /// -45.0 and tick 32768 gives -45 + 175 * 0.5 = 42.5.
        /// </summary>
        protected float TempTickToTCelsius(ushort aTempTick)
        {
            return (-45.0f + 175.0f * aTempTick / 65536.0f);
        }

        /// <summary>
        /// Converts the Celsius result to Fahrenheit. For example, tick 32768 gives 42.5 * 1.8 + 32
        /// = 108.5.
        /// </summary>
        protected float TempTickToTFahrenheit(ushort aTempTick)
        {
            return (float)(TempTickToTCelsius(aTempTick) * 1.8 + 32);
        }
    }
}
