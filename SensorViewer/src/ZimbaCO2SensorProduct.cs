/*
 * Exposes an I2C CO2 sensor module as a sensor product. Load creates the ZimbaCO2Sensor driver,
 * registers six measurement kinds, enables channel 0 for CO2 and builds a 10-slot moving-average
 * filter. Info and setting calls forward to that driver and wrap its results. MeasureThread starts
 * continuous measurement, polls the driver every 100 ms, smooths one CO2 value and batches
 * timestamped samples into events sent no more often than a minimum interval. The filter length is
 * shared between that thread and other callers under a lock, and Load must run before anything
 * that casts Sensor or touches the filter.
 */
namespace SensorViewer
{
    using SignalProcessing;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// Product class for the CO2 module; the driver, measurement lists and filter it relies on
    /// exist only after Load.
    /// </summary>
    [Description("Zimba CO2 Sensor Module")]
    public class ZimbaCO2SensorProduct : SensorProductI2c
    {
        // Fields
        private SignalFilterMovingAverage _Co2SignalFilter;
        /// <summary>
        /// Guards the filter length, which the measure thread reads for every sample while other
        /// callers may set it.
        /// </summary>
        private readonly object Co2MovingAverageFilterLengthLocker;
        private int _Co2MovingAverageFilterLength;

        // Methods
        public ZimbaCO2SensorProduct(IComHwI2c aComHw, ComProtocolConfigI2c aComProtocolConfig) : base(aComHw, aComProtocolConfig)
        {
            this.Co2MovingAverageFilterLengthLocker = new object();
            // Starts at 1, the lowest length the setter allows.
            this._Co2MovingAverageFilterLength = 1;
        }

        public override AppLayerError.Type GetMeasureInfo(int aChannel, out MeasureInfo aMeasureInfo)
        {
            // Indexes the possible-measurement list, not the enabled channels, so a channel number
            // gets the info of the measurement at that position (0 is CO2 in both lists after
            // Load).
            return this.GetMeasureInfo(base._PossibleMeasurements[aChannel], out aMeasureInfo);
        }

        public override AppLayerError.Type GetMeasureInfo(ProdMeasType aMeasurement, out MeasureInfo aMeasureInfo)
        {
            // Matches by IsEqual rather than by reference, so a fresh ZimbaCO2SensorProdMeasType
            // with a registered ID passes.
            if (this._PossibleMeasurements.Find(new Predicate<ProdMeasType>(aMeasurement.IsEqual)) == null)
            {
                throw new Exception("ZimbaCO2SensorProduct.GetMeasureInfo: unknown measurement '" + aMeasurement + "'.");
            }
            // Each case builds a new linear info object, so callers may change it without
            // affecting later calls.
            switch (((ZimbaCO2SensorProdMeasType)aMeasurement).ID)
            {
                case ZimbaCO2SensorProdMeasureID.CO2ConcentrationPpm:
                    aMeasureInfo = new MeasureInfoLin();
                    aMeasureInfo.ProdMeasType = aMeasurement;
                    ((MeasureInfoLin)aMeasureInfo).MinVal = 0f;
                    ((MeasureInfoLin)aMeasureInfo).MaxVal = 10000f;

                    aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
                    aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.ppm;
                    aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
                    break;

                case ZimbaCO2SensorProdMeasureID.TemperatureC:
                    aMeasureInfo = new MeasureInfoLin();
                    aMeasureInfo.ProdMeasType = aMeasurement;
                    ((MeasureInfoLin)aMeasureInfo).MinVal = -20f;
                    ((MeasureInfoLin)aMeasureInfo).MaxVal = 60f;

                    aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
                    aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.degreeC;
                    aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
                    break;

                case ZimbaCO2SensorProdMeasureID.HumidityPercent:
                    aMeasureInfo = new MeasureInfoLin();
                    aMeasureInfo.ProdMeasType = aMeasurement;
                    ((MeasureInfoLin)aMeasureInfo).MinVal = 0f;
                    ((MeasureInfoLin)aMeasureInfo).MaxVal = 100f;

                    aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
                    aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.percentRH;
                    aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
                    break;

                case ZimbaCO2SensorProdMeasureID.PressurePa:
                    aMeasureInfo = new MeasureInfoLin();
                    aMeasureInfo.ProdMeasType = aMeasurement;
                    ((MeasureInfoLin)aMeasureInfo).MinVal = 95000f;
                    ((MeasureInfoLin)aMeasureInfo).MaxVal = 105000f;

                    aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
                    aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.pascal;
                    aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
                    break;

                case ZimbaCO2SensorProdMeasureID.PeakCo2:
                    aMeasureInfo = new MeasureInfoLin();
                    aMeasureInfo.ProdMeasType = aMeasurement;
                    ((MeasureInfoLin)aMeasureInfo).MinVal = 0f;
                    ((MeasureInfoLin)aMeasureInfo).MaxVal = (float)0xffffff;

                    aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
                    aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.none;
                    aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
                    break;

                case ZimbaCO2SensorProdMeasureID.PeakRef:
                    aMeasureInfo = new MeasureInfoLin();
                    aMeasureInfo.ProdMeasType = aMeasurement;
                    ((MeasureInfoLin)aMeasureInfo).MinVal = 0f;
                    ((MeasureInfoLin)aMeasureInfo).MaxVal = (float)0xffffff;

                    aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
                    aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.none;
                    aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
                    break;

                default:
                    throw new Exception("ZimbaCO2SensorProduct.GetMeasureInfo: unknown ZimbaCO2SensorProdMeasureID enum.");
            }

            return AppLayerError.Type.NoError;
        }

