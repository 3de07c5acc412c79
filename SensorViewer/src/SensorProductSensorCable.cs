/*
 * Declares an abstract base, so cable-attached products get their hardware link and protocol
 * settings only through the one constructor, which forwards them to SensorProductShdlc. It also
 * holds the continuous measurement thread the single-channel cable flow sensors share and the
 * single interlaced read of the SF06 and SDP products.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Melmevan.SHDLC.SensorCable;

namespace SensorViewer
{
    /// <summary>
    /// Being abstract, it can only be created as a subclass, and that subclass must call the
    /// constructor below.
    /// </summary>
    public abstract class SensorProductSensorCable : SensorProductShdlc
    {
        #region Constructors

        /// <summary>
        /// The body adds no checks or state, so whatever the base does with null or invalid
        /// arguments is all that happens.
        /// </summary>
        public SensorProductSensorCable(IComHwShdlc aComHw, ComProtocolConfigShdlc aComProtocolConfig) : base(aComHw, aComProtocolConfig)
        {
        }


        #endregion Constructors

        #region Measure thread

        /// <summary>
        /// The measurement thread of the single-channel cable flow sensors: runs the cable's
        /// continuous measurement of channel 0 and spreads the values of each buffer read evenly
        /// over the time since the previous read. aConfigure sets the cable up for the
        /// measurement, aToMeasValue converts a raw value.
        /// </summary>
        protected void RunContinuousMeasurement(SensorCableFlowSensor aDevice, Action<ProdMeasType> aConfigure, Func<ProdMeasType, UInt16, MeasValue> aToMeasValue)
        {
            DateTimePrecise lTimePrecise = new DateTimePrecise(10);
            DateTime lReferenceTime, lStartTime, lStopTime;
            MeasEventData lEventData;
            MeasureInfo lInfo;
            UInt64 lSampleCnt = 0;
            bool lStopEventSent = false;
            System.Diagnostics.Stopwatch lEvntInterval = new System.Diagnostics.Stopwatch();

            try
            {
                try
                {
                    lEventData = new MeasEventData(new List<int> { 0 });
                    lEventData.TimeStampFormat = TimeStampFormat;
                    GetMeasureInfo(0, out lInfo);
                    lEventData.SetMeasureChannelInfo(0, lInfo);

                    aConfigure(_MeasurementChannel[0]);
                    aDevice.StartContinuousMeasurement(Convert.ToUInt16(MeasureThreadLoopDelayMs));

                    // In Absolute format the reference is tick zero, so timestamps are clock
                    // values; otherwise they count from the moment measurement started.
                    if (TimeStampFormat == TimeInfoFormat.Absolute)
                    {
                        lReferenceTime = new DateTime(0);
                    }
                    else
                    {
                        lReferenceTime = lTimePrecise.Now;
                    }
                    lStartTime = new DateTime((lTimePrecise.Now - lReferenceTime).Ticks);
                    lEvntInterval.Start();
                }
                catch (System.Exception)
                {
                    aDevice.StopContinuousMeasurement();
                    MeasureThreadStopRequested = true;
                    SendAfterMeasureThreadStopedEvent();
                    lStopEventSent = true;
                    Application.DoEvents();
                    throw;
                }

                while (MeasureThreadStopRequested == false)
                {
                    UInt16[] lValues = aDevice.GetContinuousMeasurementsUnsigned();
                    lStopTime = new DateTime((lTimePrecise.Now - lReferenceTime).Ticks);

                    // The values of one read are spread evenly from the previous read to now, the
                    // last one landing on lStopTime.
                    for (int i = 0; i < lValues.Length; i++)
                    {
                        DateTime lTime = new DateTime(lStartTime.Ticks + (lStopTime - lStartTime).Ticks * (i + 1) / lValues.Length);
                        lEventData.Add(lSampleCnt, lTime, new Dictionary<int, MeasSample> {
                            { 0, new MeasSample(AppLayerError.Type.NoError, aToMeasValue(_MeasurementChannel[0], lValues[i])) }
                        });
                        lSampleCnt++;
                    }

                    if (lEvntInterval.ElapsedMilliseconds >= MeasureDataEventIntervalMinMs)
                    {
                        if (lEventData.NoOfEntries != 0)
                        {
                            SendNewMeasureDataEvent((MeasEventData)lEventData.Clone());
                            lEventData.Clear();
                        }
                        lEvntInterval.Reset();
                        lEvntInterval.Start();
                    }

                    lStartTime = lStopTime;
                    System.Threading.Thread.Sleep(10);
                }
            }
            catch (System.Exception lException)
            {
                MessageBox.Show("Error: " + lException.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.DoEvents();
                if (!lStopEventSent)
                {
                    SendAfterMeasureThreadStopedEvent();
                }
                Application.DoEvents();
            }
            finally
            {
                aDevice.StopContinuousMeasurement();
                _MeasureThreadRunning = false;
            }
        }


        /// <summary>
        /// The check of the products that run RunContinuousMeasurement; the others override it.
        /// </summary>
        protected override void CheckMeasurtThreadData(MeasureThreadData aMeasureThreadData)
        {
            if (aMeasureThreadData != null)
            {
                var lMeasureDataType = aMeasureThreadData.GetType();
                if ((lMeasureDataType.IsSubclassOf(typeof(MeasureThreadData)) == false) && (lMeasureDataType != typeof(MeasureThreadData)))
                {
                    throw new System.Exception("SensorProductSensorCable.CheckMeasurtThreadData: The measure thread data must be a MeasureThreadData object.");
                }
            }
        }
        /// <summary>
        /// One interlaced row (flow, temperature, custom) as the measurement thread reads it: the
        /// macro runs in continuous mode until the first row arrives, then it is stopped again.
        /// </summary>
        protected short[] ReadInterlacedRow(SensorCableFlowSensor aDevice, UInt16 aMacroAddress, Byte[] aMacroArguments)
        {
            aDevice.StopContinuousMeasurement();
            aDevice.ClearBuffer();
            if (aMacroArguments == null)
            {
                aDevice.StartContMeasurementWithCommand(Convert.ToUInt16(MeasureThreadLoopDelayMs), aMacroAddress);
            }
            else
            {
                aDevice.StartContMeasurementWithParameter(Convert.ToUInt16(MeasureThreadLoopDelayMs), aMacroAddress, aMacroArguments);
            }
            try
            {
                DateTime lTimeout = DateTime.Now.AddMilliseconds(MeasureThreadLoopDelayMs + 1000);
                uint lLost;
                ushort lRemaining, lChannels;
                short[] lData = aDevice.GetInterlacedBufferSigned(out lLost, out lRemaining, out lChannels);
                while (lData.Length < 3)
                {
                    if (DateTime.Now > lTimeout)
                    {
                        throw new TimeoutException(GetType().Name + ".Measure: no measurement from the sensor cable.");
                    }
                    System.Threading.Thread.Sleep(10);
                    lData = aDevice.GetInterlacedBufferSigned(out lLost, out lRemaining, out lChannels);
                }
                return lData;
            }
            finally
            {
                aDevice.StopContinuousMeasurement();
            }
        }
        #endregion
    }
}
