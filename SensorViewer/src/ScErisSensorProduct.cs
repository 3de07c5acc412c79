/*
 * Connects to a sensor cable, sets it up for one sensor on the I2C bus and turns its three-channel
 * continuous measurement buffer into scaled, time-stamped samples for the application. Load() must
 * run first, because it creates the device object and the per-channel scale, offset and unit
 * arrays that every other member reads. The setters change these arrays and the macro settings,
 * which take effect the next time the measurement thread starts. MeasureThread starts the cable's
 * continuous measurement and repeatedly drains its buffer through MeasureAddValuesToEventData,
 * which spreads timestamps evenly and fills gaps with NaN. ShutDown stops the thread before it
 * releases the device.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;
using Melmevan.SHDLC;
using Melmevan.SHDLC.SensorCable;

namespace SensorViewer
{
    [Description("Eris chip, connected to sensor cable)")]
    public class ScErisSensorProduct : SensorProductSensorCable
    {
        #region Instance variables

        /// <summary>
        /// Created in Load() and set to null in ShutDown(); any member that uses it before Load()
        /// or after ShutDown() fails on a null reference.
        /// </summary>
        private SensorCableEris mDevice;
        /// <summary>
        /// Divisor per channel, indexed by the measurement ID cast to int. Load() sets every entry
        /// to 1 and SetScaleFactor rejects values below 1, so the divisions in GetMeasureInfo and
        /// in sample scaling never divide by zero.
        /// </summary>
        private int[] mScaleFactor;
        /// <summary>
        /// Raw count subtracted from each sample before dividing by the scale factor, indexed like
        /// mScaleFactor.
        /// </summary>
        private int[] mOffset;
        private UnitCode[] mUnitCodes;
        /// <summary>
        /// Macro address passed to the cable when the measurement thread starts continuous
        /// measurement; Load() resets it to 0.
        /// </summary>
        private UInt16 mMacroAddress;
        /// <summary>
        /// Left null unless SetMacroAddress supplies arguments; null makes the thread start with
        /// the command-only call, and non-null makes it use the call that takes parameters.
        /// </summary>
        private Byte[] mMacroArguments;
        #endregion

        #region Constructors

        public ScErisSensorProduct(IComHwShdlc aComHw, ComProtocolConfigShdlc aComProtocolConfig)
            : base(aComHw, aComProtocolConfig)
        {
            //nothing to do
        }
        #endregion

        #region SensorProduct functions

        /// <summary>
        /// Opens the device.
        /// </summary>
        public override void Load()
        {
            // Builds a new device object from the shared SHDLC connection and address, so calling
            // Load() again replaces the previous one without disposing it.
            mDevice = new SensorCableEris(ShdlcComHardware.GetShdlcConnection(), ShdlcComProtocolConfig.DeviceAddress);

            //Generate the list of possible measurements.
            _PossibleMeasurements.Clear();
            // The order of this list sets the channel numbers that GetMeasureInfo(int) accepts: 0
            // is FlowMeasLin, 1 is TempMeasLin and 2 is Custom.
            _PossibleMeasurements.Add(new ScErisProdMeasType(ScErisProdMeasureID.FlowMeasLin));
            _PossibleMeasurements.Add(new ScErisProdMeasType(ScErisProdMeasureID.TempMeasLin));
            _PossibleMeasurements.Add(new ScErisProdMeasType(ScErisProdMeasureID.Custom));
            _MeasurementChannel = new ProdMeasType[1];
            _MeasurementChannel[0] = new ScErisProdMeasType(ScErisProdMeasureID.FlowMeasLin);

            //Set the scale factors
            mScaleFactor = new int[3];
            // The three arrays below are indexed by each ID cast to int, so each ID must fall in 0
            // to 2.
            mScaleFactor[(int)ScErisProdMeasureID.FlowMeasLin] = 1;
            mScaleFactor[(int)ScErisProdMeasureID.TempMeasLin] = 1;
            mScaleFactor[(int)ScErisProdMeasureID.Custom] = 1;

            //Set the offsets
            mOffset = new int[3];
            mOffset[(int)ScErisProdMeasureID.FlowMeasLin] = 0;
            mOffset[(int)ScErisProdMeasureID.TempMeasLin] = 0;
            mOffset[(int)ScErisProdMeasureID.Custom] = 0;

            //Set the unit codes
            mUnitCodes = new UnitCode[3];
            mUnitCodes[(int)ScErisProdMeasureID.FlowMeasLin] = new UnitCode(Prefix.PrefixEnum.one, Unit.UnitEnum.none, TimeBase.TimeBaseEnum.none);
            mUnitCodes[(int)ScErisProdMeasureID.TempMeasLin] = new UnitCode(Prefix.PrefixEnum.one, Unit.UnitEnum.degreeC, TimeBase.TimeBaseEnum.none);
            mUnitCodes[(int)ScErisProdMeasureID.Custom] = new UnitCode(Prefix.PrefixEnum.one, Unit.UnitEnum.none, TimeBase.TimeBaseEnum.none);

            //Default macro address
            mMacroAddress = 0;

            // The product type that this call returns is not used afterwards.
            UInt16 lProductType;
            // Stops a measurement still running on the cable, for example from an earlier session,
            // before its settings are changed.
            if (mDevice.IsContinuousMeasurementEnabled(out lProductType))
            {
                mDevice.StopContinuousMeasurement();
            }

            System.Threading.Thread.Sleep(100);    //Give the measurement thread a little while to stop

            // Writes the sensor type, voltage and I2C delay only when they differ from what the
            // cable reports, so each setting costs one read and at most one write.
            if (mDevice.Sensor != SensorType.SHT35)
            {
                mDevice.Sensor = SensorType.SHT35;
            }

            if (mDevice.VoltageSetting != SensorVoltage.V3_3)
            {
                mDevice.VoltageSetting = SensorVoltage.V3_3;
            }

            if (mDevice.I2CDelay != 1)
            {
                mDevice.I2CDelay = 1;
            }

            //In newer versions of the sensor cable firmware, there is an I2C scan function.
            // Before that, we just use the default I2C address.
            if (GetSensorCableVersionInt() < 107)
            {
                mDevice.SensorAddress = 0x40;
            }
            else
            {
                // When several devices answer the scan, the first address in the returned list is
                // used.
                Byte[] lI2cAddrList = mDevice.ScanI2cAddress(I2cScanMode.Range08to119);
                if (lI2cAddrList.Length == 0)
                {
                    throw new System.Exception("No sensor found with I2C bus scan (scanned address range: 8 to 119).\n\n- Check the cable connection between the USB/RS485 " +
                        "cable and the sensor.\n- Make sure the sensor's I2C address is within the scanned range. See your sensor's datasheet for further information." +
                        "\n- Make sure the correct sensor type has been selected.");
                }
                mDevice.SensorAddress = lI2cAddrList[0];
            }
        }


        /// <summary>
        /// Shut down the device.
        /// </summary>
        public override void ShutDown()
        {
            // Stops the thread before the device is disposed, because the thread reads from
            // mDevice on every pass.
            if (MeasureThreadRunning)
            {
                StopMeasureThread();
            }

            mDevice?.Dispose();   // null when Load failed before the device was built
            mDevice = null;
        }


        // --- Eris specific ---


        /// <summary>
        /// Set the scale factor of a measurement.
        /// </summary>
        /// <param name="aMeasurement">Measurement type.</param>
        /// <param name="aScaleFactor">Scale factor.</param>
        public void SetScaleFactor(ProdMeasType aMeasurement, int aScaleFactor)
        {
            // Find with the IsEqual predicate returns null when no listed measurement matches, so
            // only the three types registered in Load() are accepted.
            if (_PossibleMeasurements.Find(aMeasurement.IsEqual) == null)
            {
                throw new System.Exception("ScErisSensorProduct.SetScaleFactor: unknown measurement '" + aMeasurement + "'.");
            }
            // Values below 1 are rejected, so the division by this factor never sees zero and
            // never flips the sign.
            if (aScaleFactor < 1)
            {
                throw new System.Exception("ScErisSensorProduct.SetScaleFactor: given scale factor is out of range (must be >= 1).");
            }
            // Changes take effect on later samples at once, because the measurement thread reads
            // this array on each pass, but the Min/Max channel info of a running thread stays as
            // it was at thread start.
            mScaleFactor[(int)((ScErisProdMeasType)aMeasurement).ID] = aScaleFactor;
        }


        /// <summary>
        /// Get the scale factor of a measurement.
        /// </summary>
        /// <param name="aMeasurement">Measurement type.</param>
        /// <returns>Scale factor.</returns>
        public int GetScaleFactor(ProdMeasType aMeasurement)
        {
            if (_PossibleMeasurements.Find(aMeasurement.IsEqual) == null)
            {
                throw new System.Exception("ScErisSensorProduct.GetScaleFactor: unknown measurement '" + aMeasurement + "'.");
            }
            return mScaleFactor[(int)((ScErisProdMeasType)aMeasurement).ID];
        }


        /// <summary>
        /// Set the offset of a measurement.
        /// </summary>
        /// <param name="aMeasurement">Measurement type.</param>
        /// <param name="aOffset">Offset of the measurement.</param>
        public void SetOffset(ProdMeasType aMeasurement, int aOffset)
        {
            if (_PossibleMeasurements.Find(aMeasurement.IsEqual) == null)
            {
                throw new System.Exception("ScErisSensorProduct.SetOffset: unknown measurement '" + aMeasurement + "'.");
            }
            // Offsets have no range check, and a negative offset shifts the reported values
            // upward.
            mOffset[(int)((ScErisProdMeasType)aMeasurement).ID] = aOffset;
        }


        /// <summary>
        /// Get the offset of a measurement.
        /// </summary>
        /// <param name="aMeasurement">Measurement type.</param>
        /// <returns>Offset of the measurement.</returns>
        public int GetOffset(ProdMeasType aMeasurement)
        {
            if (_PossibleMeasurements.Find(aMeasurement.IsEqual) == null)
            {
                throw new System.Exception("ScErisSensorProduct.GetOffset: unknown measurement '" + aMeasurement + "'.");
            }
            return mOffset[(int)((ScErisProdMeasType)aMeasurement).ID];
        }


        /// <summary>
        /// Set the unit of a measurement.
        /// </summary>
        /// <param name="aMeasurement">Measurement type.</param>
        /// <param name="aUnitCode">Unit code.</param>
        public void SetUnitCode(ProdMeasType aMeasurement, UnitCode aUnitCode)
        {
            if (_PossibleMeasurements.Find(aMeasurement.IsEqual) == null)
            {
                throw new System.Exception("ScErisSensorProduct.SetUnitCode: unknown measurement '" + aMeasurement + "'.");
            }
            mUnitCodes[(int)((ScErisProdMeasType)aMeasurement).ID] = aUnitCode;
        }


        /// <summary>
        /// Get the unit of a measurement.
        /// </summary>
        /// <param name="aMeasurement">Measurement type.</param>
        /// <returns>Unit code of the measurement.</returns>
        public UnitCode GetUnitCode(ProdMeasType aMeasurement)
        {
            if (_PossibleMeasurements.Find(aMeasurement.IsEqual) == null)
            {
                throw new System.Exception("ScErisSensorProduct.GetUnitCode: unknown measurement '" + aMeasurement + "'.");
            }
            return mUnitCodes[(int)((ScErisProdMeasType)aMeasurement).ID];
        }


        /// <summary>
        /// Set the measure address and arguments of the continous measurement.
        /// </summary>
        /// <param name="aMacroAddress">Macro address.</param>
        /// <param name="aMacroArguments">Macro arguments.</param>
        public void SetMacroAddress(UInt16 aMacroAddress, Byte[] aMacroArguments)
        {
                // Passing null for the arguments selects the command-only start the next time the
                // measurement thread starts; the new values are used only then.
                mMacroAddress = aMacroAddress;
                mMacroArguments = aMacroArguments;
        }


        /// <summary>
        /// Get the measure address of the continous measurement.
        /// </summary>
        public UInt16 GetMacroAddress()
        {
            return mMacroAddress;
        }

        /// <summary>
        /// Get the measurement information for a given measurement.
        /// </summary>
        /// <param name="aChannel">A measurement channel.</param>
        /// <param name="aMeasureInfo">Measurement information of the given channel.</param>
        /// <returns>Error code.</returns>
        public override AppLayerError.Type GetMeasureInfo(int aChannel, out MeasureInfo aMeasureInfo)
        {
            // The channel is an index into the list built in Load(), so it must be 0, 1 or 2.
            if ((aChannel < 0) || (aChannel >= _PossibleMeasurements.Count))
            {
                throw new Exception("ScErisSensorProduct.GetMeasureInfo: channel number is out of range.");
            }
            return GetMeasureInfo(_PossibleMeasurements[aChannel], out aMeasureInfo);
        }

        /// <summary>
        /// Get the measurement info for a specific measurement of this sensor product.
        /// Note that not all measurements are implemeted for every product.
        /// </summary>
        /// <param name="aMeasurement">A measurement type.</param>
        /// <param name="aMeasureInfo">Measurement information of the given measurement type.</param>
        /// <returns>Error code.</returns>
        public override AppLayerError.Type GetMeasureInfo(ProdMeasType aMeasurement, out MeasureInfo aMeasureInfo)
        {
            // The cast of the measurement to ScErisProdMeasType below expects the caller to pass
            // that type.
            if (_PossibleMeasurements.Find(aMeasurement.IsEqual) == null)
            {
                throw new System.Exception("ScErisSensorProduct.GetMeasureInfo: unknown measurement '" + aMeasurement + "'.");
            }
            // Min/Max are the int16 raw limits mapped through the same offset and scale as the
            // samples, using integer division that truncates toward zero. With offset 100 and
            // scale 10, Min is (-32768-100)/10 = -3286 and Max is (32767-100)/10 = 3266.
            aMeasureInfo = new MeasureInfoLin();
            aMeasureInfo.ProdMeasType = aMeasurement;
            aMeasureInfo.UnitCode = mUnitCodes[(int)((ScErisProdMeasType)aMeasurement).ID];
            ((MeasureInfoLin)aMeasureInfo).MinVal = (-32768 - mOffset[(int)((ScErisProdMeasType)aMeasurement).ID]) / mScaleFactor[(int)((ScErisProdMeasType)aMeasurement).ID];   //int16 min
            ((MeasureInfoLin)aMeasureInfo).MaxVal = (32767 - mOffset[(int)((ScErisProdMeasType)aMeasurement).ID]) / mScaleFactor[(int)((ScErisProdMeasType)aMeasurement).ID];    //int16 max
            return AppLayerError.Type.NoError;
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
                throw new System.Exception("ScErisSensorProduct.Measure: channel number is out of range.");
            }
            short[] lData = ReadInterlacedRow(mDevice, mMacroAddress, mMacroArguments);
            aMeasValue = new MeasValLin(((float)lData[aChannel] - (float)mOffset[aChannel]) / mScaleFactor[aChannel]);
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
                throw new System.Exception("ScErisSensorProduct.SetResolution: resolution of " + aResolution + "bit is not possible with the measurement '" + aMeasureType + "'.");
            }
            return AppLayerError.Type.NoError;
        }


        /// <summary>
        /// Get the product article code (for Eris the calibration code).
        /// </summary>
        /// <param name="aArticleCode">Product article code (calibration code).</param>
        /// <returns>Error code.</returns>
        public override AppLayerError.Type GetProductArticleCode(out String aArticleCode)
        {
            // Stops continuous measurement before it reads the part name and does not restart it
            // afterwards.
            mDevice.StopContinuousMeasurement();
            String lName = mDevice.SensorPartName;
            // The part name must be exactly 24 characters, which the message describes as 12
            // bytes: 4 for the product code and 8 for the calibration code.
            if (lName.Length != 24)
            {
                throw new System.Exception("The GetProductArticleCode() function expects 12 bytes from the sensor as sensor part name " +
                    "(4 bytes product code and 8 bytes calibration code).");
            }
            // The first 8 characters, the product code, are returned with a "0x" prefix.
            aArticleCode = "0x" + lName.Substring(0, 8);
            return AppLayerError.Type.NoError;
        }


        /// <summary>
        /// Get the product serial (Not supported. Eris has a calibration code instead of a serial number.)
        /// </summary>
        /// <param name="aSerial">Product serial.</param>
        /// <returns>Error code.</returns>
        public override AppLayerError.Type GetProductSerial(out ulong aSerial)
        {
            // Always throws, so callers that need an identifier must use GetCalibCode() instead.
            throw new System.Exception("ScErisProduct.GetProductSerial: Eris has a calibration code instead of a serial number. User GetCalibCode().");
        }


        /// <summary>
        /// Get the product calibration code.
        /// </summary>
        /// <returns>Product calibration code.</returns>
        public string GetCalibCode()
        {
            // Like GetProductArticleCode, this halts any continuous measurement and leaves it
            // stopped.
            mDevice.StopContinuousMeasurement();
            String lName = mDevice.SensorPartName;
            if (lName.Length != 24)
            {
                throw new System.Exception("The GetCalibCode() function expects 12 bytes from the sensor as sensor part name " +
                    "(4 bytes product code and 8 bytes calibration code).");
            }
            // Returns characters 8 to 23, the 16 that follow the product code, so both codes
            // together cover the whole 24-character name.
            return "0x" + lName.Substring(8, 16);
        }


        /// <summary>
        /// Get the sensor cable version.
        /// </summary>
        /// <returns>Version.</returns>
        public String GetSensorCableVersion()
        {
            DeviceVersion lVersion = mDevice.Version;
            // Adds " (Debug State)" to the version text when the firmware reports its debug flag.
            if (lVersion.FwDebugState == true)
                return lVersion.FwMajor.ToString() + "." + lVersion.FwMinor.ToString() + " (Debug State)";
            else
                return lVersion.FwMajor.ToString() + "." + lVersion.FwMinor.ToString();
        }


        /// <summary>
        /// Get the sensor cable version.
        /// </summary>
        /// <returns>Version.</returns>
        public int GetSensorCableVersionInt()
        {
            DeviceVersion lVersion = mDevice.Version;
            // Packs major and minor into one comparable number; for example 1.7 gives 1*100+7 =
            // 107. Load() compares this value with 107.
            return (lVersion.FwMajor * 100) + lVersion.FwMinor;
        }


        /// <summary>
        /// Get the I2C address of the sensor.
        /// </summary>
        /// <returns>I2C address.</returns>
        public int GetSensorI2cAddress()
        {
            return mDevice.SensorAddress;
        }


        /// <summary>
        /// Sensor cable Object
        /// </summary>
        public SensorCableEris SensorCable
        {
            get
            {
                return mDevice;
            }
        }
        #endregion

        #region Measure thread

        /// <summary>
        /// Continuous measurement thread procedure.
        /// To start this thread: Call RunMeasureThreadDeviceInfo().
        /// To stop this thread: Call StopMeasureThread().
        /// </summary>
        /// <param name="aMeasureThreadData">Pointer to a MeasureThreadData object. Note: The application is responsible for releas the memory.</param>
        protected override void MeasureThread(object aMeasureThreadData)
        {
            // The flow of this method: setup inside the inner try, then a polling loop until
            // MeasureThreadStopRequested is set, and a finally block that always stops the cable
            // and clears _MeasureThreadRunning.
            DateTimePrecise lTimePrecise = new DateTimePrecise(10);
            DateTime lStartTime, lStopTime, lReferenceTime;
            MeasEventData lEventData;
            MeasureInfo lInfo;
            UInt64 lSampleCnt = 0;
            bool lStopEventSent = false;
            System.Diagnostics.Stopwatch lEvntInterval = new System.Diagnostics.Stopwatch();

            try
            {
                try
                {
                    // One event container serves channels 0, 1 and 2, and its channel info is
                    // captured once here from the current unit, offset and scale.
                    lEventData = new MeasEventData(new List<int> { 0, 1, 2 });
                    lEventData.TimeStampFormat = TimeStampFormat;

                    // Get measure infos.
                    GetMeasureInfo(new ScErisProdMeasType(ScErisProdMeasureID.FlowMeasLin), out lInfo);
                    lEventData.SetMeasureChannelInfo(0, lInfo);
                    GetMeasureInfo(new ScErisProdMeasType(ScErisProdMeasureID.TempMeasLin), out lInfo);
                    lEventData.SetMeasureChannelInfo(1, lInfo);
                    GetMeasureInfo(new ScErisProdMeasType(ScErisProdMeasureID.Custom), out lInfo);
                    lEventData.SetMeasureChannelInfo(2, lInfo);

                    // Reset now to clear the buffer. If you have to reset the chip somewhere else, you have to clear the buffer afterwards.
                    mDevice.Reset();

                    // The order is reset, pause, stop and then start, so the new measurement
                    // begins with an empty buffer and no earlier measurement still running.
                    System.Threading.Thread.Sleep(100);    //Give the measure thread a little while to stop

                    // Stop Continious Measurement if still running
                    mDevice.StopContinuousMeasurement();

                    // Start new continious measurement
                    if (mMacroArguments == null)
                    {
                        // MeasureThreadLoopDelayMs is converted to a 16-bit value, and
                        // Convert.ToUInt16 throws when the value falls outside 0 to 65535; the
                        // catch below then handles it like any other setup failure.
                        mDevice.StartContMeasurementWithCommand(Convert.ToUInt16(MeasureThreadLoopDelayMs), mMacroAddress);
                    }
                    else
                    {
                        mDevice.StartContMeasurementWithParameter(Convert.ToUInt16(MeasureThreadLoopDelayMs), mMacroAddress, mMacroArguments);
                    }

                    // In Absolute format the reference is tick zero, so timestamps are absolute
                    // clock values; otherwise they count from the moment measurement started.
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
                    // On a setup failure this stops the cable, marks the thread as stopping, tells
                    // listeners and rethrows, so the outer catch shows the error.
                    mDevice.StopContinuousMeasurement();
                    MeasureThreadStopRequested = true;
                    SendAfterMeasureThreadStopedEvent();
                    lStopEventSent = true;
                    Application.DoEvents();
                    throw;
                }

                while (MeasureThreadStopRequested == false)
                {
                    ushort lPacketsLost, lProductType;
                    List<DataFrame> lFrames = new List<DataFrame>();
                    /* Read out buffer */
                    int lFrameCount = 0;
                    // Reads again while the cable reports lost packets, up to 10 reads per pass,
                    // so continuous losses cannot keep this inner loop running.
                    do
                    {
                        DataFrame lFrame = new DataFrame();
                        // The product type from the last read is passed below as the channel
                        // count, which MeasureAddValuesToEventData requires to be 3.
                        lFrame.Data = mDevice.GetInterlacedBufferSigned(out lFrame.NbrOfLostValues, out lPacketsLost, out lProductType);
                        lFrames.Add(lFrame);
                        lFrameCount += 1;
                    } while (lPacketsLost != 0 && lFrameCount < 10);

                    // All frames read in this pass share one time window from lStartTime to this
                    // stop time, and their samples are spaced evenly across it.
                    lStopTime = new DateTime((lTimePrecise.Now - lReferenceTime).Ticks);

                    // Fill the measure data
                    lSampleCnt = MeasureAddValuesToEventData(lSampleCnt, lFrames, lProductType, lStartTime, lStopTime, lEventData);

                    // Test minimum event interval
                    if (lEvntInterval.ElapsedMilliseconds >= MeasureDataEventIntervalMinMs)
                    {
                        if (lEventData.NoOfEntries != 0)    //Test if there are new data
                        {
                            // A clone is handed on before Clear() empties the working object for
                            // the next batch.
                            SendNewMeasureDataEvent((MeasEventData)lEventData.Clone());
                            lEventData.Clear();
                        }
                        lEvntInterval.Reset();
                        lEvntInterval.Start();
                    }

                    // The next window starts where this one ended, so consecutive windows leave no
                    // gap and do not overlap.
                    lStartTime = lStopTime;
                }
            }
            catch (System.Exception lException)
            {
                // Runs on the measurement thread, so the message box blocks this thread until the
                // user closes it.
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
                // Runs on every exit, whether from a normal stop or an error, so the cable is
                // never left measuring and the running flag always ends up false.
                mDevice.StopContinuousMeasurement();
                System.Threading.Thread.Sleep(100);    //Give the measure thread a little while to stop
                _MeasureThreadRunning = false;
            }
        }


        /// <summary>
        /// This functions checks the correct data type of the parameter aMeasureThreadData which will pass to MeasureThread().
        /// </summary>
        /// <param name="aMeasureThreadData">Measure thread data which should be checked.</param>
        protected override void CheckMeasurtThreadData(MeasureThreadData aMeasureThreadData)
        {
            //No throw if objekt is null. In this case the default MeasureThreadData will use in RunMeasureThreadDeviceInfo().

            if (aMeasureThreadData != null)
            {
                // A null argument passes this check; any other value must be a MeasureThreadData
                // or one of its subclasses.
                var lMeasureDataType = aMeasureThreadData.GetType();
                if ((lMeasureDataType.IsSubclassOf(typeof(MeasureThreadData)) == false) && (lMeasureDataType != typeof(MeasureThreadData))) {
                    throw new System.Exception("ScErisSensorProduct.CheckMeasurtThreadData: The measure thread data must be a MeasureThreadData object.");
                }
            }
        }
        #endregion


        // --- Private functions ---
        private ulong MeasureAddValuesToEventData(ulong aSampleCnt, List<DataFrame> aValues, int aNbrOfChannels, DateTime aStartTime, DateTime aStopTime, MeasEventData aEventData)
        {
            // An empty frame list, or a first frame with no data, leaves the count unchanged and
            // adds nothing, even when later frames hold data or lost counts.
            if (aValues.Count == 0)
            {
                return aSampleCnt;  //nothing to do
            }
            if (aValues[0].Data.Length == 0) //no data
            {
                return aSampleCnt;  //nothing to do
            }
            // The data is laid out interlaced, three values per sample, and the scaling below uses
            // fixed offset and scale indexes 0 to 2, so only three channels are supported.
            if (aNbrOfChannels != 3)
            {
                throw new System.Exception("ScErisSensorProduct.MeasureAddValuesToEventData: This function works only with " +
                    "all 3 output buffers enabled.");
            }
            
            // count number of measurements and lost values
            int lNbrOfTotalValues = 0;
            ulong lCurSampleCnt = aSampleCnt;
            DateTime lCurTimePrecise = aStartTime;
            foreach (DataFrame lFrame in aValues)
            {
                // A frame whose length is not a multiple of 3 would mix values from different
                // channels, so it is rejected.
                if (lFrame.Data.Length % aNbrOfChannels != 0)
                {
                    throw new System.Exception("ScErisProduct.MeasureAddValuesToEventData: number of channels does not match " +
                        "with buffer data (array length % number of channels != 0).");
                }
                // Lost values count as samples too, so the NaN placeholders and real samples
                // together fill the time window evenly.
                lNbrOfTotalValues += (int)lFrame.NbrOfLostValues + lFrame.Data.Length / aNbrOfChannels;
            }

            // compute the time between each timecode assuming they all have equal speed
            TimeSpan SpanPerMeasure = TimeSpan.FromTicks((aStopTime - aStartTime).Ticks / lNbrOfTotalValues);

            // for each frame, add NaN samples for lost values and add measurements to eventData
            foreach (DataFrame lFrame in aValues)
            {
                //add NaN samples for lost values
                for(int i=0; i < (long)lFrame.NbrOfLostValues; i++)
                {
                    // Each placeholder advances the time before it is added, so the first entry
                    // lands one step after aStartTime and the last one lands on aStopTime.
                    lCurTimePrecise += SpanPerMeasure;
                    // Each lost value becomes one entry with NaN on all three channels, which
                    // keeps the sample counter and timeline continuous across gaps.
                    aEventData.Add(lCurSampleCnt, lCurTimePrecise, new Dictionary<int, MeasSample> {
                        { 0, new MeasSample(AppLayerError.Type.NoError, new MeasValLin(float.NaN)) },
                        { 1, new MeasSample(AppLayerError.Type.NoError, new MeasValLin(float.NaN)) },
                        { 2, new MeasSample(AppLayerError.Type.NoError, new MeasValLin(float.NaN)) }
                    });
                    lCurSampleCnt++;
                }
                //add measurements
                for (int i = 0; i < lFrame.Data.Length / aNbrOfChannels; i++)
                {
                    lCurTimePrecise += SpanPerMeasure;
                    // Each channel is computed as (raw - offset) / scale in float; for example raw
                    // 1100 with offset 100 and scale 10 gives 100.0.
                    aEventData.Add(lCurSampleCnt, lCurTimePrecise, new Dictionary<int, MeasSample> {
                        { 0, new MeasSample(AppLayerError.Type.NoError, new MeasValLin(((float)lFrame.Data[i * aNbrOfChannels] - (float)mOffset[0]) / mScaleFactor[0])) },
                        { 1, new MeasSample(AppLayerError.Type.NoError, new MeasValLin(((float)lFrame.Data[i * aNbrOfChannels + 1] - (float)mOffset[1]) / mScaleFactor[1])) },
                        { 2, new MeasSample(AppLayerError.Type.NoError, new MeasValLin(((float)lFrame.Data[i * aNbrOfChannels + 2] - (float)mOffset[2]) / mScaleFactor[2])) }
                    });
                    lCurSampleCnt++;
                }
            }
            // The returned count becomes the caller's starting count for the next pass, so sample
            // numbers keep rising across passes.
            return lCurSampleCnt;
        }
        
        // Just a convenient container
        struct DataFrame
        {
            /// <summary>
            /// Interlaced raw values, three per sample, as returned by GetInterlacedBufferSigned.
            /// </summary>
            public short[] Data;
            /// <summary>
            /// Number of values the cable reported as lost for this read, each of which becomes one
            /// NaN entry.
            /// </summary>
            public UInt32 NbrOfLostValues;
        }
    }
}