        public override AppLayerError.Type GetProductArticleCode(out string aArticleCode)
        {
            return ((ZimbaCO2Sensor)this.Sensor).ReadArticleCode(out aArticleCode);
        }

        public AppLayerError.Type GetProductSerialString(out string aSerial)
        {
            return ((ZimbaCO2Sensor)this.Sensor).ReadSerialNumber(out aSerial);
        }

        /// <summary>
        /// The module sends its serial number as text; it is parsed as a decimal number, so a
        /// serial with other characters throws a FormatException.
        /// </summary>
        public override AppLayerError.Type GetProductSerial(out ulong aSerial)
        {
            string aSerialString;
            aSerial = 0;
            AppLayerError.Type result = GetProductSerialString(out aSerialString);
            if (result == AppLayerError.Type.NoError)
            {
                // NUL and space padding is stripped first, so "12345\0\0" gives 12345; an empty
                // string or a value above UInt64.MaxValue also throws, and on a read error aSerial
                // stays 0.
                aSerial = UInt64.Parse(aSerialString.Trim('\0', ' '));
            }
            return result;
        }

        /// <summary>
        /// Reads the module's latest values, as the measurement thread does, and returns the one
        /// the channel's measurement names.
        /// </summary>
        public override AppLayerError.Type Measure(int aChannel, out MeasValue aMeasValue)
        {
            // Only enabled slots hold a measurement type; after Load that is slot 0 alone, so
            // channels 1 to 5 throw here.
            if ((aChannel < 0) || (aChannel >= _MeasurementChannel.Length) || (_MeasurementChannel[aChannel] == null))
            {
                throw new Exception("ZimbaCO2SensorProduct.Measure: the measure channel #" + aChannel.ToString() + " is not enabled.");
            }
            float aPressure, aTemp, aRelHum, aCo2, aPeakCo2, aPeakRef;
            // All readings come from one driver call; the channel's ID then picks which output to
            // wrap.
            AppLayerError.Type result = ((ZimbaCO2Sensor)this.Sensor).ReadMeasuredValue(out aPressure, out aTemp, out aRelHum, out aCo2, out aPeakCo2, out aPeakRef);
            switch (((ZimbaCO2SensorProdMeasType)_MeasurementChannel[aChannel]).ID)
            {
                case ZimbaCO2SensorProdMeasureID.CO2ConcentrationPpm: aMeasValue = new MeasValLin(aCo2); break;
                case ZimbaCO2SensorProdMeasureID.TemperatureC: aMeasValue = new MeasValLin(aTemp); break;
                case ZimbaCO2SensorProdMeasureID.HumidityPercent: aMeasValue = new MeasValLin(aRelHum); break;
                case ZimbaCO2SensorProdMeasureID.PressurePa: aMeasValue = new MeasValLin(aPressure); break;
                case ZimbaCO2SensorProdMeasureID.PeakCo2: aMeasValue = new MeasValLin(aPeakCo2); break;
                case ZimbaCO2SensorProdMeasureID.PeakRef: aMeasValue = new MeasValLin(aPeakRef); break;
                default:
                    throw new Exception("ZimbaCO2SensorProduct.Measure: unknown ZimbaCO2SensorProdMeasureID enum.");
            }
            // The value is wrapped even when the read fails, so callers must check the returned
            // error before trusting it.
            return result;
        }

