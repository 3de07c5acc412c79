/*
 * Wraps a MonsunSensor on an I2C bus as a temperature product. Its 16-bit raw ticks become
 * Celsius, Fahrenheit or tick values, depending on the measurement type set on its single channel.
 * Load creates the sensor and fills the channel, measurement list and repeatability table that the
 * other methods read, and ShutDown stops the measurement thread before dropping the sensor. Single
 * readings go Measure → MeasureInternal → one single-shot sensor measurement, while MeasureThread
 * starts periodic acquisition, polls the result buffer every MeasureThreadLoopDelayMs and sends
 * batched MeasEventData. Alert limits are converted between the channel's unit and ticks on both
 * read and write, and each successful access raises an alert-limit event.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Threading;

namespace SensorViewer
{
    /// <summary>
    /// _Sensor is created only in Load and set to null in ShutDown, so every member below that
    /// casts it, or the Sensor property, to MonsunSensor needs Load to have run first. The
    /// alert-limit methods also read channel 0's measurement ID directly, so they need that channel
    /// set.
    /// </summary>
    [Description("Monsun STS3x Product")]
    public class MonsunSTS3xProduct : SensorProductI2c
    {
        #region Private variables

        /// <summary>
        /// if true, the products measures with repeatibility and clock streching on
        /// </summary>
        private bool _MeasureWithArtOn = false;

        /// <summary>
        /// Repeatability handed to each single-shot measurement in MeasureInternal, keyed by
        /// measurement ID. Load fills all three keys, and a lookup for a missing key throws
        /// KeyNotFoundException. The periodic measurement thread does not consult this table and
        /// starts with HighRepeatability.
        /// </summary>
        private Dictionary<Sts3xProdMeasureID, MonsunSensor.MonsunRepeatabilityID> _CurrentRepeatabilities = new Dictionary<Sts3xProdMeasureID, MonsunSensor.MonsunRepeatabilityID>();

        #endregion

        #region Constructor, destructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="aComHw">communication hardware object</param>
        /// <param name="aComProtocolConfig">communication protocol configuration</param>
        public MonsunSTS3xProduct(IComHwI2c aComHw, ComProtocolConfigI2c aComProtocolConfig)
            : base(aComHw, aComProtocolConfig)
        {
        }
        #endregion

        #region implementation of abstartct member functions of base class

        /// <summary>
        /// initialize product
        /// </summary>
        public override void Load()
        {
            // createc the sensor object
            _Sensor = new MonsunSensor(I2cComHardware, I2cComProtocolConfig);

            // Measurement types accepted by GetMeasureInfo(ProdMeasType); a type absent from this
            // list is rejected there with an exception before any unit is chosen.
            _PossibleMeasurements.Add(new Sts3xProdMeasType(Sts3xProdMeasureID.TempMeasCelsius));
            _PossibleMeasurements.Add(new Sts3xProdMeasType(Sts3xProdMeasureID.TempMeasFahrenheit));

            // setup measurement channels
            _MeasurementChannel = new ProdMeasType[1];
            // The product has exactly one channel, and it starts as Celsius. The alert-limit
            // methods and the measure thread read this entry's ID to decide which unit to convert
            // to and from.
            _MeasurementChannel[0] = new Sts3xProdMeasType(Sts3xProdMeasureID.TempMeasCelsius);

            // Sample period of the measure thread in ms; with 1000 the thread picks Freq2Mps,
            // since 1000 is above 600 but not above 1200.
            MeasureThreadLoopDelayMs = 1000;

            // All three IDs get an entry so that MeasureInternal's dictionary lookup succeeds for
            // every measurement it handles.
            _CurrentRepeatabilities[Sts3xProdMeasureID.TempMeasTickST] = (MonsunSensor.MonsunRepeatabilityID)MonsunSensor.MonsunRepeatabilityID.HighRepeatability;
            _CurrentRepeatabilities[Sts3xProdMeasureID.TempMeasCelsius] = (MonsunSensor.MonsunRepeatabilityID)MonsunSensor.MonsunRepeatabilityID.HighRepeatability;
            _CurrentRepeatabilities[Sts3xProdMeasureID.TempMeasFahrenheit] = (MonsunSensor.MonsunRepeatabilityID)MonsunSensor.MonsunRepeatabilityID.HighRepeatability;
        }

        /// <summary>
        /// Shut down product
        /// </summary>
        public override void ShutDown()
        {
            // The thread is stopped before the sensor reference is dropped, because a running
            // thread reads Sensor on every loop pass and again when switching the sensor off at
            // its end.
            if (MeasureThreadRunning)
            {
                StopMeasureThread();
            }

            // delete sensor object
            _Sensor = null;
        }
        #endregion

        #region product specific functions

        /// <summary>
        /// returns a list of all sensor registers and conains their accessibility info
        /// </summary>
        /// <returns>list containing accessibility info</returns>
        public List<KeyValuePair<MonsunSensor.MonsunRegID, RegInfo>> GetAllAccessibleRegisters()
        {
            // Pass-through to the sensor. The cast needs Load to have set _Sensor to a
            // MonsunSensor; after ShutDown _Sensor is null, and the call fails with a
            // NullReferenceException.
            return ((MonsunSensor)_Sensor).GetAllAccessibleRegisters();
        }

        /// <summary>
        /// returns a list of all registers with given access right
        /// </summary>
        /// <param name="aRequiredAccRight">required access right</param>
        /// <returns>list containing accessibility info</returns>
        public List<KeyValuePair<MonsunSensor.MonsunRegID, RegInfo>> GetAccessibleRegisters(RegInfo.AccRight aRequiredAccRight)
        {
            return ((MonsunSensor)_Sensor).GetAccessibleRegisters(aRequiredAccRight);
        }

        /// <summary>
        /// reads register
        /// </summary>
        /// <param name="aRegister">ID of register</param>
        /// <param name="aValue">value of register</param>
        /// <returns>APP layer error</returns>
        public AppLayerError.Type ReadRegister(MonsunSensor.MonsunRegID aRegister, out UInt16 aValue)
        {
            // Returns the raw 16-bit register content; no unit conversion is applied here.
            return ((MonsunSensor)_Sensor).ReadRegister(aRegister, out aValue);
        }

        /// <summary>
        /// writes register
        /// </summary>
        /// <param name="aRegister">ID of register</param>
        /// <param name="aValue">value of register</param>
        /// <returns>APP layer error</returns>
        public AppLayerError.Type WriteRegister(MonsunSensor.MonsunRegID aRegister, UInt16 aValue)
        {
            // Writes the value exactly as given, so callers must supply the raw register encoding
            // rather than a temperature.
            return ((MonsunSensor)_Sensor).WriteRegister(aRegister, aValue);
        }
        #endregion

        #region implementation of abstartct member functions of base class MeasSensorProviderBase

        /// <summary>
        /// Performs a measurements
        /// </summary>
        /// <param name="aChannel">number of measurement channel</param>
        /// <param name="aMeasValue">result</param>
        /// <returns>Application layer error code</returns>
        public override AppLayerError.Type Measure(int aChannel, out MeasValue aMeasValue)
        {
            aMeasValue = null;

            // Valid channels are 0 to Length - 1. With the single channel created in Load only 0
            // passes, so aChannel 1, for example, throws here instead of returning an error code.
            if ((aChannel < 0) || (aChannel >= _MeasurementChannel.Length))
            {
                throw new Exception("MonsunSTS3xProduct.Measure: the measure channel number (" + aChannel.ToString() +
                    ") is out of range.");
            }
            // A null entry marks a disabled channel, which is treated as a caller error and thrown
            // rather than reported as an application-layer error.
            if (_MeasurementChannel[aChannel] == null)
            {
                throw new Exception("MonsunSTS3xProduct.Measure: the measure channel #" + aChannel.ToString() +
                    " is disabled.");
            }

            // get meas id
            Sts3xProdMeasureID lMeasId = ((Sts3xProdMeasType)_MeasurementChannel[aChannel]).ID;

            // The channel's measurement ID alone decides the unit, and MeasureInternal performs a
            // fresh single-shot measurement for it.
            return MeasureInternal(lMeasId, out aMeasValue);
        }

        /// <summary>
        /// returns meta info about measure value
        /// </summary>
        /// <param name="aChannel">number of measurement channel</param>
        /// <param name="aMeasureInfo">returns the meaure info object</param>
        /// <returns>Application layer error code</returns>
        public override AppLayerError.Type GetMeasureInfo(int aChannel, out MeasureInfo aMeasureInfo)
        {

            // Same range and enabled checks as Measure; the channel's measurement type is then
            // resolved by the overload below.
            if ((aChannel < 0) || (aChannel >= _MeasurementChannel.Length))
            {
                throw new Exception("MonsunSTS3xProduct.GetMeasureInfo: channel number is out of range.");
            }

            if (_MeasurementChannel[aChannel] == null)
            {
                throw new Exception("MonsunSTS3xProduct.GetMeasureInfo: the measurement channel is not enabled.");
            }

            return GetMeasureInfo(_MeasurementChannel[aChannel], out aMeasureInfo);
        }

        /// <summary>
        /// returns meta info about measure value
        /// </summary>
        /// <param name="aMeasurement">the measurense</param>
        /// <param name="aMeasureInfo">returns the meaure info object</param>
        /// <returns>Application layer error code</returns>
        public override AppLayerError.Type GetMeasureInfo(ProdMeasType aMeasurement, out MeasureInfo aMeasureInfo)
        {
            // Membership is decided by IsEqual against the types registered in Load, not by object
            // reference.
            if (_PossibleMeasurements.Find(aMeasurement.IsEqual) == null)
            {
                throw new Exception("MonsunSTS3xProduct.GetMeasureInfo: unknown measurement type '" +
                    aMeasurement + "'.");
            }

            // lRet is not changed below: every recognised ID returns NoError and an unknown one
            // throws.
            AppLayerError.Type lRet = AppLayerError.Type.NoError;

            switch (((Sts3xProdMeasType)aMeasurement).ID)
            {
                case Sts3xProdMeasureID.TempMeasCelsius:
                    {
                        // The Celsius range -30 to 100 and the Fahrenheit range -22 to 212 below
                        // cover the same span, since -30 * 1.8 + 32 = -22 and 100 * 1.8 + 32 =
                        // 212.
                        aMeasureInfo = new MeasureInfoLin();
                        aMeasureInfo.ProdMeasType = aMeasurement;
                        ((MeasureInfoLin)aMeasureInfo).MinVal = -30f;
                        ((MeasureInfoLin)aMeasureInfo).MaxVal = 100f;
                        aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
                        aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.degreeC;
                        aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
                        break;
                    }

                case Sts3xProdMeasureID.TempMeasFahrenheit:
                    {
                        aMeasureInfo = new MeasureInfoLin();
                        aMeasureInfo.ProdMeasType = aMeasurement;
                        ((MeasureInfoLin)aMeasureInfo).MinVal = -22f;
                        ((MeasureInfoLin)aMeasureInfo).MaxVal = 212f;
                        aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
                        aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.degreeF;
                        aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
                        break;
                    }

                case Sts3xProdMeasureID.TempMeasTickST:
                    {
                        // Tick measurements use MeasureInfoTick with integer bounds and the tick
                        // unit instead of a linear value range.
                        aMeasureInfo = new MeasureInfoTick();
                        aMeasureInfo.ProdMeasType = aMeasurement;
                        ((MeasureInfoTick)aMeasureInfo).MinVal = 5617;
                        ((MeasureInfoTick)aMeasureInfo).MaxVal = 54302;
                        aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
                        aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.tick;
                        aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
                        break;
                    }

                default:
                    {
                        throw new Exception("MonsunSTS3xProduct.GetMeasureInfo: unknown Sts3xProdMeasureID enum.");
                    }
            }
            return lRet;
        }

        /// <summary>
        /// reads alert limit register of sensor
        /// </summary>
        /// <param name="aLimitType">limit type to read</param>
        /// <param name="aTemperature">temperature</param>
        /// <returns>application layer error code</returns>
        public AppLayerError.Type ReadAlertLimits(MonsunSensor.MonsunAlertLimitID aLimitType, out float aTemperature)
        {
            AppLayerError.Type lRet;
            UInt16 lValHigh, lValLow;

            // Only lValHigh is converted and reported by this method.
            lRet = ((MonsunSensor)_Sensor).ReadAlertLimits(aLimitType, out lValHigh, out lValLow);

            // aTemperature stays 0 when the read fails, and no alert-limit event is sent in that
            // case.
            aTemperature = 0;
            if (lRet == AppLayerError.Type.NoError)
            {
                // The unit follows channel 0's measurement type. For example, a high value of
                // 32768 is reported as about 42.50 in Celsius mode, 108.50 in Fahrenheit mode, or
                // 32768 unchanged in tick mode.
                switch (((Sts3xProdMeasType)this._MeasurementChannel[0]).ID)
                {
                    case Sts3xProdMeasureID.TempMeasCelsius:
                        aTemperature = TempTickToCelsius(lValHigh);
                        SendAlertLimitOnChangedEvent(0, (int)aLimitType, aTemperature);
                        break;

                    case Sts3xProdMeasureID.TempMeasFahrenheit:
                        aTemperature = TempTickToFahrenheit(lValHigh);
                        SendAlertLimitOnChangedEvent(0, (int)aLimitType, aTemperature);
                        break;

                    case Sts3xProdMeasureID.TempMeasTickST:
                        aTemperature = lValHigh;
                        SendAlertLimitOnChangedEvent(0, (int)aLimitType, aTemperature);
                        break;

                    default:
                        throw new Exception("MonsunSTS3xProduct.ReadAlertLimits: unknown Sts3xProdMeasureID enum.");

                }
            }
            return lRet;
        }

        /// <summary>
        /// writes alert limit register of sensor
        /// </summary>
        /// <param name="aLimitType">limit type to write</param>
        /// <param name="aTemperature">temperature</param>
        /// <returns>application layer error code</returns>
        public AppLayerError.Type WriteAlertLimits(MonsunSensor.MonsunAlertLimitID aLimitType, float aTemperature)
        {
            AppLayerError.Type lRet;
            UInt16 lValTick = 0;

            // The temperature is converted to ticks in channel 0's unit: 25 °C becomes 26214, and
            // 77 °F also becomes 26214 by way of 25 °C. The conversion helpers throw
            // OverflowException for temperatures outside the sensor's tick range.
            switch (((Sts3xProdMeasType)this._MeasurementChannel[0]).ID)
            {
                case Sts3xProdMeasureID.TempMeasCelsius:
                    lValTick = TempCelsiusToTick(aTemperature);
                    break;

                case Sts3xProdMeasureID.TempMeasFahrenheit:
                    lValTick = TempFahrenheitToTick(aTemperature);
                    break;

                case Sts3xProdMeasureID.TempMeasTickST:
                    // In tick mode the float is cast directly, which truncates the fraction, so
                    // 1000.9 becomes 1000.
                    lValTick = (UInt16)aTemperature;
                    break;

                default:
                    throw new Exception("MonsunSTS3xProduct.ReadAlertLimits: unknown Sts3xProdMeasureID enum.");

            }

            // The converted tick goes into the first value and 0xFFFF into the second; how both
            // are packed into the limit register happens inside MonsunSensor.WriteAlertLimits.
            lRet = ((MonsunSensor)_Sensor).WriteAlertLimits(aLimitType, lValTick, 0xFFFF);

            if (lRet == AppLayerError.Type.NoError)
            {
                // The reported value is rebuilt from the tick with its lowest 7 bits cleared (mask
                // 0x1FF << 7 = 0xFF80), so the event shows a coarser value than the one requested.
                // For example, 25 °C gives 26214 = 0x6666, masked to 0x6600 = 26112, which is
                // reported as about 24.73 °C.
                switch (((Sts3xProdMeasType)this._MeasurementChannel[0]).ID)
                {
                    case Sts3xProdMeasureID.TempMeasCelsius:
                        aTemperature = TempTickToCelsius((UInt16)(lValTick & (0x1FF << 7)));
                        SendAlertLimitOnChangedEvent(0, (int)aLimitType, aTemperature);
                        break;

                    case Sts3xProdMeasureID.TempMeasFahrenheit:
                        aTemperature = TempTickToFahrenheit((UInt16)(lValTick & (0x1FF << 7)));
                        SendAlertLimitOnChangedEvent(0, (int)aLimitType, aTemperature);
                        break;

                    case Sts3xProdMeasureID.TempMeasTickST:
                        // In tick mode the masked integer itself is reported, so 1000 (0x03E8) is
                        // reported as 0x0380 = 896.
                        aTemperature = lValTick & (0x1FF << 7);
                        SendAlertLimitOnChangedEvent(0, (int)aLimitType, aTemperature);
                        break;

                    default:
                        throw new Exception("MonsunSTS3xProduct.ReadAlertLimits: unknown Sts3xProdMeasureID enum.");

                }
            }
            return lRet;
        }

        /// <summary>
        /// enables the heater of the sensor
        /// </summary>
        /// <returns>application layer error code</returns>
        public AppLayerError.Type EnableHeater()
        {
            // Goes through the Sensor property; this class keeps no record of the heater state.
            return ((MonsunSensor)Sensor).EnableHeater();
        }

        /// <summary>
        /// disables the heater of the sensor
        /// </summary>
        /// <returns>application layer error code</returns>
        public AppLayerError.Type DisableHeater()
        {
            return ((MonsunSensor)Sensor).DisbaleHeater();
        }

        /// <summary>
        /// Every result is a full 16-bit tick; the repeatability setting changes the noise, not the
        /// resolution.
        /// </summary>
        public override List<int> GetPossibleResolutions(ProdMeasType aMeasureType)
        {
            return new List<int>(new int[] { 16 });
        }

        /// <summary>
        /// The measure type is ignored; every type reports 16 bits.
        /// </summary>
        public override AppLayerError.Type GetResolution(ProdMeasType aMeasureType, out int aResolution)
        {
            aResolution = 16;
            return AppLayerError.Type.NoError;
        }

        public override AppLayerError.Type SetResolution(ProdMeasType aMeasureType, int aResolution)
        {
            // Only 16 is accepted. Nothing is stored, so a successful call changes no state.
            if (aResolution != 16)
            {
                throw new Exception("MonsunSTS3xProduct.SetResolution: resolution of " + aResolution + "bit is not possible with the measurement '" + aMeasureType + "'.");
            }
            return AppLayerError.Type.NoError;
        }

        /// <summary>
        /// returns the product specific serial number of connected product
        /// </summary>
        /// <param name="aSerial">Product serial number</param>
        /// <returns>ALC error code</returns>
        public override AppLayerError.Type GetProductSerial(out UInt64 aSerial)
        {
            // The serial comes from the chip through MonsunSensor.GetChipSerial, whereas the
            // article code below is a fixed string that needs no sensor access.
            return ((MonsunSensor)Sensor).GetChipSerial(out aSerial);
        }

        /// <summary>
        /// returns the article code of connected product
        /// </summary>
        /// <param name="aArticleCode">Product article code</param>
        /// <returns>ALC error code</returns>
        public override AppLayerError.Type GetProductArticleCode(out string aArticleCode)
        {
            aArticleCode = "STS3x";
            return AppLayerError.Type.NoError;
        }
        #endregion

        /// <summary>
        /// gets/sets if product should measure with repeatibility and clock streching on
        /// </summary>
        public bool MeasureWithArtOn
        {
            get
            {
                return _MeasureWithArtOn;
            }
            set
            {
                _MeasureWithArtOn = value;
            }
        }

        #region product specific BASE ABSTRACT member function overloading

        /// <summary>
        /// measure thread function
        /// </summary>
        /// <param name="aMeasureThreadData">data of measure thread</param>
        protected override void MeasureThread(object aMeasureThreadData)
        {
            // Initialization and the loop both run inside one try, so any failure ends in the
            // message box below and _MeasureThreadRunning is cleared however the thread ends.
            try
            {
                AppLayerError.Type lRet = AppLayerError.Type.NoError;

                bool lThreadInitializeError = false;

                // Initial value only; each pass replaces it with a MeasValLin or MeasValTick
                // according to channel 0's type.
                MeasValue lMeasVal = new MeasValTick(0);

                UInt64 lSampleNo = 0;
                DateTime lStartTime;
                DateTime lTimeStamp;
                // Holds at most one sample per pass, keyed by channel number 0.
                Dictionary<int, MeasSample> lMeasSampleList = new Dictionary<int, MeasSample>();

                // The enabled-channel list and its MeasureInfo are captured once here, while the
                // per-sample conversion below reads _MeasurementChannel[0] again on every pass.
                List<int> lMeasChannelList = GetListOfEnabledMeasureChannels();
                MeasEventData lMeasData = new MeasEventData(lMeasChannelList);
                lMeasData.TimeStampFormat = TimeStampFormat;

                DateTimePrecise lDateTimePreciseClass = new DateTimePrecise(10L);
                // Two stopwatches are used: this one spaces the data events by
                // MeasureDataEventIntervalMinMs, and the next spaces the samples by
                // MeasureThreadLoopDelayMs.
                Stopwatch lMeasureDataEventIntervalStopWatch = new Stopwatch();
                lMeasureDataEventIntervalStopWatch.Start();
                Stopwatch lMeasSampleTakenStopWatch = new Stopwatch();

                // setup measure info
                foreach (int lChannel in lMeasChannelList)
                {
                    MeasureInfo lMeasInfo;

                    // A failed info lookup only records the error. The thread still tries to start
                    // the sensor and aborts afterwards, so one failed channel stops the whole
                    // thread.
                    lRet = GetMeasureInfo(lChannel, out lMeasInfo);

                    if (lRet != AppLayerError.Type.NoError)
                    {
                        lThreadInitializeError = true;
                    }
                    else
                    {
                        lMeasInfo.ProdMeasType = (ProdMeasType)this._MeasurementChannel[lChannel].Clone();
                        lMeasData.SetMeasureChannelInfo(lChannel, lMeasInfo);
                    }
                }

                // The sample stopwatch starts before the sensor is configured, so the first pass's
                // wait also counts the start-up time.
                lMeasSampleTakenStopWatch.Start();
                if (TimeStampFormat == TimeInfoFormat.Absolute)
                {
                    lStartTime = new DateTime(0);
                }
                else
                {
                    lStartTime = lDateTimePreciseClass.Now;
                }

                // prepare sensor
                MonsunSensor.MonsunAcquisitionFrequencyID lFreq;
                // The acquisition rate is chosen from the loop delay. For example, 2500 ms gives
                // Freq0_5Mps, 500 ms gives Freq4Mps (above 300 but not above 600), and 300 ms or
                // less gives Freq10Mps.
                if (MeasureThreadLoopDelayMs > 2400)
                {
                    lFreq = MonsunSensor.MonsunAcquisitionFrequencyID.Freq0_5Mps;
                }
                else if (MeasureThreadLoopDelayMs > 1200)
                {
                    lFreq = MonsunSensor.MonsunAcquisitionFrequencyID.Freq1Mps;
                }
                else if (MeasureThreadLoopDelayMs > 600)
                {
                    lFreq = MonsunSensor.MonsunAcquisitionFrequencyID.Freq2Mps;
                }
                else if (MeasureThreadLoopDelayMs > 300)
                {
                    lFreq = MonsunSensor.MonsunAcquisitionFrequencyID.Freq4Mps;
                }
                else
                {
                    lFreq = MonsunSensor.MonsunAcquisitionFrequencyID.Freq10Mps;
                }

                // Periodic mode is started with HighRepeatability regardless of
                // _CurrentRepeatabilities and MeasureWithArtOn.
                lRet = ((MonsunSensor)this.Sensor).StartPeriodicMeasurement(lFreq, MonsunSensor.MonsunRepeatabilityID.HighRepeatability, false);
                if (lRet != AppLayerError.Type.NoError)
                {
                    lThreadInitializeError = true;
                }

                // On an initialization failure, the stop flag is set and the stop event is sent
                // before throwing, so listeners learn the thread ended. The exception then
                // surfaces as the message box in the catch below.
                if (lThreadInitializeError)
                {
                    MeasureThreadStopRequested = true;
                    SendAfterMeasureThreadStopedEvent();
                    Application.DoEvents();
                    throw new Exception("Could not initialize the sensor devices.");
                }

                // Each pass reads one result, converts it, appends it to lMeasData, possibly sends
                // a batch, and then waits out the rest of the sample period.
                while (!MeasureThreadStopRequested)
                {
                    // Timestamps are relative to the thread start. When the timestamp format is
                    // Absolute, the start is tick 0, so the raw current time is stored instead.
                    lTimeStamp = new DateTime((lDateTimePreciseClass.Now - lStartTime).Ticks);

                    //***********  Meas Code Here ******************
                    UInt16 lRetValue;
                    // A failed buffer read ends the thread the same way as a failed start: stop
                    // flag, stop event, then an exception for the message box. The sensor-off
                    // command after the loop is skipped in that case.
                    lRet = ((MonsunSensor)this.Sensor).ReadMeasurmentBuffer(out lRetValue);
                    if (lRet != AppLayerError.Type.NoError)
                    {
                        MeasureThreadStopRequested = true;
                        SendAfterMeasureThreadStopedEvent();
                        Application.DoEvents();
                        throw new Exception("No response from Sensor.");
                    }
                    //*******************************************

                    // temperature
                    if (_MeasurementChannel[0] != null)
                    {
                        // Uses the same tick conversions as MeasureInternal, so a buffered value
                        // of 32768 becomes about 42.50 °C or 108.50 °F.
                        switch (((Sts3xProdMeasType)this._MeasurementChannel[0]).ID)
                        {
                            case Sts3xProdMeasureID.TempMeasCelsius:
                                lMeasVal = new MeasValLin(TempTickToCelsius(lRetValue));
                                break;
                            case Sts3xProdMeasureID.TempMeasFahrenheit:
                                lMeasVal = new MeasValLin(TempTickToFahrenheit(lRetValue));
                                break;
                            case Sts3xProdMeasureID.TempMeasTickST:
                                lMeasVal = new MeasValTick(lRetValue);
                                break;
                            default:
                                throw new Exception("MonsunSTS3xProduct.MeasureThread: unknown Sts3xProdMeasureID enum.");

                        }

                        // Stored under channel 0 with the read's error code, which is NoError at
                        // this point because a failed read has already thrown above.
                        lMeasSampleList.Add(0, new MeasSample(lRet, (MeasValue)lMeasVal.Clone()));
                    }

                    // measure channel complete:
                    {
                        // add the measurevalue to the list
                        lMeasData.Add(lSampleNo, lTimeStamp, lMeasSampleList);
                        // Clearing after each pass is required; otherwise Dictionary.Add throws
                        // ArgumentException on the duplicate key 0 in the next pass.
                        lMeasSampleList.Clear();
                        lSampleNo++;

                        // Each event carries every sample gathered since the previous event, and
                        // the interval stopwatch restarts only once the threshold has been
                        // reached.
                        if (lMeasureDataEventIntervalStopWatch.ElapsedMilliseconds >= MeasureDataEventIntervalMinMs)
                        {
                            if (lMeasData.NoOfEntries > 0)
                            {
                                // send new measure data event
                                SendNewMeasureDataEvent((MeasEventData)lMeasData.Clone());
                                lMeasData.Clear();
                            }

                            lMeasureDataEventIntervalStopWatch.Reset();
                            lMeasureDataEventIntervalStopWatch.Start();

                        } // end if measure delay
                    }
                    // Waits in 1 ms steps until the sample period since the last reset has passed,
                    // so a stop request is noticed within about a millisecond. The stopwatch also
                    // runs during the read and conversion, so samples are spaced by
                    // MeasureThreadLoopDelayMs rather than by that delay plus the read time.
                    while ((lMeasSampleTakenStopWatch.ElapsedMilliseconds < MeasureThreadLoopDelayMs) &&
                        (!MeasureThreadStopRequested))
                    {
                        Thread.Sleep(1);
                    }

                    lMeasSampleTakenStopWatch.Reset();
                    lMeasSampleTakenStopWatch.Start();

                } // end of while thread stop


                // switch of meas
                UInt16 lData1, lData2;
                // This single-shot measurement uses clock stretching and low repeatability. Its
                // two results are discarded; only the error code is checked, and a failure here
                // also ends in the message box.
                lRet = ((MonsunSensor)this.Sensor).Measure(MonsunSensor.MonsunMeasureID.ClockStrechingEnabled, MonsunSensor.MonsunRepeatabilityID.LowRepeatability, out lData1, out lData2);
                if (lRet != AppLayerError.Type.NoError)
                {
                    throw new Exception("No response from Sensor.");
                }
            }
            catch (Exception e)
            {
                // The error is shown in a modal message box from the measure thread itself, and
                // the thread then ends through the finally block.
                MessageBox.Show("Error: " + e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // indicate that thread is not running anymore
                _MeasureThreadRunning = false;
            }

        } // end of MeasureThread()

        /// <summary>
        /// checks the class type of measurethread data and throws an exception if not correct
        /// </summary>
        /// <param name="aMeasureThreadData">the data to check</param>
        protected override void CheckMeasurtThreadData(MeasureThreadData aMeasureThreadData)
        {
            // A null argument passes the check; otherwise the object must be a MeasureThreadData
            // or derive from it.
            if (aMeasureThreadData != null)
            {
                Type lType = aMeasureThreadData.GetType();
                if ((!lType.IsSubclassOf(typeof(MeasureThreadData))) &&
                    (lType != typeof(MeasureThreadData)))
                {
                    throw new Exception("MonsunSTS3xProduct.CheckMeasurtThreadData: The measure thread data must be a MeasureThreadData object.");
                }
            }
        }

        #endregion

        #region product (measure/sensor)  specific functions

        /// <summary>
        /// performes a measurement
        /// </summary>
        /// <param name="aMeasId">id of measurement</param>
        /// <param name="aMeasValue">value of measurement</param>
        /// <returns>app layer error</returns>
        protected AppLayerError.Type MeasureInternal(Sts3xProdMeasureID aMeasId, out MeasValue aMeasValue)
        {
            // lRet starts as NoError, so the sensor measurement is attempted in every case. The
            // unit conversion runs only if that measurement succeeded; otherwise the returned
            // value stays 0 alongside the error code.
            AppLayerError.Type lRet = AppLayerError.Type.NoError;
            UInt16 lTemperature = 1, lRetData = 1;

            switch (aMeasId)
            {
                case Sts3xProdMeasureID.TempMeasCelsius:
                    aMeasValue = new MeasValLin(0);

                    if (lRet == AppLayerError.Type.NoError)
                    {
                        // Single-shot measurement with clock stretching, using the repeatability
                        // stored for this ID in Load; only lTemperature feeds the result.
                        lRet = ((MonsunSensor)this.Sensor).Measure(MonsunSensor.MonsunMeasureID.ClockStrechingEnabled, _CurrentRepeatabilities[aMeasId], out lTemperature, out lRetData);
                    }

                    if (lRet == AppLayerError.Type.NoError)
                    {
                        ((MeasValLin)aMeasValue).Value = TempTickToCelsius(lTemperature);
                    }
                    break;

                case Sts3xProdMeasureID.TempMeasFahrenheit:
                    aMeasValue = new MeasValLin(0);

                    if (lRet == AppLayerError.Type.NoError)
                    {
                        lRet = ((MonsunSensor)this.Sensor).Measure(MonsunSensor.MonsunMeasureID.ClockStrechingEnabled, _CurrentRepeatabilities[aMeasId], out lTemperature, out lRetData);
                    }

                    if (lRet == AppLayerError.Type.NoError)
                    {
                        ((MeasValLin)aMeasValue).Value = TempTickToFahrenheit(lTemperature);
                    }
                    break;

                case Sts3xProdMeasureID.TempMeasTickST:
                    aMeasValue = new MeasValTick(0);
                    if (lRet == AppLayerError.Type.NoError)
                    {
                        lRet = ((MonsunSensor)this.Sensor).Measure(MonsunSensor.MonsunMeasureID.ClockStrechingEnabled, _CurrentRepeatabilities[aMeasId], out lTemperature, out lRetData);
                    }

                    if (lRet == AppLayerError.Type.NoError)
                    {
                        ((MeasValTick)aMeasValue).Value = lTemperature;
                    }
                    break;

                default:
                    throw new Exception("MonsunSTS3xProduct.MeasureInternal: unknown MonsunProdMeasurdID enum value.");
            }
            return lRet;
        }

        /// <summary>
        /// reads measure buffer. Results of the measurements are saved there
        /// </summary>
        /// <param name="aMeasBuffer">measure buffer</param>
        /// <returns>app layer error</returns>
        protected AppLayerError.Type ReadMeasureBuffer(out UInt16 aMeasBuffer)
        {
            // Reads the FunctionFetchData register through the sensor's generic ReadRegister,
            // returning the raw 16-bit content.
            return ((MonsunSensor)this.Sensor).ReadRegister(MonsunSensor.MonsunRegID.FunctionFetchData, out aMeasBuffer);
        }

        /// <summary>
        /// converts temparure tick value to celsius
        /// </summary>
        /// <param name="aTempTick">temparature value tick</param>
        /// <returns>temparature in celcius</returns>
        protected float TempTickToCelsius(UInt16 aTempTick)
        {
            // Maps the full 16-bit range linearly onto -45 to 130 °C: tick 0 gives -45, 65535
            // gives 130, and 32768 gives -45 + 175 * 32768 / 65535 ≈ 42.50. The cast on aTempTick
            // makes the arithmetic run in float rather than integer division.
            return (float)(-45 + 175 * (float)aTempTick / 65535);
        }

        /// <summary>
        /// converts temparature tick value to fahrenheit
        /// </summary>
        /// <param name="aTempTick">temparature value tick</param>
        /// <returns>temparature in fahrenheit</returns>
        protected float TempTickToFahrenheit(UInt16 aTempTick)
        {
            // Builds on the Celsius conversion, so tick 32768 gives 42.50 * 1.8 + 32 ≈ 108.50 °F.
            // The 1.8 literal is a double, so this arithmetic runs in double before the final cast
            // to float.
            return (float)((TempTickToCelsius(aTempTick) * 1.8) + 32);
        }

        /// <summary>
        /// converts temparatur celsius value to tick
        /// </summary>
        /// <param name="aTempCelsius">temparature in celsius value</param>
        /// <returns>temparature tick value</returns>
        protected UInt16 TempCelsiusToTick(float aTempCelsius)
        {
            // Inverse of TempTickToCelsius: 25 °C gives 70 / 175 * 65535 = 26214. Convert.ToUInt16
            // rounds to the nearest integer and throws OverflowException once the scaled value
            // leaves 0 to 65535, that is, more than half a tick (about 0.0013 °C) below -45 °C or
            // above 130 °C.
            return Convert.ToUInt16((float)(aTempCelsius + 45) / 175.0f * 0xFFFF);
        }

        /// <summary>
        /// converts temparatur fahrenheit value to tick
        /// </summary>
        /// <param name="aTempFahrenheit">temparature in fahrenheit value</param>
        /// <returns>temparature tick value</returns>
        protected UInt16 TempFahrenheitToTick(float aTempFahrenheit)
        {
            // 77 °F becomes (77 - 32) / 1.8 = 25 °C and then 26214. The same overflow limits
            // apply, which correspond to -49 °F and 266 °F.
            return TempCelsiusToTick((aTempFahrenheit - 32) / 1.8f);
        }

        #endregion
    }
}
