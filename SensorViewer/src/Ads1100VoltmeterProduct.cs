/*
 * Exposes an ADS1100 converter on the I2C link as a one-channel sensor product on top of
 * SensorProductI2c. Load creates the AdcAds1100 object and configures it, registers the three
 * measurement types and puts Voltage on channel 0. ShutDown drops the object again, so Load must
 * run before any measurement or resolution call. Measure and the background MeasureThread both go
 * through MeasureInternal, which reads one normalized value and scales it according to the
 * measurement ID. _DataRate is the only state that GetResolution, SetResolution and Load share.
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
    /// Voltmeter over the ADS1100 ADC. It has one channel; the normalized reading (1.0 = VREF) is
    /// given as it is, in percent or in volts. The resolution is chosen through the data rate.
    /// </summary>
    [Description("ADS1100 Voltmeter Product")]
    public class Ads1100VoltmeterProduct : SensorProductI2c
    {
        /// <summary>
        /// The default of 8 samples per second corresponds to 16 bit in GetResolution.
        /// </summary>
        private AdcAds1100.DataRate _DataRate = AdcAds1100.DataRate.DR_8SPS;

        public Ads1100VoltmeterProduct(IComHwI2c aComHw, ComProtocolConfigI2c aComProtocolConfig) : base(aComHw, aComProtocolConfig)
        {
            // A reading of 1.0 is scaled to 3.3 V until a caller sets another reference voltage.
            ReferenceVoltage = 3.3f;
        }

        /// <summary>
        /// The voltage a normalized reading of 1.0 stands for (the supply of the ADC); the Voltage
        /// measurement is scaled with it.
        /// </summary>
        public float ReferenceVoltage { get; set; }

        public override void Load()
        {
            // The converter is configured once here with the current data rate and gain GS_1.
            // SetResolution is the only other place that reconfigures it.
            _Sensor = new AdcAds1100(I2cComHardware);
            ((AdcAds1100)_Sensor).ConfigureAdc(_DataRate, AdcAds1100.GainSetting.GS_1);

            // These three registrations are what the Find checks in GetMeasureInfo and
            // GetPossibleResolutions accept. Any other type throws there.
            _PossibleMeasurements.Add(new Ads1100VoltmeterProdMeasType(Ads1100VoltmeterProdMeasID.VoltageNormalized));
            _PossibleMeasurements.Add(new Ads1100VoltmeterProdMeasType(Ads1100VoltmeterProdMeasID.VoltagePercent));
            _PossibleMeasurements.Add(new Ads1100VoltmeterProdMeasType(Ads1100VoltmeterProdMeasID.Voltage));

            // There is one channel. Index 0 is the only valid one, and a null entry would mark it
            // as disabled.
            _MeasurementChannel = new ProdMeasType[1];
            _MeasurementChannel[0] = new Ads1100VoltmeterProdMeasType(Ads1100VoltmeterProdMeasID.Voltage);

            // One measurement cycle per second. The measurement time counts toward this delay.
            MeasureThreadLoopDelayMs = 1000;
        }

        public override void ShutDown()
        {
            // The thread is stopped first, because MeasureInternal reads Sensor on every cycle.
            if (MeasureThreadRunning)
            {
                StopMeasureThread();
            }

            _Sensor = null;
        }

        public override AppLayerError.Type Measure(int aChannel, out MeasValue aMeasValue)
        {
            aMeasValue = null;

            // A bad channel number is a caller error and throws. Only a failed bus read comes back
            // as an error code.
            if (aChannel < 0 || aChannel >= _MeasurementChannel.Length)
            {
                throw (new Exception("Ads1100VoltmeterProduct.Measure: the measure channel number (" + aChannel.ToString() + ") is out of range."));
            }
            if (_MeasurementChannel[aChannel] == null)
            {
                throw (new Exception("Ads1100VoltmeterProduct.Measure: the measure channel #" + aChannel.ToString() + " is disabled."));
            }

            // aMeasValue stays null only when one of the checks above throws.
            return MeasureInternal(((Ads1100VoltmeterProdMeasType)_MeasurementChannel[aChannel]).ID, out aMeasValue);
        }

        public override AppLayerError.Type GetMeasureInfo(int aChannel, out MeasureInfo aMeasureInfo)
        {
            if (aChannel < 0 || aChannel >= _MeasurementChannel.Length)
            {
                throw (new Exception("Ads1100VoltmeterProduct.GetMeasureInfo: channel number is out of range."));
            }
            if (_MeasurementChannel[aChannel] == null)
            {
                throw (new Exception("Ads1100VoltmeterProduct.GetMeasureInfo: the measurement channel is not enabled."));
            }
            return GetMeasureInfo(_MeasurementChannel[aChannel], out aMeasureInfo);
        }

        /// <summary>
        /// The ranges are those of the measurement tool tips: [0...1], [0...100] and [0...VREF].
        /// </summary>
        public override AppLayerError.Type GetMeasureInfo(ProdMeasType aMeasurement, out MeasureInfo aMeasureInfo)
        {
            // The type is accepted only if IsEqual matches one of the types registered in Load.
            if (_PossibleMeasurements.Find(aMeasurement.IsEqual) == null)
            {
                throw (new Exception("Ads1100VoltmeterProduct.GetMeasureInfo: unknown measurement type '" + aMeasurement.ToString() + "'."));
            }

            aMeasureInfo = new MeasureInfoLin();
            aMeasureInfo.ProdMeasType = aMeasurement;
            ((MeasureInfoLin)aMeasureInfo).MinVal = 0.0f;
            aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
            aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.none;
            aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;

            // The ranges match MeasureInternal's scaling: normalized 0 to 1, percent 0 to 100, and
            // volts 0 to ReferenceVoltage. Only Voltage gets a unit, volt.
            switch (((Ads1100VoltmeterProdMeasType)aMeasurement).ID)
            {
                case Ads1100VoltmeterProdMeasID.VoltageNormalized:
                    ((MeasureInfoLin)aMeasureInfo).MaxVal = 1.0f;
                    break;
                case Ads1100VoltmeterProdMeasID.VoltagePercent:
                    ((MeasureInfoLin)aMeasureInfo).MaxVal = 100.0f;
                    break;
                case Ads1100VoltmeterProdMeasID.Voltage:
                    ((MeasureInfoLin)aMeasureInfo).MaxVal = ReferenceVoltage;
                    aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.volt;
                    break;
                default:
                    throw (new Exception("Ads1100VoltmeterProduct.GetMeasureInfo: unknown Ads1100VoltmeterProdMeasID enum."));
            }
            return AppLayerError.Type.NoError;
        }

        /// <summary>
        /// The ADC's result has 16, 15, 14 or 12 bit at 8, 16, 32 or 128 samples per second, for
        /// every measurement.
        /// </summary>
        public override List<int> GetPossibleResolutions(ProdMeasType aMeasureType)
        {
            if (_PossibleMeasurements.Find(aMeasureType.IsEqual) == null)
            {
                throw (new Exception("Ads1100VoltmeterProduct.GetPossibleResolutions: unknown measurement type '" + aMeasureType.ToString() + "'."));
            }
            // A new list is built on every call, so callers may change it freely.
            return new List<int>(new int[] { 12, 14, 15, 16 });
        }

        public override AppLayerError.Type GetResolution(ProdMeasType aMeasureType, out int aResolution)
        {
            // aMeasureType is not looked at, because all measurements share the one data rate.
            switch (_DataRate)
            {
                case AdcAds1100.DataRate.DR_128SPS: aResolution = 12; break;
                case AdcAds1100.DataRate.DR_32SPS: aResolution = 14; break;
                case AdcAds1100.DataRate.DR_16SPS: aResolution = 15; break;
                // DR_8SPS and any other rate report 16 bit.
                default: aResolution = 16; break;
            }
            return AppLayerError.Type.NoError;
        }

        /// <summary>
        /// Writes the data rate for the resolution to the ADC at once.
        /// </summary>
        public override AppLayerError.Type SetResolution(ProdMeasType aMeasureType, int aResolution)
        {
            // This check also throws for an unknown measurement type, through
            // GetPossibleResolutions. After it, only 12, 14, 15 or 16 can reach the switch, so the
            // default case means 16.
            if (!GetPossibleResolutions(aMeasureType).Contains(aResolution))
            {
                throw (new Exception("Ads1100VoltmeterProduct.SetResolution: resolution of " + aResolution + "bit is not possible with the measurement '" + aMeasureType.ToString() + "'."));
            }
            switch (aResolution)
            {
                case 12: _DataRate = AdcAds1100.DataRate.DR_128SPS; break;
                case 14: _DataRate = AdcAds1100.DataRate.DR_32SPS; break;
                case 15: _DataRate = AdcAds1100.DataRate.DR_16SPS; break;
                default: _DataRate = AdcAds1100.DataRate.DR_8SPS; break;
            }
            ((AdcAds1100)_Sensor).ConfigureAdc(_DataRate, AdcAds1100.GainSetting.GS_1);
            return AppLayerError.Type.NoError;
        }

        public override AppLayerError.Type GetProductSerial(out ulong aSerial)
        {
            // This method always throws and never returns an error code.
            throw (new Exception("Ads1100VoltmeterProduct.GetProductSerial: the ADS1100 has no serial number."));
        }

        public override AppLayerError.Type GetProductArticleCode(out string aArticleCode)
        {
            // A fixed string; the chip is not queried.
            aArticleCode = "ADS1100";
            return AppLayerError.Type.NoError;
        }

        // measure thread
        protected override void MeasureThread(object aMeasureThreadData)
        {
            try
            {
                Stopwatch SWInterval = new Stopwatch();
                AppLayerError.Type rc = AppLayerError.Type.NoError;
                DateTime WhenMeasStartAbsolute;
                MeasValue aMeasValue;
                // The sequence number counts every cycle from zero, including cycles whose samples
                // carry an error code.
                ulong SeqNoOfSample = 0;
                // Keyed by channel index. It is cleared after every cycle, so Add never meets a
                // key that is already present.
                Dictionary<int, MeasSample> MeasSamples = new Dictionary<int, MeasSample>();
                List<int> ListOfEnabledMeasureChannels = GetListOfEnabledMeasureChannels();
                MeasEventData MeasData = new MeasEventData(ListOfEnabledMeasureChannels);
                MeasData.TimeStampFormat = TimeStampFormat;

                DateTimePrecise DTNow = new DateTimePrecise(10);

                Stopwatch SWMeasureDataEvent = new Stopwatch();
                SWMeasureDataEvent.Start();

                // The channel infos are collected only once here. The result code of
                // GetMeasureInfo is ignored, and a bad channel throws into the catch below.
                foreach (int Ch in ListOfEnabledMeasureChannels)
                {
                    MeasureInfo MeasInfo;
                    GetMeasureInfo(Ch, out MeasInfo);
                    // A clone is stored, so the event data does not share the object held in
                    // _MeasurementChannel.
                    MeasInfo.ProdMeasType = (ProdMeasType)_MeasurementChannel[Ch].Clone();
                    MeasData.SetMeasureChannelInfo(Ch, MeasInfo);
                }

                SWInterval.Start();

                // Relative stamps count from here, absolute ones from tick zero.
                if (TimeStampFormat == TimeInfoFormat.Relative)
                    WhenMeasStartAbsolute = DTNow.Now;
                else
                    WhenMeasStartAbsolute = new DateTime(0);

                while (!MeasureThreadStopRequested)
                {
                    // In Relative mode, this is the time since the base taken above. In Absolute
                    // mode, the base is tick zero, so the current timestamp is used as it is.
                    DateTime WhenMeasStart = new DateTime(DTNow.Now.Ticks - WhenMeasStartAbsolute.Ticks);

                    for (int i = 0; i < _MeasurementChannel.Length; i++)
                    {
                        if (_MeasurementChannel[i] != null)
                        {
                            // MeasureInternal creates a new value object on every call, so each
                            // stored sample holds its own object.
                            rc = MeasureInternal(((Ads1100VoltmeterProdMeasType)_MeasurementChannel[i]).ID, out aMeasValue);
                            MeasSamples.Add(i, new MeasSample(rc, aMeasValue));
                        }
                    }

                    // Samples collect in MeasData until the next event, and MeasSamples is emptied
                    // only after this Add.
                    MeasData.Add(SeqNoOfSample, WhenMeasStart, MeasSamples);
                    MeasSamples.Clear();
                    ++SeqNoOfSample;

                    // Events are sent at most once per MeasureDataEventIntervalMinMs, checked
                    // after each cycle. For example, with a 3000 ms interval and 1000 ms cycles,
                    // about three samples go into each event.
                    if (SWMeasureDataEvent.ElapsedMilliseconds >= MeasureDataEventIntervalMinMs)
                    {
                        if (MeasData.NoOfEntries != 0)
                        {
                            // A clone is sent, and MeasData is cleared only after the clone has
                            // been handed over, so no sample is lost or sent twice.
                            SendNewMeasureDataEvent((MeasEventData)MeasData.Clone());
                            MeasData.Clear();
                        }

                        // Reset followed by Start counts the next interval from now, not from the
                        // previous deadline.
                        SWMeasureDataEvent.Reset();
                        SWMeasureDataEvent.Start();
                    }

                    // The loop polls in 1 ms steps, so a stop request ends the wait within about a
                    // millisecond. A cycle that takes longer than the delay does not wait at all.
                    while (SWInterval.ElapsedMilliseconds < MeasureThreadLoopDelayMs && !MeasureThreadStopRequested)
                    {
                        Thread.Sleep(1);
                    }

                    // The stopwatch restarts at the end of the cycle, so the next cycle's
                    // measurement time counts toward the delay.
                    SWInterval.Reset();
                    SWInterval.Start();
                }
            }
            catch (Exception e)
            {
                // The thread ends on any exception. The message is shown from this worker thread,
                // and the exception is not rethrown.
                MessageBox.Show("Error: " + e.Message, "Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // The running flag is cleared on every exit, including the error path.
                _MeasureThreadRunning = false;
            }
        }

        /// <summary>
        /// Null is allowed. Any other value must be a MeasureThreadData or a subclass of it.
        /// </summary>
        protected override void CheckMeasurtThreadData(MeasureThreadData aMeasureThreadData)
        {
            if (aMeasureThreadData != null)
            {
                Type Typ = aMeasureThreadData.GetType();

                // The type must be exactly MeasureThreadData or derive from it.
                if (!Typ.IsSubclassOf(typeof(MeasureThreadData)) && Typ != typeof(MeasureThreadData))
                {
                    throw (new Exception("Ads1100VoltmeterProduct.CheckMeasurtThreadData: The measure thread data must be a MeasureThreadData object."));
                }
            }
        }

        /// <summary>
        /// AdcAds1100 throws when the bus transfer fails; that is returned as IowComError with a
        /// zero value.
        /// </summary>
        protected AppLayerError.Type MeasureInternal(Ads1100VoltmeterProdMeasID aMeasId, out MeasValue aMeasValue)
        {
            float Normalized;
            // The zero value is created before the read, so aMeasValue is never null, even when
            // IowComError is returned.
            aMeasValue = new MeasValLin(0.0f);
            try
            {
                Normalized = ((AdcAds1100)Sensor).MeasureNormalized();
            }
            catch (Exception)
            {
                // An unknown ID is returned here as IowComError, without throwing, whenever the
                // read fails. The default case below throws only after a successful read.
                return AppLayerError.Type.IowComError;
            }

            // For example, a normalized 0.5 gives 0.5, or 50 percent, or 0.5 × 3.3 = 1.65 V with
            // the default reference voltage.
            switch (aMeasId)
            {
                case Ads1100VoltmeterProdMeasID.VoltageNormalized:
                    ((MeasValLin)aMeasValue).Value = Normalized;
                    break;
                case Ads1100VoltmeterProdMeasID.VoltagePercent:
                    ((MeasValLin)aMeasValue).Value = Normalized * 100.0f;
                    break;
                case Ads1100VoltmeterProdMeasID.Voltage:
                    ((MeasValLin)aMeasValue).Value = Normalized * ReferenceVoltage;
                    break;
                default:
                    throw (new Exception("Ads1100VoltmeterProduct.MeasureInternal: unknown Ads1100VoltmeterProdMeasID enum value."));
            }
            return AppLayerError.Type.NoError;
        }
    }
}