        /// <summary>
        /// The module reports floating-point values; it has no resolution setting, so the list is
        /// empty and Get/SetResolution throw.
        /// </summary>
        public override List<int> GetPossibleResolutions(ProdMeasType aMeasureType)
        {
            return new List<int>();
        }

        public override AppLayerError.Type GetResolution(ProdMeasType aMeasureType, out int aResolution)
        {
            throw new Exception("ZimbaCO2SensorProduct.GetResolution: the CO2 module has no resolution setting.");
        }

        public override AppLayerError.Type SetResolution(ProdMeasType aMeasureType, int aResolution)
        {
            throw new Exception("ZimbaCO2SensorProduct.SetResolution: the CO2 module has no resolution setting.");
        }

        public string GetFirmwareVersion()
        {
            var aMajorFwVers = 0;
            var aMinorFwVers = 0;
            var aDebug = false;
            AppLayerError.Type result = ((ZimbaCO2Sensor)this.Sensor).ReadFwVersion(out aMajorFwVers, out aMinorFwVers, out aDebug);

            if(result != AppLayerError.Type.NoError)
            {
              // A failed read gives this text instead of throwing, so the result can be shown
              // directly.
              return "Read Error";
            }

            if(aDebug == false)
            {
              // The minor part is padded to two digits: major 1, minor 5 gives "1.05", while minor
              // 123 stays "1.123" because PadLeft never truncates.
              return aMajorFwVers.ToString() + "." + aMinorFwVers.ToString().PadLeft(2, '0');
            }
            else
            {
              return aMajorFwVers.ToString() + "." + aMinorFwVers.ToString().PadLeft(2, '0') + " (Debug)";
            }
        }

        public AppLayerError.Type SetSamplingTime(ushort aSamplingTimeS)
        {
            return ((ZimbaCO2Sensor)this.Sensor).SetSamplingTime(aSamplingTimeS);
        }

        public override void Load()
        {
            // Every cast of Sensor to ZimbaCO2Sensor in this class depends on this assignment.
            base._Sensor = new ZimbaCO2Sensor(base.I2cComHardware, base.I2cComProtocolConfig);

            #region Setup possible measurements

            base._PossibleMeasurements.Add(new ZimbaCO2SensorProdMeasType(ZimbaCO2SensorProdMeasureID.CO2ConcentrationPpm));
            base._PossibleMeasurements.Add(new ZimbaCO2SensorProdMeasType(ZimbaCO2SensorProdMeasureID.TemperatureC));
            base._PossibleMeasurements.Add(new ZimbaCO2SensorProdMeasType(ZimbaCO2SensorProdMeasureID.HumidityPercent));
            base._PossibleMeasurements.Add(new ZimbaCO2SensorProdMeasType(ZimbaCO2SensorProdMeasureID.PressurePa));
            base._PossibleMeasurements.Add(new ZimbaCO2SensorProdMeasType(ZimbaCO2SensorProdMeasureID.PeakCo2));
            base._PossibleMeasurements.Add(new ZimbaCO2SensorProdMeasType(ZimbaCO2SensorProdMeasureID.PeakRef));

            #endregion Setup possible measurements

            #region Setup measurement channels

            // Six slots, but only slot 0 is filled; the others stay null until something else
            // enables them.
            base._MeasurementChannel = new ProdMeasType[6];
            base._MeasurementChannel[0] = new ZimbaCO2SensorProdMeasType(ZimbaCO2SensorProdMeasureID.CO2ConcentrationPpm);

            #endregion Setup measurement channels

            _Co2SignalFilter = new SignalFilterMovingAverage(10);
        }

