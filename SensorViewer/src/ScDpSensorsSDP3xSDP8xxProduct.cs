/*
 * Reads a differential pressure sensor through a sensor cable device object. Load creates the
 * device, registers the three quantities (FlowMeasLin, TempMeasLin, Custom) with scale factor 1
 * and default units, stops any running continuous measurement, forces the cable settings and finds
 * the sensor's I2C address. Scale factors, unit codes and macro settings are shared state that
 * GetMeasureInfo and the measure thread read, so set them before starting the thread.
 * MeasureThread resets the cable, starts a continuous measurement, drains the interlaced buffer in
 * passes, spreads timestamps evenly over received and lost samples, scales the values and sends
 * batched events at a throttled rate. ShutDown stops the thread before disposing the device.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Melmevan.SHDLC;
using Melmevan.SHDLC.SensorCable;

namespace SensorViewer
{
    /// <summary>
    /// Load must run before any other member, because it creates _Device and the scale and unit
    /// arrays that the accessors index.
    /// </summary>
    [System.ComponentModel.Description("Eris chip, connected to sensor cable)")]
    public class ScDpSensorsSDP3xSDP8xxProduct : SensorProductSensorCable
    {
        /// <summary>
        /// One read of the cable's interlaced buffer. Data holds rows of channel values in order
        /// (first, second, third, then the next row), and NbrOfLostValues counts dropped samples,
        /// each of which becomes one invalid row.
        /// </summary>
        private struct DataFrame
        {
            public Int16[] Data;
            public uint NbrOfLostValues;
        }

        /// <summary>
        /// Created in Load and set to null by ShutDown, so calls through it are valid only between
        /// the two.
        /// </summary>
        private SensorCableEris _Device = null;
        /// <summary>
        /// _ScaleFactor and _UnitCode are indexed by the numeric value of
        /// ScDpSensorsSDP3xSDP8xxProdMeasureID, so the three IDs must fall within 0 to 2.
        /// </summary>
        private int[] _ScaleFactor = null;
        private UnitCode[] _UnitCode = null;
        /// <summary>
        /// Read only when MeasureThread starts. A null _MacroArguments selects the command start,
        /// and anything else selects the parameter start.
        /// </summary>
        private UInt16 _MacroAddress = 0;
        private Byte[] _MacroArguments = null;

        public ScDpSensorsSDP3xSDP8xxProduct(IComHwShdlc aComHw, ComProtocolConfigShdlc aComProtocolConfig)
            : base(aComHw, aComProtocolConfig)
        {
        }

        public override void Load()
        {
            _Device = new SensorCableEris(ShdlcComHardware.GetShdlcConnection(), ShdlcComProtocolConfig.DeviceAddress); // device object for sensor cable

            // --- create a list of measurement quantities for all channels of the product type (don't change the order of the list during runtime)

            _PossibleMeasurements.Clear();

            // The position in this list is the channel number used by GetMeasureInfo(int): 0 is
            // FlowMeasLin, 1 is TempMeasLin and 2 is Custom.
            _PossibleMeasurements.Add(new ScDpSensorsSDP3xSDP8xxProdMeasType(ScDpSensorsSDP3xSDP8xxProdMeasureID.FlowMeasLin));
            _PossibleMeasurements.Add(new ScDpSensorsSDP3xSDP8xxProdMeasType(ScDpSensorsSDP3xSDP8xxProdMeasureID.TempMeasLin));
            _PossibleMeasurements.Add(new ScDpSensorsSDP3xSDP8xxProdMeasType(ScDpSensorsSDP3xSDP8xxProdMeasureID.Custom));

            // --- define the channel (list of measurements channels), which will be returned by a single measurement (trigger measure)

            _MeasurementChannel = new ProdMeasType[1];

            // Only FlowMeasLin is listed as the single-measurement channel, while the continuous
            // thread still reports all three quantities.
            _MeasurementChannel[0] = new ScDpSensorsSDP3xSDP8xxProdMeasType(ScDpSensorsSDP3xSDP8xxProdMeasureID.FlowMeasLin);

            // --- set up measurement information structures & set channel default parameters, if required

            // use default scale factor
            _ScaleFactor = new int[3];
            // A factor of 1 passes raw signed 16-bit readings through unchanged, because
            // MeasureAddValuesToEventData divides each reading by its factor.
            _ScaleFactor[(int)ScDpSensorsSDP3xSDP8xxProdMeasureID.FlowMeasLin] = 1;
            _ScaleFactor[(int)ScDpSensorsSDP3xSDP8xxProdMeasureID.TempMeasLin] = 1;
            _ScaleFactor[(int)ScDpSensorsSDP3xSDP8xxProdMeasureID.Custom] = 1;

            // set measurement quantity information
            _UnitCode = new UnitCode[3];
            // Only temperature carries a unit (degrees Celsius). The unit is only reported through
            // GetMeasureInfo and never changes the values themselves.
            _UnitCode[(int)ScDpSensorsSDP3xSDP8xxProdMeasureID.FlowMeasLin] = new UnitCode(Prefix.PrefixEnum.one, Unit.UnitEnum.none, TimeBase.TimeBaseEnum.none); ;
            _UnitCode[(int)ScDpSensorsSDP3xSDP8xxProdMeasureID.TempMeasLin] = new UnitCode(Prefix.PrefixEnum.one, Unit.UnitEnum.degreeC, TimeBase.TimeBaseEnum.none); ;
            _UnitCode[(int)ScDpSensorsSDP3xSDP8xxProdMeasureID.Custom] = new UnitCode(Prefix.PrefixEnum.one, Unit.UnitEnum.none, TimeBase.TimeBaseEnum.none); ;

            // --- initialize product

            // macro address
            _MacroAddress = 0;

            // check the sensor status & re/start continuous measurement
            ushort tMeasureInterval;

            // A measurement left running by an earlier session is stopped before the cable
            // settings are checked and changed. The returned interval is not used.
            if (_Device.IsContinuousMeasurementEnabled(out tMeasureInterval)) // check if measurement is running
            {
                _Device.StopContinuousMeasurement(); // stop old measurement
            }

            // Gives the cable 100 ms after the stop before the configuration reads below.
            Thread.Sleep(100);

            // check sensor cable configuration and override its settings, if required
            if (_Device.Sensor != SensorType.SDP3x) // force sensor type global setting "SDP3x"
            {
                // Each setting is written only when it differs from the required value, so a cable
                // that already matches gets no write commands.
                _Device.Sensor = SensorType.SDP3x;
            }

            if (_Device.VoltageSetting != SensorVoltage.Voltage33V) // force voltage to 3.3V
            {
                _Device.VoltageSetting = SensorVoltage.Voltage33V;
            }

            if (_Device.I2CDelay != 1) // force turnaround time to 1250ns (same as setting from the ViewerSdk)
            {
                _Device.I2CDelay = 1;
            }

            // get sensor I2C address
            if (GetSensorCableVersionInt() < 107) // version 1.7 or below use always address 0x40
            {
                // GetSensorCableVersionInt gives major*100+minor. Firmware 1.6 gives 106 and takes
                // this fixed-address branch, while 1.7 gives 107 and goes to the scan.
                _Device.SensorAddress = 0x40;
            }
            else
            {
                // sensor I2C bus scan
                byte[] tAddressList = _Device.ScanI2cAddress(I2cScanMode.StopAfterFirstAddress);

                // The scan stops at the first responding address, so with several devices on the
                // bus only the first one found is used. An empty result aborts Load with the
                // guidance text.
                if (tAddressList.Length == 0)
                {
                    throw new Exception("No sensor found with I2C bus scan (scanned address range: 8 to 119).\n\n"
                                                                                                    + "- Check the cable connection between the USB/RS485 cable and the sensor.\n"
                                                                                                    + "- Make sure the sensor's I2C address is within the scanned range. See your sensor's datasheet for further information.\n"
                                                                                                    + "- Make sure the correct sensor type has been selected.");
                }
                _Device.SensorAddress = tAddressList[0];
            }
        }

        public override void ShutDown()
        {
            // The measure thread reads through _Device, so the thread is stopped before the device
            // is disposed.
            if (MeasureThreadRunning)
            {
                StopMeasureThread();
            }

            _Device?.Dispose(); // dispose device object for sensor cable (null when Load failed before it was built)

            // After this, calls that go through _Device throw NullReferenceException instead of
            // reaching a disposed object.
            _Device = null;
        }

        // product type specific commands

        public void SetScaleFactor(ProdMeasType aMeasurement, int aScaleFactor)
        {
            // The measurement must match a registered entry via IsEqual before its ID is used as
            // an array index. Factors below 1 are rejected, which keeps the later divisions away
            // from zero.
            if (_PossibleMeasurements.Find(aMeasurement.IsEqual) == null)
            {
                throw new Exception("ScDpSensorsSDP3xSDP8xxProduct.SetScaleFactor: unknown measurement '" + aMeasurement + "'.");
            }
            if (aScaleFactor < 1)
            {
                throw new Exception("ScDpSensorsSDP3xSDP8xxProduct.SetScaleFactor: given scale factor is out of range (must be >= 1).");
            }
            // The ID of the cast measurement selects the slot. For example, a factor of 10 turns a
            // raw reading of 250 into 25.0.
            _ScaleFactor[(int)((ScDpSensorsSDP3xSDP8xxProdMeasType)aMeasurement).ID] = aScaleFactor;
        }

        public int GetScaleFactor(ProdMeasType aMeasurement)
        {
            if (_PossibleMeasurements.Find(aMeasurement.IsEqual) == null)
            {
                throw new Exception("ScDpSensorsSDP3xSDP8xxProduct.GetScaleFactor: unknown measurement '" + aMeasurement + "'.");
            }
            return (_ScaleFactor[(int)((ScDpSensorsSDP3xSDP8xxProdMeasType)aMeasurement).ID]);
        }

        /// <summary>
        /// Only the reported unit changes. Values already scaled by _ScaleFactor are not converted.
        /// </summary>
        public void SetUnitCode(ProdMeasType aMeasurement, UnitCode aUnitCode)
        {
            if (_PossibleMeasurements.Find(aMeasurement.IsEqual) == null)
            {
                throw new Exception("ScDpSensorsSDP3xSDP8xxProduct.SetUnitCode: unknown measurement '" + aMeasurement + "'.");
            }
            _UnitCode[(int)((ScDpSensorsSDP3xSDP8xxProdMeasType)aMeasurement).ID] = aUnitCode;
        }

        public UnitCode GetUnitCode(ProdMeasType aMeasurement)
        {
            if (_PossibleMeasurements.Find(aMeasurement.IsEqual) == null)
            {
                throw new Exception("ScDpSensorsSDP3xSDP8xxProduct.GetUnitCode: unknown measurement '" + aMeasurement + "'.");
            }
            return(_UnitCode[(int)((ScDpSensorsSDP3xSDP8xxProdMeasType)aMeasurement).ID]);
        }

        /// <summary>
        /// Arguments may be null, and that choice decides which start command MeasureThread sends.
        /// A running thread picks up changes only at its next start.
        /// </summary>
        public void SetMacroAddress(UInt16 aMacroAddress, Byte[] aMacroArguments)
        {
            _MacroAddress = aMacroAddress;
            _MacroArguments = aMacroArguments;
        }

        public UInt16 GetMacroAddress()
        {
            return(_MacroAddress);
        }

        public override AppLayerError.Type GetMeasureInfo(int aChannel, out MeasureInfo aMeasureInfo)
        {
            // The channel number indexes _PossibleMeasurements, so after Load only 0 to 2 are
            // valid.
            if ((aChannel < 0) || (aChannel >= _PossibleMeasurements.Count))
            {
                throw new Exception("ScDpSensorsSDP3xSDP8xxProduct.GetMeasureInfo: channel number is out of range.");
            }
            return (GetMeasureInfo(_PossibleMeasurements[aChannel], out aMeasureInfo));
        }

        public override AppLayerError.Type GetMeasureInfo(ProdMeasType aMeasurement, out MeasureInfo aMeasureInfo)
        {
            if (_PossibleMeasurements.Find(aMeasurement.IsEqual) == null)
            {
                throw new Exception("ScDpSensorsSDP3xSDP8xxProduct.GetMeasureInfo: unknown measurement '" + aMeasurement + "'.");
            }
            // set measurement information
            aMeasureInfo = new MeasureInfoLin();
            aMeasureInfo.ProdMeasType = aMeasurement;
            // The reported range is the signed 16-bit raw range divided by the current scale
            // factor. For example, factor 10 gives -3276.8 to 3276.7.
            aMeasureInfo.UnitCode = _UnitCode[(int)((ScDpSensorsSDP3xSDP8xxProdMeasType)aMeasurement).ID];
            ((MeasureInfoLin)aMeasureInfo).MinVal = ((float)short.MinValue / _ScaleFactor[(int)((ScDpSensorsSDP3xSDP8xxProdMeasType)aMeasurement).ID]);
            ((MeasureInfoLin)aMeasureInfo).MaxVal = ((float)short.MaxValue / _ScaleFactor[(int)((ScDpSensorsSDP3xSDP8xxProdMeasType)aMeasurement).ID]);

            return (AppLayerError.Type.NoError);
        }

        /// <summary>
        /// One sample as the measurement thread reads it: the macro runs in continuous mode until
        /// the first interlaced row (flow, temperature, custom) arrives, then it is stopped again.
        /// aChannel is 0, 1 or 2 like in GetMeasureInfo(int).
        /// </summary>
        public override AppLayerError.Type Measure(int aChannel, out MeasValue aMeasValue)
        {
            if ((aChannel < 0) || (aChannel >= _PossibleMeasurements.Count))
            {
                throw new Exception("ScDpSensorsSDP3xSDP8xxProduct.Measure: channel number is out of range.");
            }
            short[] lData = ReadInterlacedRow(_Device, _MacroAddress, _MacroArguments);
            aMeasValue = new MeasValLin((float)lData[aChannel] / _ScaleFactor[aChannel]);
            return AppLayerError.Type.NoError;
        }


        /// <summary>
        /// The values are signed 16-bit numbers; the resolution cannot be changed.
        /// </summary>
        public override List<int> GetPossibleResolutions(ProdMeasType aMeasureType)
        {
            return new List<int> { 16 };
        }


        public override AppLayerError.Type GetResolution(ProdMeasType aMeasureType, out int aResolution)
        {
            aResolution = 16;
            return AppLayerError.Type.NoError;
        }


        public override AppLayerError.Type SetResolution(ProdMeasType aMeasureType, int aResolution)
        {
            if (aResolution != 16)
            {
                throw new Exception("ScDpSensorsSDP3xSDP8xxProduct.SetResolution: resolution of " + aResolution + "bit is not possible with the measurement '" + aMeasureType + "'.");
            }
            return AppLayerError.Type.NoError;
        }


        public override AppLayerError.Type GetProductArticleCode(out String aArticleCode)
        {
            // Continuous measurement is stopped before the part name is read and is not restarted
            // afterwards, so calling this while the measure thread runs halts its data.
            _Device.StopContinuousMeasurement(); // sensor needs some time after the write command.

            string partName = _Device.SensorPartName;
            // The part name must be 24 hex characters (12 bytes). The first 8 characters are the
            // product code returned here, and the remaining 16 are the calibration code.
            if (partName.Length != 24)
            {
                throw new Exception("The GetProductArticleCode() function expects 12 bytes from the sensor as sensor part name (4 bytes product code and 8 bytes calibration code).");
            }
            aArticleCode = "0x" + partName.Substring(0, 8);

            return (AppLayerError.Type.NoError);
        }

        public override AppLayerError.Type GetProductSerial(out ulong aSerial)
        {
            // Always throws. Callers get the calibration code from GetCalibCode instead.
            throw new Exception("ScErisProduct.GetProductSerial: Eris has a calibration code instead of a serial number. User GetCalibCode().");
        }

        public string GetCalibCode()
        {
            _Device.StopContinuousMeasurement(); // sensor needs some time after the write command.

            string partName = _Device.SensorPartName;
            if (partName.Length != 24)
            {
                throw new Exception("The GetCalibCode() function expects 12 bytes from the sensor as sensor part name (4 bytes product code and 8 bytes calibration code).");
            }
            // Characters 8 to 23 of the part name form the 8-byte calibration code, returned with
            // a 0x prefix.
            return "0x" + partName.Substring(8, 16);
        }

        public string GetSensorCableVersion()
        {
            DeviceVersion tSensorCableVersion = _Device.Version;

            // Debug firmware gets a suffix so it can be told apart from a release with the same
            // major and minor numbers.
            if (tSensorCableVersion.FwDebugState)
            {
                return (tSensorCableVersion.FwMajor + "." + tSensorCableVersion.FwMinor + " (Debug State)");
            }
            else
            {
                return (tSensorCableVersion.FwMajor + "." + tSensorCableVersion.FwMinor);
            }
        }

        public int GetSensorCableVersionInt()
        {
            DeviceVersion tSensorCableVersion = _Device.Version;
            // Packs the version as major*100+minor. For example, 1.7 becomes 107, which is the
            // form Load compares against.
            return (tSensorCableVersion.FwMajor * 100 + tSensorCableVersion.FwMinor);
        }

        public int GetSensorI2cAddress()
        {
            return (_Device.SensorAddress);
        }

        /// <summary>
        /// Exposes the device object itself, which is null before Load and after ShutDown.
        /// </summary>
        public SensorCableEris SensorCable
        {
            get
            {
                return _Device;
            }
        }

        protected override void MeasureThread(Object aMeasureThreadData)
        {
            bool tStopEventSent = false;
            try
            {
                // Every timestamp comes from this clock. Each loop pass takes one reading of it as
                // the end of the interval covered by that pass's frames.
                DateTimePrecise tHpStopwatch = new DateTimePrecise(10);

                DateTime tLastSampleTime;
                DateTime tNewSampleTime;

                MeasEventData tEventData;
                MeasureInfo tMeasureInfo;

                // Sample number for the whole run. It is passed into and returned by
                // MeasureAddValuesToEventData, so numbering continues across passes and counts
                // lost samples too.
                UInt64 tSampleCnt = 0;

                //start a new measurement and send the results to MeasureDataEvent using a loop
                Stopwatch tElapsedTime = new Stopwatch();

                DateTime tTimeZero;

                // Setup failures stop the measurement, flag the thread to stop and notify
                // listeners before the exception is rethrown to the outer handler.
                try
                {
                    // prepare MeasurementEvent structure
                    tEventData = new MeasEventData(new List<int> { (int)ScDpSensorsSDP3xSDP8xxProdMeasureID.FlowMeasLin, 
                                                                   (int)ScDpSensorsSDP3xSDP8xxProdMeasureID.TempMeasLin,
                                                                   (int)ScDpSensorsSDP3xSDP8xxProdMeasureID.Custom });
                    tEventData.TimeStampFormat = TimeStampFormat;

                    // Channel infos are captured once at start, so unit changes during a run do
                    // not reach the event metadata. Value scaling, however, reads _ScaleFactor on
                    // every pass.
                    GetMeasureInfo(new ScDpSensorsSDP3xSDP8xxProdMeasType(ScDpSensorsSDP3xSDP8xxProdMeasureID.FlowMeasLin), out tMeasureInfo);
                    tEventData.SetMeasureChannelInfo((int)ScDpSensorsSDP3xSDP8xxProdMeasureID.FlowMeasLin, tMeasureInfo);
                    GetMeasureInfo(new ScDpSensorsSDP3xSDP8xxProdMeasType(ScDpSensorsSDP3xSDP8xxProdMeasureID.TempMeasLin), out tMeasureInfo);
                    tEventData.SetMeasureChannelInfo((int)ScDpSensorsSDP3xSDP8xxProdMeasureID.TempMeasLin, tMeasureInfo);
                    GetMeasureInfo(new ScDpSensorsSDP3xSDP8xxProdMeasType(ScDpSensorsSDP3xSDP8xxProdMeasureID.Custom), out tMeasureInfo);
                    tEventData.SetMeasureChannelInfo((int)ScDpSensorsSDP3xSDP8xxProdMeasureID.Custom, tMeasureInfo);

                    // start a new continuous mode
                    _Device.Reset();
                    // After Reset the cable gets 100 ms before the stop command, so the start
                    // below begins from an idle cable.
                    Thread.Sleep(100);
                    _Device.StopContinuousMeasurement();

                    if (_MacroArguments == null)
                    {
                        // MeasureThreadLoopDelayMs is passed as the first argument.
                        // Convert.ToUInt16 throws OverflowException outside 0 to 65535, which ends
                        // setup through the catch below.
                        _Device.StartContMeasurementWithCommand(Convert.ToUInt16(MeasureThreadLoopDelayMs), _MacroAddress);
                    }
                    else
                    {
                        _Device.StartContMeasurementWithParameter(Convert.ToUInt16(MeasureThreadLoopDelayMs), _MacroAddress, _MacroArguments);
                    }

                    // calculate "StartTimeOffset"
                    tTimeZero = (TimeStampFormat != TimeInfoFormat.Relative ? new DateTime(0) : tHpStopwatch.Now); // define base for possibly calculation of relative timestamps
                    // With relative timestamps, tTimeZero is now and the first interval starts
                    // near zero. Otherwise tTimeZero is tick 0 and the differences equal absolute
                    // clock times.
                    var tTimeToFristMeasureValue = tHpStopwatch.Now - tTimeZero;
                    tLastSampleTime = new DateTime(tTimeToFristMeasureValue.Ticks);

                    // The throttle timer starts only after the measurement has started
                    // successfully.
                    tElapsedTime.Start();
                }
                catch (Exception e)
                {
                    _Device.StopContinuousMeasurement(); // stop measurement, if it was interrupted while starting it
                    MeasureThreadStopRequested = true;
                    SendAfterMeasureThreadStopedEvent();
                    tStopEventSent = true;

                    Application.DoEvents();
                    throw (e);                
                }

                while (!MeasureThreadStopRequested)
                {
                    // Each pass keeps reading while the cable reports more values waiting, up to
                    // 10 reads. A backlog is caught up in bounded chunks, and one timestamp covers
                    // the whole pass.
                    List<DataFrame> tAllCachedFrames = new List<DataFrame>();
                    DataFrame tFrame;
                    ushort tNumberOfReadableValuesFollowUp;
                    ushort tNumberOfChannels;

                    int tCachedReads = 0;   // number of cached reads
                    do
                    {
                        tFrame = new DataFrame();
                        // Returns interlaced values and, through the out parameters, the lost
                        // count, how many values remain readable and the channel count. Only the
                        // channel count from the last read is passed on.
                        tFrame.Data = _Device.GetInterlacedBufferSigned(out tFrame.NbrOfLostValues, out tNumberOfReadableValuesFollowUp, out tNumberOfChannels);
                        tAllCachedFrames.Add(tFrame);
                        tCachedReads += 1;

                    } while (tNumberOfReadableValuesFollowUp > 0 && tCachedReads < 10); // break condition

                    // This pass's samples are spread evenly between the previous pass's end time
                    // and now.
                    var tTimeSinceFristMeasureValue = tHpStopwatch.Now - tTimeZero;
                    tNewSampleTime = new DateTime(tTimeSinceFristMeasureValue.Ticks);
                    
                    tSampleCnt = MeasureAddValuesToEventData(tSampleCnt, tAllCachedFrames, tNumberOfChannels, tLastSampleTime, tNewSampleTime, tEventData);

                    // poll for new samples continously but throttle the results being send back to the application
                    if (tElapsedTime.ElapsedMilliseconds >= MeasureDataEventIntervalMinMs)
                    {
                        // Rows accumulate in tEventData between events. Once
                        // MeasureDataEventIntervalMinMs has passed, a clone is sent and the
                        // original cleared, so the receiver keeps its copy while the thread
                        // refills. The timer restarts even when nothing was sent.
                        if (tEventData.NoOfEntries > 0)
                        {
                            SendNewMeasureDataEvent((MeasEventData)tEventData.Clone());
                            tEventData.Clear();
                        }
                        tElapsedTime.Reset();
                        tElapsedTime.Start();
                    }
                    // The end of this pass becomes the start of the next, so the intervals of
                    // consecutive passes do not overlap.
                    tLastSampleTime = tNewSampleTime;
                }

            }
            catch (Exception e)
            {
                // Any failure in setup or in the loop ends the thread with a message box. DoEvents
                // lets pending window messages run around the stop notification.
                MessageBox.Show("Error: " + e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.DoEvents();
                if (!tStopEventSent)
                {
                    SendAfterMeasureThreadStopedEvent();
                }
                Application.DoEvents();
            }
            finally
            {
                // Runs on every exit, including a normal stop request, so the cable is told to
                // stop whenever the thread ends. The running flag is cleared last.
                _Device.StopContinuousMeasurement();
                Thread.Sleep(100);
                _MeasureThreadRunning = false;
            }
        }

        /// <summary>
        /// Accepts null or an object whose type is MeasureThreadData or derived from it.
        /// MeasureThread does not use its argument.
        /// </summary>
        protected override void CheckMeasurtThreadData(MeasureThreadData aMeasureThreadData)
        {
            if (aMeasureThreadData != null)
            {
                Type tMeasureThreadDataType = aMeasureThreadData.GetType();

                if ((!tMeasureThreadDataType.IsSubclassOf(typeof(MeasureThreadData))) && (tMeasureThreadDataType != typeof(MeasureThreadData)))
                {
                    throw new Exception("ScDpSensorsSDP3xSDP8xxProduct.CheckMeasurtThreadData: The measure thread data must be a MeasureThreadData object.");
                }
            }
        }
        #region support functions

        /// <summary>
        /// Turns one pass of frames into event rows and returns the next sample number. For
        /// example, a 100 ms interval with one frame of 2 lost and 18 received rows (54 values)
        /// gives 20 steps of 5 ms: NaN rows at +5 and +10 ms, then readings from +15 to +100 ms,
        /// ending exactly at aStopTime.
        /// </summary>
        private UInt64 MeasureAddValuesToEventData(UInt64 aSampleCnt, List<DataFrame> aValues, UInt16 aNbrOfChannels, DateTime aStartTime, DateTime aStopTime, MeasEventData aEventData)
        {
            if (aValues.Count == 0)
            {
                return (aSampleCnt);
            }
            // An empty list or an empty first frame returns aSampleCnt unchanged, even if lost
            // values were reported. Passing this check guarantees at least one row, so the
            // division below never divides by zero.
            if (aValues[0].Data.Length == 0)
            {
                return (aSampleCnt);
            }
            // Rows are built from exactly three values at offsets 0, 1 and 2, so any other channel
            // count is rejected.
            if (aNbrOfChannels != 3)
            {
                throw new Exception("ScDpSensorsSDP3xSDP8xxProduct.MeasureAddValuesToEventData: This function works only with all 3 output buffers enabled.");
            }

            long tValuesReceived = 0;
            UInt64 tCurrentSampleCnt = aSampleCnt;
            DateTime tCurrentSampleTime = aStartTime;

            // sum up total data frames 
            foreach (DataFrame frame in aValues)
            {
                // Frames must hold whole rows. A length of 7 with 3 channels throws before
                // anything is added.
                if ((frame.Data.Length % aNbrOfChannels) != 0)
                {
                    throw new Exception("ScErisProduct.MeasureAddValuesToEventData: number of channels does not match with buffer data (array length % number of channels != 0).");
                }
                // Lost and received rows both count, because each gets its own time slot.
                tValuesReceived += frame.NbrOfLostValues + frame.Data.Length / aNbrOfChannels;
            }

            // extract the interval of the measured values and write them into the evnetData array
            TimeSpan tTimeIncrementBetweenSamples = TimeSpan.FromTicks((aStopTime - aStartTime).Ticks / tValuesReceived);

            foreach (DataFrame frame in aValues)
            {
                // add invalid samples for lost samples
                for (int i = 0; i < (int)frame.NbrOfLostValues; i++)
                {
                    // Lost rows get NaN in all three channels but keep the NoError status, so they
                    // still take a time slot and a sample number.
                    tCurrentSampleTime += tTimeIncrementBetweenSamples;
                    aEventData.Add(tCurrentSampleCnt, tCurrentSampleTime,
                                   new Dictionary<int, MeasSample> {
                                      { (int)ScDpSensorsSDP3xSDP8xxProdMeasureID.FlowMeasLin, new MeasSample(AppLayerError.Type.NoError, new MeasValLin(float.NaN))},
                                      { (int)ScDpSensorsSDP3xSDP8xxProdMeasureID.TempMeasLin, new MeasSample(AppLayerError.Type.NoError, new MeasValLin(float.NaN))},
                                      { (int)ScDpSensorsSDP3xSDP8xxProdMeasureID.Custom, new MeasSample(AppLayerError.Type.NoError, new MeasValLin(float.NaN))} } );
                    tCurrentSampleCnt++;
                }
                // add received samples
                for (int i = 0; i < frame.Data.Length / aNbrOfChannels; i++)
                {
                    tCurrentSampleTime += tTimeIncrementBetweenSamples;
                    // Row i uses Data[3i], Data[3i+1] and Data[3i+2] for the three quantities,
                    // each divided as float by its current factor. For example, raw 2500 with
                    // factor 100 gives 25.0.
                    aEventData.Add(tCurrentSampleCnt, tCurrentSampleTime,
                                   new Dictionary<int, MeasSample> {
                                        { (int)ScDpSensorsSDP3xSDP8xxProdMeasureID.FlowMeasLin, new MeasSample(AppLayerError.Type.NoError, new MeasValLin((float)frame.Data[i * aNbrOfChannels + 0] / (float)_ScaleFactor[((int)ScDpSensorsSDP3xSDP8xxProdMeasureID.FlowMeasLin)]))},
                                        { (int)ScDpSensorsSDP3xSDP8xxProdMeasureID.TempMeasLin, new MeasSample(AppLayerError.Type.NoError, new MeasValLin((float)frame.Data[i * aNbrOfChannels + 1] / (float)_ScaleFactor[((int)ScDpSensorsSDP3xSDP8xxProdMeasureID.TempMeasLin)]))},
                                        { (int)ScDpSensorsSDP3xSDP8xxProdMeasureID.Custom, new MeasSample(AppLayerError.Type.NoError, new MeasValLin((float)frame.Data[i * aNbrOfChannels + 2] / (float)_ScaleFactor[((int)ScDpSensorsSDP3xSDP8xxProdMeasureID.Custom)]))}
                                    });
                    tCurrentSampleCnt++;
                }
            }
            // The caller feeds this back in as aSampleCnt on the next pass.
            return tCurrentSampleCnt;
        }

        #endregion
    }
}
