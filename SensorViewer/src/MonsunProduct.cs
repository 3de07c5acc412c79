/*
 * Connects a temperature and humidity sensor on an I2C bus to the viewer's generic product model.
 * It converts between the sensor's raw 16-bit ticks and physical units in both directions. Load
 * must run first: it creates the MonsunSensor, the offered measurement types, the two default
 * channels and the repeatability table that the other methods rely on. After that, single readings
 * go through Measure and MeasureInternal, alert limits and heater calls pass through to the
 * sensor, and MeasureThread polls the sensor's periodic buffer. MeasureThread batches the samples
 * into MeasEventData and raises data events no more often than MeasureDataEventIntervalMinMs
 * allows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace SensorViewer
{
    /// <summary>
    /// Product wrapper whose members mostly cast the inherited _Sensor to MonsunSensor. They work
    /// only between Load, which creates that sensor, and ShutDown, which sets it to null.
    /// </summary>
    [Description("Monsun Product")]
    public class MonsunProduct : SensorProductI2c
    {
        /// <summary>
        /// Read once when MeasureThread starts. True starts periodic mode at Freq4Mps with the
        /// third argument set to true; false derives the frequency from MeasureThreadLoopDelayMs.
        /// Changing it while the thread runs takes effect only on the next start.
        /// </summary>
        private bool _MeasureWithArtOn;
        /// <summary>
        /// Repeatability passed to each single-shot Measure call, keyed by measurement ID.
        /// MeasureInternal indexes it directly, so an ID missing here, or any call made before
        /// Load, throws KeyNotFoundException.
        /// </summary>
        private Dictionary<MonsunProdMeasureID, MonsunSensor.MonsunRepeatabilityID> _CurrentRepeatabilities = new Dictionary<MonsunProdMeasureID, MonsunSensor.MonsunRepeatabilityID>();

        //******************************************************************************
        //** Constructor
        //******************************************************************************
        public MonsunProduct(IComHwI2c aComHw, ComProtocolConfigI2c aComProtocolConfig) : base(aComHw, aComProtocolConfig)
        {
        }
        
        //******************************************************************************
        //** Public methods
        //******************************************************************************
        public override void Load()
        {
            // The sensor shares this product's I2C hardware and protocol configuration.
            _Sensor = new MonsunSensor(I2cComHardware, I2cComProtocolConfig);

            // Only these three types are offered to the user. The two tick IDs stay absent, so
            // GetMeasureInfo(ProdMeasType) rejects them.
            _PossibleMeasurements.Add(new MonsunProdMeasType(MonsunProdMeasureID.TempMeasCelsius));
            _PossibleMeasurements.Add(new MonsunProdMeasType(MonsunProdMeasureID.TempMeasFahrenheit));
            _PossibleMeasurements.Add(new MonsunProdMeasType(MonsunProdMeasureID.HumiMeasPercentRH));

            // Slot 0 carries temperature and slot 1 humidity. ReadAlertLimits and WriteAlertLimits
            // walk exactly these two slots and expect both of them to be set.
            _MeasurementChannel = new ProdMeasType[2];
            _MeasurementChannel[0] = new MonsunProdMeasType(MonsunProdMeasureID.TempMeasCelsius);
            _MeasurementChannel[1] = new MonsunProdMeasType(MonsunProdMeasureID.HumiMeasPercentRH);

            // With 1000 ms, MeasureThread's ladder (greater than 600, not greater than 1200) picks
            // Freq2Mps.
            MeasureThreadLoopDelayMs = 1000;

            // The tick IDs are filled in as well, so MeasureInternal can serve them if a channel
            // is ever switched to a tick type.
            _CurrentRepeatabilities[MonsunProdMeasureID.HumiMeasTicksRH] = MonsunSensor.MonsunRepeatabilityID.HighRepeatability;
            _CurrentRepeatabilities[MonsunProdMeasureID.HumiMeasPercentRH] = MonsunSensor.MonsunRepeatabilityID.HighRepeatability;
            _CurrentRepeatabilities[MonsunProdMeasureID.TempMeasTickST] = MonsunSensor.MonsunRepeatabilityID.HighRepeatability;
            _CurrentRepeatabilities[MonsunProdMeasureID.TempMeasCelsius] = MonsunSensor.MonsunRepeatabilityID.HighRepeatability;
            _CurrentRepeatabilities[MonsunProdMeasureID.TempMeasFahrenheit] = MonsunSensor.MonsunRepeatabilityID.HighRepeatability;
        }

        public override void ShutDown()
        {
            // The thread casts Sensor on every cycle, so it is stopped before the reference is
            // dropped.
            if (MeasureThreadRunning)
            {
                StopMeasureThread();
            }

            // Any sensor-backed call after this point fails until Load runs again.
            _Sensor = null;
        }

        /// <summary>
        /// Pass-through to the sensor's register table, returned as ID and RegInfo pairs.
        /// </summary>
        public List<KeyValuePair<MonsunSensor.MonsunRegID, RegInfo>> GetAllAccessibleRegisters()
        {
            return ((MonsunSensor)_Sensor).GetAllAccessibleRegisters();
        }

        /// <summary>
        /// Same as GetAllAccessibleRegisters, filtered by the access right the sensor checks.
        /// </summary>
        public List<KeyValuePair<MonsunSensor.MonsunRegID, RegInfo>> GetAccessibleRegisters(RegInfo.AccRight aRequiredAccRight)
        {
            return ((MonsunSensor)_Sensor).GetAccessibleRegisters(aRequiredAccRight);
        }

        /// <summary>
        /// Raw 16-bit register read. The error code comes from the sensor layer unchanged.
        /// </summary>
        public AppLayerError.Type ReadRegister(MonsunSensor.MonsunRegID aRegister, out UInt16 aValue)
        {
            return ((MonsunSensor)_Sensor).ReadRegister(aRegister, out aValue);
        }

        /// <summary>
        /// Raw 16-bit register write with no range check at this level.
        /// </summary>
        public AppLayerError.Type WriteRegister(MonsunSensor.MonsunRegID aRegister, UInt16 aValue)
        {
            return ((MonsunSensor)_Sensor).WriteRegister(aRegister, aValue);
        }

        /// <summary>
        /// One blocking reading for a channel index. With Load's two-slot array, index 2 throws the
        /// out-of-range exception, and a slot set to null throws the disabled exception.
        /// </summary>
        public override AppLayerError.Type Measure(int aChannel, out MeasValue aMeasValue)
        {
            aMeasValue = null;

            if ((aChannel < 0) || (aChannel >= _MeasurementChannel.Length))
            {
                throw new Exception("MonsunProduct.Measure: the measure channel number (" + aChannel.ToString() + ") is out of range.");
            }

            if (_MeasurementChannel[aChannel] == null)
            {
                throw new Exception("MonsunProduct.Measure: the measure channel #" + aChannel.ToString() + " is disabled.");
            }

            // Passes the channel's ID to MeasureInternal, which picks the conversion from it.
            return MeasureInternal(((MonsunProdMeasType)_MeasurementChannel[aChannel]).ID, out aMeasValue);
        }

        /// <summary>
        /// Validates the index the same way Measure does, then reuses the overload that takes a
        /// measurement type.
        /// </summary>
        public override AppLayerError.Type GetMeasureInfo(int aChannel, out MeasureInfo aMeasureInfo)
        {
            if ((aChannel < 0) || (aChannel >= _MeasurementChannel.Length))
            {
                throw new Exception("MonsunProduct.GetMeasureInfo: channel number is out of range.");
            }

            if (_MeasurementChannel[aChannel] == null)
            {
                throw new Exception("MonsunProduct.GetMeasureInfo: the measurement channel is not enabled.");
            }

            return GetMeasureInfo(_MeasurementChannel[aChannel], out aMeasureInfo);
        }

        /// <summary>
        /// Builds a fresh range and unit description for a measurement type. This overload always
        /// returns NoError; bad input raises exceptions instead.
        /// </summary>
        public override AppLayerError.Type GetMeasureInfo(ProdMeasType aMeasurement, out MeasureInfo aMeasureInfo)
        {
            // IsEqual compares against the types Load registered. With that list, the two tick IDs
            // throw here before reaching their switch cases.
            if (_PossibleMeasurements.Find(aMeasurement.IsEqual) == null)
            {
                throw new Exception("MonsunProduct.GetMeasureInfo: unknown measurement type '" + aMeasurement + "'.");
            }

            AppLayerError.Type lRetVal = AppLayerError.Type.NoError;
            switch (((MonsunProdMeasType)aMeasurement).ID)
            {
                case MonsunProdMeasureID.HumiMeasPercentRH:
                    {
                        // Relative humidity runs linearly from 0 to 100 %RH.
                        aMeasureInfo = new MeasureInfoLin();
                        aMeasureInfo.ProdMeasType = aMeasurement;

                        ((MeasureInfoLin)aMeasureInfo).MinVal = 0;
                        ((MeasureInfoLin)aMeasureInfo).MaxVal = 100;
                        aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
                        aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.percentRH;
                        aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
                    }
                    break;
                case MonsunProdMeasureID.HumiMeasTicksRH:
                    {
                        // Raw humidity uses the full 16-bit span, 0 to 65535.
                        aMeasureInfo = new MeasureInfoTick();
                        aMeasureInfo.ProdMeasType = aMeasurement;

                        ((MeasureInfoTick)aMeasureInfo).MinVal = 0;
                        ((MeasureInfoTick)aMeasureInfo).MaxVal = 65535;
                        aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
                        aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.tick;
                        aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
                    }
                    break;
                case MonsunProdMeasureID.TempMeasCelsius:
                    {
                        // Celsius is limited to -30 to 100 °C for display.
                        aMeasureInfo = new MeasureInfoLin();
                        aMeasureInfo.ProdMeasType = aMeasurement;

                        ((MeasureInfoLin)aMeasureInfo).MinVal = -30;
                        ((MeasureInfoLin)aMeasureInfo).MaxVal = 100;
                        aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
                        aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.degreeC;
                        aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
                    }
                    break;
                case MonsunProdMeasureID.TempMeasFahrenheit:
                    {
                        // These are the Celsius limits converted with F = C × 1.8 + 32: -30
                        // becomes -22 and 100 becomes 212.
                        aMeasureInfo = new MeasureInfoLin();
                        aMeasureInfo.ProdMeasType = aMeasurement;

                        ((MeasureInfoLin)aMeasureInfo).MinVal = -22;
                        ((MeasureInfoLin)aMeasureInfo).MaxVal = 212;
                        aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
                        aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.degreeF;
                        aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
                    }
                    break;
                case MonsunProdMeasureID.TempMeasTickST:
                    {
                        // These are the Celsius limits in ticks. TempTickToCelsius(5617) is about
                        // -30.0 and TempTickToCelsius(54302) is about 100.0.
                        aMeasureInfo = new MeasureInfoTick();
                        aMeasureInfo.ProdMeasType = aMeasurement;

                        ((MeasureInfoTick)aMeasureInfo).MinVal = 5617;
                        ((MeasureInfoTick)aMeasureInfo).MaxVal = 54302;
                        aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
                        aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.tick;
                        aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
                    }
                    break;

                default:
                    // Reached only if an ID outside the five handled cases gets past the Find
                    // check.
                    throw new Exception("MonsunProduct.GetMeasureInfo: unknown MonsunProdMeasureID enum.");
            }

            return lRetVal;
        }

        //******************************************************************************
        //** Alert limits
        //******************************************************************************
        public AppLayerError.Type ReadAlertLimits(MonsunSensor.MonsunAlertLimitID aLimitType, out float aTemperature, out float aHumidity)
        {
            // The sensor returns both limits as raw ticks. They are converted according to each
            // channel's current unit.
            AppLayerError.Type lRetVal = ((MonsunSensor)_Sensor).ReadAlertLimits(
                aLimitType, out UInt16 lTemperatureTick, out UInt16 lHumidityTick);

            // Both outputs stay 0 when the read fails, and no events are raised then.
            aTemperature = 0;
            aHumidity = 0;
            if (lRetVal == AppLayerError.Type.NoError)
            {
                // Each of the two slots converts its own quantity and raises a change event for
                // its channel index. Tick channels report the raw value as a float. For example, a
                // temperature tick of 26112 on a Celsius channel reports about 24.73 °C.
                for (int i = 0; i < 2; ++i)
                {
                    switch (((MonsunProdMeasType)_MeasurementChannel[i]).ID)
                    {
                        case MonsunProdMeasureID.TempMeasCelsius:
                            aTemperature = TempTickToCelsius(lTemperatureTick);
                            SendAlertLimitOnChangedEvent(i, (int)aLimitType, aTemperature);
                            break;
                        case MonsunProdMeasureID.TempMeasFahrenheit:
                            aTemperature = TempTickToFahrenheit(lTemperatureTick);
                            SendAlertLimitOnChangedEvent(i, (int)aLimitType, aTemperature);
                            break;
                        case MonsunProdMeasureID.TempMeasTickST:
                            aTemperature = lTemperatureTick;
                            SendAlertLimitOnChangedEvent(i, (int)aLimitType, aTemperature);
                            break;
                        case MonsunProdMeasureID.HumiMeasPercentRH:
                            aHumidity = HumiTickToRh(lHumidityTick);
                            SendAlertLimitOnChangedEvent(i, (int)aLimitType, aHumidity);
                            break;
                        case MonsunProdMeasureID.HumiMeasTicksRH:
                            aHumidity = lHumidityTick;
                            SendAlertLimitOnChangedEvent(i, (int)aLimitType, aHumidity);
                            break;

                        default:
                            throw new Exception("MonsunProduct.ReadAlertLimits: unknown MonsunProdMeasureID enum.");
                    }
                }
            }

            return lRetVal;
        }

        /// <summary>
        /// Converts the caller's limits into ticks using the units of the two channels, writes both
        /// ticks in one sensor call, then reports the stored values back through events.
        /// </summary>
        public AppLayerError.Type WriteAlertLimits(MonsunSensor.MonsunAlertLimitID aLimitType, float aTemperature, float aHumidity)
        {
            // A quantity with no channel among the two slots is written as tick 0.
            UInt16 lTemperatureTick = 0;
            UInt16 lHumidityTick = 0;

            for (int measChanIndex = 0; measChanIndex < 2; ++measChanIndex)
            {
                switch (((MonsunProdMeasType)_MeasurementChannel[measChanIndex]).ID)
                {
                    case MonsunProdMeasureID.TempMeasCelsius:
                        // Convert.ToUInt16 rounds to the nearest integer and throws
                        // OverflowException outside 0 to 65535, that is below -45 °C or above 130
                        // °C. For example, 25 °C gives 70 / 175 × 65535 = 26214.
                        lTemperatureTick = TempCelsiusToTick(aTemperature);
                        break;
                    case MonsunProdMeasureID.TempMeasFahrenheit:
                        lTemperatureTick = TempFahrenheitToTick(aTemperature);
                        break;
                    case MonsunProdMeasureID.TempMeasTickST:
                        lTemperatureTick = (UInt16)aTemperature;
                        break;
                    case MonsunProdMeasureID.HumiMeasPercentRH:
                        // Inputs outside 0 to 100 %RH overflow Convert.ToUInt16 and throw.
                        lHumidityTick = HumiRhToTick(aHumidity);
                        break;
                    case MonsunProdMeasureID.HumiMeasTicksRH:
                        lHumidityTick = (UInt16)aHumidity;
                        break;

                    default:
                        throw new Exception("MonsunProduct.ReadAlertLimits: unknown MonsunProdMeasureID enum.");
                }
            }

            // The return code is the sensor's. On failure no events are sent, and the tick values
            // computed above are discarded.
            AppLayerError.Type lRetVal = ((MonsunSensor)_Sensor).WriteAlertLimits(aLimitType, lTemperatureTick, lHumidityTick);

            if (lRetVal == AppLayerError.Type.NoError)
            {
                for (int i = 0; i < 2; ++i)
                {
                    switch (((MonsunProdMeasType)_MeasurementChannel[i]).ID)
                    {
                        case MonsunProdMeasureID.TempMeasCelsius:
                            // The mask clears the low 7 bits of the temperature tick before it is
                            // reported. For example, 26214 (0x6666) becomes 26112 (0x6600), which
                            // is about 24.73 °C instead of 25. aTemperature is a by-value
                            // parameter, so the caller's variable is unchanged.
                            aTemperature = TempTickToCelsius((UInt16)(lTemperatureTick & 0xFF80));
                            SendAlertLimitOnChangedEvent(i, (int)aLimitType, aTemperature);
                            break;
                        case MonsunProdMeasureID.TempMeasFahrenheit:
                            aTemperature = TempTickToFahrenheit((UInt16)(lTemperatureTick & 0xFF80));
                            SendAlertLimitOnChangedEvent(i, (int)aLimitType, aTemperature);
                            break;
                        case MonsunProdMeasureID.TempMeasTickST:
                            aTemperature = lTemperatureTick & 0xff80;
                            SendAlertLimitOnChangedEvent(i, (int)aLimitType, aTemperature);
                            break;
                        case MonsunProdMeasureID.HumiMeasPercentRH:
                            // The mask clears the low 9 bits of the humidity tick. For example, 60
                            // %RH gives tick 39321 (0x9999), which becomes 38912 (0x9800),
                            // reported as about 59.38 %RH.
                            aHumidity = HumiTickToRh((UInt16)(lHumidityTick & 0xFE00));
                            SendAlertLimitOnChangedEvent(i, (int)aLimitType, aHumidity);
                            break;
                        case MonsunProdMeasureID.HumiMeasTicksRH:
                            aHumidity = lHumidityTick & 0xfe00;
                            SendAlertLimitOnChangedEvent(i, (int)aLimitType, aHumidity);
                            break;

                        default:
                            throw new Exception("MonsunProduct.ReadAlertLimits: unknown MonsunProdMeasureID enum.");
                    }
                }
            }

            return lRetVal;
        }

        //******************************************************************************
        //** Heater
        //******************************************************************************
        public AppLayerError.Type EnableHeater()
        {
            // Direct pass-through. The sensor's error code is returned unchanged.
            return ((MonsunSensor)Sensor).EnableHeater();
        }

        public AppLayerError.Type DisableHeater()
        {
            // Calls the sensor's DisbaleHeater method and returns its code.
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

        public override AppLayerError.Type GetResolution(ProdMeasType aMeasureType, out int aResolution)
        {
            // Fixed value; the sensor is not queried.
            aResolution = 16;
            return AppLayerError.Type.NoError;
        }

        public override AppLayerError.Type SetResolution(ProdMeasType aMeasureType, int aResolution)
        {
            // Only 16 is accepted. Any other value throws, whatever the measurement type.
            if (aResolution != 16)
            {
                throw new Exception("MonsunProduct.SetResolution: resolution of " + aResolution + "bit is not possible with the measurement '" + aMeasureType + "'.");
            }
            return AppLayerError.Type.NoError;
        }

        public override AppLayerError.Type GetProductSerial(out UInt64 aSerial)
        {
            // The chip serial from the sensor serves as the product serial.
            return ((MonsunSensor)Sensor).GetChipSerial(out aSerial);
        }

        public override AppLayerError.Type GetProductArticleCode(out string aArticleCode)
        {
            // Constant string, returned without any bus traffic.
            aArticleCode = "SHT3x";
            return AppLayerError.Type.NoError;
        }

        /// <summary>
        /// Plain flag with no side effects. MeasureThread reads it only at start.
        /// </summary>
        public bool MeasureWithArtOn
        {
            get { return _MeasureWithArtOn; }
            set { _MeasureWithArtOn = value; }
        }

        //******************************************************************************
        //** Protected methods
        //******************************************************************************
        protected override void MeasureThread(object aMeasureThreadData)
        {
            // Thread body with three phases. It first builds per-channel info and starts the
            // sensor's periodic mode. It then loops until MeasureThreadStopRequested: read the
            // buffer, convert values for each channel, batch, and wait. After the loop it makes
            // one final single-shot call. Every exception, including the ones thrown on purpose
            // here, ends in a message box, and finally always clears _MeasureThreadRunning.
            try
            {
                // Communication error flag.
                bool lCommunicationError = false;

                // Local definitions.
                AppLayerError.Type lRetVal = AppLayerError.Type.NoError;
                // Placeholder only; each packed channel assigns a new value before it is cloned.
                MeasValue lMeasVal = new MeasValTick(0);
                UInt64 lTick = 0;
                // Reused for every cycle and cleared after each Add, so the channel keys never
                // collide.
                Dictionary<int, MeasSample> lSamples = new Dictionary<int, MeasSample>();
                // Snapshot taken at thread start; it decides which channels get info in
                // lMeasEventData.
                List<int> lChannelList = GetListOfEnabledMeasureChannels();
                MeasEventData lMeasEventData = new MeasEventData(lChannelList);
                lMeasEventData.TimeStampFormat = TimeStampFormat;

                DateTimePrecise lDateTimePrecise = new DateTimePrecise(10L);

                // Minimize occurence of SendNewMeasureDataEvent
                Stopwatch lMeasureDataSampleWatch = new Stopwatch();
                // Throttles SendNewMeasureDataEvent independently of the sampling period.
                lMeasureDataSampleWatch.Start();

                // Get measure config data
                foreach (int lChannelNo in lChannelList)
                {
                    // Any non-NoError result counts as an init error and stops the thread before
                    // sampling starts.
                    lRetVal = GetMeasureInfo(lChannelNo, out MeasureInfo lMeasureInfo);
                    if (lRetVal != AppLayerError.Type.NoError)
                    {
                        lCommunicationError = true;
                    }
                    else
                    {
                        // The event data gets a clone of the channel type, not the live object
                        // from the channel array.
                        lMeasureInfo.ProdMeasType = (ProdMeasType)_MeasurementChannel[lChannelNo].Clone();
                        lMeasEventData.SetMeasureChannelInfo(lChannelNo, lMeasureInfo);
                    }
                }

                // Measures each cycle's full period: the read, the packing and the wait.
                Stopwatch lDelayTimer = new Stopwatch();
                lDelayTimer.Start();
                DateTime lStartTimeStamp;
                // Stamps are Now minus the start time. With DateTime(0) as start, Absolute stamps
                // equal the current time, while Relative stamps count from thread start. Unknown
                // formats fall through to Relative.
                switch (TimeStampFormat)
                {
                    case TimeInfoFormat.Absolute:
                        {
                            // For Absolute the start is 0, so the stamp is the DateTimePrecise
                            // time itself.
                            lStartTimeStamp = new DateTime(0);
                        }
                        break;
                    default:
                    case TimeInfoFormat.Relative:
                        {
                            lStartTimeStamp = lDateTimePrecise.Now;
                        }
                        break;
                }

                // In this mode the frequency and repeatability are fixed, regardless of the loop
                // delay.
                if (_MeasureWithArtOn)
                {
                    // Start ART measurement.
                    lRetVal = ((MonsunSensor)this.Sensor).StartPeriodicMeasurement(
                        MonsunSensor.MonsunAcquisitionFrequencyID.Freq4Mps, MonsunSensor.MonsunRepeatabilityID.HighRepeatability, true);
                }
                else
                {
                    MonsunSensor.MonsunAcquisitionFrequencyID lAcqMode;
                    // Picks the first frequency whose threshold the delay exceeds. For example,
                    // 1000 ms gives Freq2Mps, 2400 ms gives Freq1Mps because the test is strictly
                    // greater, and 300 ms or less gives Freq10Mps.
                    if (MeasureThreadLoopDelayMs > 2400)
                    {
                        lAcqMode = MonsunSensor.MonsunAcquisitionFrequencyID.Freq0_5Mps;
                    }
                    else if (MeasureThreadLoopDelayMs > 1200)
                    {
                        lAcqMode = MonsunSensor.MonsunAcquisitionFrequencyID.Freq1Mps;
                    }
                    else if (MeasureThreadLoopDelayMs > 600)
                    {
                        lAcqMode = MonsunSensor.MonsunAcquisitionFrequencyID.Freq2Mps;
                    }
                    else if (MeasureThreadLoopDelayMs > 300)
                    {
                        lAcqMode = MonsunSensor.MonsunAcquisitionFrequencyID.Freq4Mps;
                    }
                    else
                    {
                        lAcqMode = MonsunSensor.MonsunAcquisitionFrequencyID.Freq10Mps;
                    }

                    // Start periodic measurement.
                    lRetVal = ((MonsunSensor)this.Sensor).StartPeriodicMeasurement(
                        lAcqMode, MonsunSensor.MonsunRepeatabilityID.HighRepeatability, false);
                }

                // A failed start is treated the same as a failed GetMeasureInfo.
                if (lRetVal != AppLayerError.Type.NoError)
                {
                    lCommunicationError = true;
                }

                // InitError ?
                if (lCommunicationError)
                {
                    // The stop flag and stop event are raised before throwing, so listeners learn
                    // of the stop. DoEvents pumps pending messages first, then the catch shows the
                    // message.
                    MeasureThreadStopRequested = true;
                    SendAfterMeasureThreadStopedEvent();
                    Application.DoEvents();
                    throw new Exception("Could not initialize the sensor devices.");
                }
                else
                {
                    // One iteration per sampling period. The stop flag is checked here and inside
                    // the wait, so a stop request ends the wait at once.
                    while (!MeasureThreadStopRequested)
                    {
                        // Get (relative) TimeStamp:
                        DateTime lTimeStamp = new DateTime((lDateTimePrecise.Now - lStartTimeStamp).Ticks);

                        // Both quantities come from a single buffer read. Any failure ends the
                        // thread the same way an init error does.
                        lRetVal = ((MonsunSensor)this.Sensor).ReadMeasurmentBuffer(out UInt16 lTemp, out UInt16 lHumi);
                        if (lRetVal != AppLayerError.Type.NoError)
                        {
                            MeasureThreadStopRequested = true;
                            SendAfterMeasureThreadStopedEvent();
                            Application.DoEvents();
                            throw new Exception("No response from Sensor.");
                        }

                        // Pack data
                        for (int measChanIndex = 0; measChanIndex < _MeasurementChannel.Length; ++measChanIndex)
                        {
                            // A null slot is a disabled channel and produces no sample.
                            if (_MeasurementChannel[measChanIndex] != null)
                            {
                                // Every enabled channel is filled from the same temperature and
                                // humidity pair, converted to that channel's unit.
                                switch (((MonsunProdMeasType)_MeasurementChannel[measChanIndex]).ID)
                                {
                                    case MonsunProdMeasureID.TempMeasCelsius:
                                        lMeasVal = new MeasValLin(TempTickToCelsius(lTemp));
                                        break;
                                    case MonsunProdMeasureID.TempMeasFahrenheit:
                                        lMeasVal = new MeasValLin(TempTickToFahrenheit(lTemp));
                                        break;
                                    case MonsunProdMeasureID.TempMeasTickST:
                                        lMeasVal = new MeasValTick(lTemp);
                                        break;
                                    case MonsunProdMeasureID.HumiMeasPercentRH:
                                        lMeasVal = new MeasValLin(HumiTickToRh(lHumi));
                                        break;
                                    case MonsunProdMeasureID.HumiMeasTicksRH:
                                        lMeasVal = new MeasValTick(lHumi);
                                        break;

                                    default:
                                        throw new Exception("MonsunProduct.MeasureThread: unknown MonsunProdMeasureID enum.");
                                }

                                // Pack measure channel value
                                lSamples.Add(measChanIndex, new MeasSample(lRetVal, (MeasValue)lMeasVal.Clone()));
                            }
                        }

                        // Add measure entry to lMeasEventData collector
                        lMeasEventData.Add(lTick, lTimeStamp, lSamples);
                        // Cleared after each Add so the next cycle starts empty; lTick then
                        // numbers the next entry.
                        lSamples.Clear();
                        ++lTick;

                        // Entries pile up until the interval passes. For example, with a 1000 ms
                        // loop and a 3000 ms interval, about three entries go out per event.
                        if (lMeasureDataSampleWatch.ElapsedMilliseconds >= MeasureDataEventIntervalMinMs)
                        {
                            if (lMeasEventData.NoOfEntries > 0)
                            {
                                // A clone is sent so that clearing the collector does not empty
                                // the event's data.
                                SendNewMeasureDataEvent((MeasEventData)lMeasEventData.Clone());
                                lMeasEventData.Clear();
                            }
                            // restart timer
                            lMeasureDataSampleWatch.Reset();
                            lMeasureDataSampleWatch.Start();
                        }

                        // Busy wait
                        while ((lDelayTimer.ElapsedMilliseconds < MeasureThreadLoopDelayMs) && (!MeasureThreadStopRequested))
                        {
                            // Sleeps in 1 ms steps so a stop request is noticed quickly without
                            // spinning the CPU.
                            Thread.Sleep(1);
                        }

                        // Reset timer
                        lDelayTimer.Reset();
                        // Restarting here means the next period includes the time spent reading
                        // and packing.
                        lDelayTimer.Start();
                    }

                    // The values are discarded; only the return code matters, and a failure raises
                    // the usual exception.
                    lRetVal = ((MonsunSensor)this.Sensor).Measure(MonsunSensor.MonsunMeasureID.ClockStrechingEnabled, MonsunSensor.MonsunRepeatabilityID.LowRepeatability, out _, out _);
                    if (lRetVal != AppLayerError.Type.NoError)
                    {
                        throw new Exception("No response from Sensor.");
                    }
                }
            }
            catch (Exception MeasureThreadExcept)
            {
                // Errors surface only as a message box; nothing is rethrown to the thread's
                // starter.
                MessageBox.Show("Error: " + MeasureThreadExcept.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            finally
            {
                // Cleared on every exit path, so MeasureThreadRunning drops even after an error.
                _MeasureThreadRunning = false;
            }
        }

        /// <summary>
        /// null is accepted. Otherwise the object's runtime type must be MeasureThreadData or
        /// derive from it.
        /// </summary>
        protected override void CheckMeasurtThreadData(MeasureThreadData aMeasureThreadData)
        {
            if (aMeasureThreadData != null)
            {
                Type lMeasureThreadDataType = aMeasureThreadData.GetType();
                if (!lMeasureThreadDataType.IsSubclassOf(typeof(MeasureThreadData))
                 && (lMeasureThreadDataType != typeof(MeasureThreadData)))
                {
                    throw new Exception("MonsunProduct.CheckMeasurtThreadData: " +
                        "The measure thread data must be a MeasureThreadData object.");
                }
            }
        }

        /// <summary>
        /// Single blocking measurement. Each case reads both raw values with the ID's repeatability
        /// from _CurrentRepeatabilities and keeps one of them. aMeasValue is always assigned, and
        /// it keeps 0 when the sensor call fails.
        /// </summary>
        protected AppLayerError.Type MeasureInternal(MonsunProdMeasureID aMeasId, out MeasValue aMeasValue)
        {
            AppLayerError.Type lRetVal = AppLayerError.Type.NoError;
            // Starting values only; both are overwritten by the out arguments of Measure.
            UInt16 lMeasRawValueTmp = 1;
            UInt16 lMeasRawValueRhN = 1;

            switch (aMeasId)
            {
                case MonsunProdMeasureID.HumiMeasPercentRH:
                    aMeasValue = new MeasValLin(0);

                    if (lRetVal == AppLayerError.Type.NoError)
                    {
                        // The humidity cases use the second out value, lMeasRawValueTmp.
                        lRetVal = ((MonsunSensor)Sensor).Measure(MonsunSensor.MonsunMeasureID.ClockStrechingEnabled,
                            _CurrentRepeatabilities[aMeasId], out lMeasRawValueRhN, out lMeasRawValueTmp);
                    }

                    if (lRetVal == AppLayerError.Type.NoError)
                    {
                        ((MeasValLin)aMeasValue).Value = HumiTickToRh(lMeasRawValueTmp);
                    }
                    break;

                case MonsunProdMeasureID.HumiMeasTicksRH:
                    aMeasValue = new MeasValTick(0);

                    if (lRetVal == AppLayerError.Type.NoError)
                    {
                        lRetVal = ((MonsunSensor)Sensor).Measure(MonsunSensor.MonsunMeasureID.ClockStrechingEnabled,
                            _CurrentRepeatabilities[aMeasId], out lMeasRawValueRhN, out lMeasRawValueTmp);
                    }

                    if (lRetVal == AppLayerError.Type.NoError)
                    {
                        ((MeasValTick)aMeasValue).Value = lMeasRawValueTmp;
                    }
                    break;

                case MonsunProdMeasureID.TempMeasCelsius:
                    aMeasValue = new MeasValLin(0);

                    if (lRetVal == AppLayerError.Type.NoError)
                    {
                        // The temperature cases use the first out value, lMeasRawValueRhN.
                        lRetVal = ((MonsunSensor)Sensor).Measure(MonsunSensor.MonsunMeasureID.ClockStrechingEnabled,
                            _CurrentRepeatabilities[aMeasId], out lMeasRawValueRhN, out lMeasRawValueTmp);
                    }

                    if (lRetVal == AppLayerError.Type.NoError)
                    {
                        ((MeasValLin)aMeasValue).Value = TempTickToCelsius(lMeasRawValueRhN);
                    }
                    break;

                case MonsunProdMeasureID.TempMeasFahrenheit:
                    aMeasValue = new MeasValLin(0);

                    if (lRetVal == AppLayerError.Type.NoError)
                    {
                        lRetVal = ((MonsunSensor)Sensor).Measure(MonsunSensor.MonsunMeasureID.ClockStrechingEnabled,
                            _CurrentRepeatabilities[aMeasId], out lMeasRawValueRhN, out lMeasRawValueTmp);
                    }

                    if (lRetVal == AppLayerError.Type.NoError)
                    {
                        ((MeasValLin)aMeasValue).Value = TempTickToFahrenheit(lMeasRawValueRhN);
                    }
                    break;

                case MonsunProdMeasureID.TempMeasTickST:
                    aMeasValue = new MeasValTick(0);

                    if (lRetVal == AppLayerError.Type.NoError)
                    {
                        lRetVal = ((MonsunSensor)Sensor).Measure(MonsunSensor.MonsunMeasureID.ClockStrechingEnabled,
                            _CurrentRepeatabilities[aMeasId], out lMeasRawValueRhN, out lMeasRawValueTmp);
                    }

                    if (lRetVal == AppLayerError.Type.NoError)
                    {
                        ((MeasValTick)aMeasValue).Value = lMeasRawValueRhN;
                    }
                    break;

                default:
                    // Thrown for any ID outside the five handled cases, before any bus access.
                    throw new Exception("MonsunProduct.MeasureInternal: unknown MonsunProdMeasurdID enum value.");
            }

            return lRetVal;
        }

        /// <summary>
        /// Reads the FunctionFetchData register as one 16-bit value.
        /// </summary>
        protected AppLayerError.Type ReadMeasureBuffer(out UInt16 aMeasBuffer)
        {
            return ((MonsunSensor)Sensor).ReadRegister(MonsunSensor.MonsunRegID.FunctionFetchData, out aMeasBuffer);
        }

        /// <summary>
        /// Linear scale: tick 0 is 0 %RH, tick 65535 is 100 %RH, and tick 32768 is about 50.0 %RH.
        /// </summary>
        protected float HumiTickToRh(UInt16 aHumiTick)
        {
            return 100f * aHumiTick / 65535.0f;
        }
        /// <summary>
        /// Linear scale: tick 0 is -45 °C, tick 65535 is 130 °C, and tick 26112 is about 24.73 °C.
        /// </summary>
        protected float TempTickToCelsius(UInt16 aTempTick)
        {
            return -45f + 175f * aTempTick / 65535f;
        }
        /// <summary>
        /// Goes through Celsius, so the tick range maps to -49 to 266 °F.
        /// </summary>
        protected float TempTickToFahrenheit(UInt16 aTempTick)
        {
            return (float)(TempTickToCelsius(aTempTick) * 1.8 + 32);
        }
        /// <summary>
        /// Inverse of HumiTickToRh. Convert.ToUInt16 rounds, for example 60 %RH gives 39321, and it
        /// throws outside 0 to 100 %RH.
        /// </summary>
        protected UInt16 HumiRhToTick(float aHumiRh)
        {
            return Convert.ToUInt16(aHumiRh / 100 * 65535);
        }
        protected UInt16 TempCelsiusToTick(float aTempCelsius)
        {
            // Inverse of TempTickToCelsius. It throws OverflowException below -45 °C or above 130
            // °C.
            return Convert.ToUInt16((aTempCelsius + 45) / 175 * 65535);
        }
        protected UInt16 TempFahrenheitToTick(float aTempFahrenheit)
        {
            // Converts to Celsius first, so 77 °F becomes 25 °C and then tick 26214.
            return TempCelsiusToTick((aTempFahrenheit - 32) / 1.8f);
        }
    }
}