      protected override void MeasureThread(Object aMeasureThreadData)
      {
          ulong aMeasNo = (ulong)0;
          AppLayerError.Type aError = AppLayerError.Type.NoError;
          bool aError2 = false;
          Stopwatch aMeasureDataEventStopwatch = new Stopwatch();

          try
          {
              aError2 = false;
              aError = AppLayerError.Type.NoError;
              MeasValTick aMeasValTick;
              aMeasValTick = new MeasValTick(0);
              aMeasNo = (ulong)0;
              Dictionary<int, MeasSample> aMeasSampleDict = new Dictionary<int, MeasSample>();

              // The enabled channel list is fixed for the whole run of the thread; later changes
              // are not seen by this loop.
              List<int> aEnabledChannelList = GetListOfEnabledMeasureChannels();
              MeasEventData aEventData = new MeasEventData(aEnabledChannelList);
              aEventData.TimeStampFormat = this.TimeStampFormat;

              //------------------- Zeitmessung für MeasurementEvent

              DateTimePrecise aDateTimePreciseTimeStumpCalculation = new DateTimePrecise(10);
              aMeasureDataEventStopwatch = new Stopwatch();
              aMeasureDataEventStopwatch.Start();

              MeasureInfo aMeasureInfo;
              foreach (int aChannel in aEnabledChannelList)
              {
                  // A failing channel is flagged and skipped so the rest are still described; the
                  // flag aborts startup further down.
                  aError = GetMeasureInfo(aChannel, out aMeasureInfo);
                  if (aError != AppLayerError.Type.NoError)
                  {
                      aError2 = true;
                      continue;
                  }

                  // The info's ranges came from the possible-measurement position, but its type is
                  // replaced by a copy of the enabled channel's type.
                  aMeasureInfo.ProdMeasType = (ProdMeasType)_MeasurementChannel[aChannel].Clone();
                  aEventData.SetMeasureChannelInfo(aChannel, aMeasureInfo);
              }

              // Startzeit für korrekt ermittelten Zeitstempel
              Stopwatch aSw = new Stopwatch();
              aSw.Start();
              DateTime aStartDateTime;
              // In relative mode timestamps are the time elapsed since start. In absolute mode the
              // start is tick zero, so the stamp is the wall-clock time of the sample.
              if (TimeStampFormat == TimeInfoFormat.Absolute)
                  aStartDateTime = new DateTime(0);
              else
                  aStartDateTime = aDateTimePreciseTimeStumpCalculation.Now;

              // Clearing the filter keeps values from an earlier run out of the first averages.
              _Co2SignalFilter.Clear();

              AppLayerError.Type error = ((ZimbaCO2Sensor)Sensor).StartContinuousMeasure();
              if(error != AppLayerError.Type.NoError)
              {
                aError2 = true;
              }
                
              if (aError2)
              {
                  // On a startup failure the stop flag and stop event are raised before throwing,
                  // so listeners see the thread as ended; the catch then shows the message and
                  // finally clears the running flag.
                  MeasureThreadStopRequested = true;
                  SendAfterMeasureThreadStopedEvent();
                  Application.DoEvents();

                  throw new Exception("Could not initialize the sensor devices."); 
             }

              while (MeasureThreadStopRequested == false)
              {
                  int aDataReady = 0;
                  // The DataReady error is overwritten by the read below, so it only matters when
                  // no data is ready.
                  aError = ((ZimbaCO2Sensor)Sensor).DataReady(out aDataReady);

                  if (aDataReady != 0)
                  {
                      // Example: a sample 2.5 s after start in relative mode gets a DateTime of
                      // 25,000,000 ticks.
                      DateTime aMeasurementTimeStamp = new DateTime((aDateTimePreciseTimeStumpCalculation.Now - aStartDateTime).Ticks);

                      float Temp, AbsHum, FastCo2, FilteredCo2, Pressure, RelHum;
                      aError = ((ZimbaCO2Sensor)Sensor).ReadMeasuredValue(out Temp, out AbsHum, out FilteredCo2, out FastCo2, out Pressure, out RelHum);

                      // The current filter length is read through the locked property on every
                      // sample, so a change takes effect at the next reading.
                      FastCo2 = (float)_Co2SignalFilter.Filter(FastCo2, Co2MovingAverageFilterLength);

                      // Each sample is stored only under channel 0; the dictionary is cleared
                      // after each use so the next Add of key 0 does not throw as a duplicate.
                      aMeasSampleDict.Add(0, new MeasSample(aError, new MeasValLin(FastCo2)));
                      aEventData.Add(aMeasNo, aMeasurementTimeStamp, aMeasSampleDict);
                      aMeasSampleDict.Clear();
                      aMeasNo++;

                      // Samples accumulate in aEventData until the minimum interval has passed, so
                      // one event may carry several readings.
                      if (aMeasureDataEventStopwatch.ElapsedMilliseconds >= MeasureDataEventIntervalMinMs)
                      {
                          if (aEventData.NoOfEntries != 0)
                          {
                              // A clone is sent because aEventData is cleared and reused right
                              // after.
                              SendNewMeasureDataEvent((MeasEventData)aEventData.Clone());
                              aEventData.Clear();
                          }

                          aMeasureDataEventStopwatch.Reset();
                          aMeasureDataEventStopwatch.Start();
                      }
                  }

                  // Polls about ten times per second whether or not data was ready; the stop flag
                  // is checked once per pass.
                  Thread.Sleep(100);
              }
          }
          catch (Exception ex)
          {
              // Errors end the thread after a message box instead of propagating out of the
              // thread.
              MessageBox.Show("Error: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
              return;
          }
          finally
          {
              _MeasureThreadRunning = false;
          }
      }

      protected override void CheckMeasurtThreadData(MeasureThreadData aMeasureThreadData)
        {
            if (aMeasureThreadData != null)
            {
                Type aType = aMeasureThreadData.GetType();
                // Accepts null, a MeasureThreadData, or any subclass of it.
                if ((!aType.IsSubclassOf(typeof(MeasureThreadData))) && (aType != typeof(MeasureThreadData)))
                {
                    throw new Exception("ZimbaCO2SensorProduct.CheckMeasurtThreadData: The measure thread data must be a MeasureThreadData object.");
                }
            }
        }

        public override void ShutDown()
        {
            // The thread is asked to stop before the sensor is dropped, so the loop is not left
            // reading through a null Sensor.
            if (this.MeasureThreadRunning)
            {
                this.StopMeasureThread();
            }
            base._Sensor = null;
        }

        // Properties
        public int Co2MovingAverageFilterLength
        {
            get
            {
                lock (this.Co2MovingAverageFilterLengthLocker)
                {
                    return this._Co2MovingAverageFilterLength;
                }
            }
            set
            {
                // The bound is the filter's capacity, 10 after Load, so valid lengths run from 1
                // to 10; the check runs outside the lock, and only the store is locked.
                if ((value < 1) || (value > this._Co2SignalFilter.Length))
                {
                    throw new Exception("ZimbaCO2SensorProduct.Co2MovingAverageFilterLength: value out of range [1..." + this._Co2SignalFilter.Length.ToString() + "].");
                }
                lock (this.Co2MovingAverageFilterLengthLocker)
                {
                    this._Co2MovingAverageFilterLength = value;
                }
            }
        }
    }
}
