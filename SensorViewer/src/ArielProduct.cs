/*
 * Presents an I2C differential pressure sensor as a product in the viewer's sensor framework, with
 * all sensor traffic delegated to an ArielSensor object. Load must run first because it creates
 * that sensor object and the single enabled measurement channel that every other method checks
 * against. Single readings and the background loop follow the same sequence: back up the
 * registers, configure, send a measure command, poll for the raw 16-bit value and scale it, then
 * restore the registers. The resolution methods change only the low two bits of UserReg. The loop
 * gathers one sample per enabled channel in each cycle and sends batches to listeners at a minimum
 * interval.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Diagnostics;
using System.ComponentModel;

namespace SensorViewer
{
    /// <summary>
    /// Holds both the list of measurements the product accepts and the channel table, and casts the
    /// base sensor to ArielSensor wherever it talks to the device.
    /// </summary>
    [Description("Ariel Product (Common)")]
    public class ArielProduct : SensorProductI2c
    {
        /// <summary>
        /// Only hands the hardware and protocol configuration to the base class; the sensor object
        /// does not exist until Load runs.
        /// </summary>
        public ArielProduct(IComHwI2c aComHw, ComProtocolConfigI2c aComProtocolConfig)
            : base(aComHw, aComProtocolConfig)
        {
        }

        public override void Load()
        {
            // Every later cast to ArielSensor depends on this object, so calling a register or
            // measurement method before Load reaches a null sensor and fails with a
            // NullReferenceException.
            _Sensor = new ArielSensor(I2cComHardware, I2cComProtocolConfig);

            // Setup the possible measurements.
            _PossibleMeasurements.Add(new ArielProdMeasType(ArielProdMeasureID.PressMeasLinPa));
            // These are the only measurements that GetMeasureInfo, GetPossibleResolutions,
            // GetResolution and SetResolution accept, because each of them checks this list and
            // throws when the type is missing.
            _PossibleMeasurements.Add(new ArielProdMeasType(ArielProdMeasureID.PressMeasTickLin));

            // Setup the measurement channels.
            // (At the time beeing it is only possible to work with 1 measurement (sensor pressure measurement but at two scalings).)
            _MeasurementChannel = new ProdMeasType[2];
            // Channel 0 gives the linear pascal scaling, which MeasureGetMeasurand computes from
            // the same raw value that the tick scaling returns unchanged.
            _MeasurementChannel[0] = new ArielProdMeasType(ArielProdMeasureID.PressMeasLinPa);
            // A null entry makes Measure and GetMeasureInfo throw for channel 1, and the measure
            // loop skips that channel completely.
            _MeasurementChannel[1] = null;  // The second measurement is disabled.
        }

        public override void ShutDown()
        {
            // The thread is stopped before the sensor reference is dropped, so the loop never
            // reaches a null sensor in the middle of a cycle.
            if (MeasureThreadRunning)
                StopMeasureThread();

            _Sensor = null;
        }

        public List<KeyValuePair<ArielSensor.ArielRegID, RegInfo>> GetAllAccessibleRegisters()
        {
            // Passes the call straight to the sensor and leaves filtering by access right to
            // GetAccessibleRegisters.
            return ((ArielSensor) _Sensor).GetAllAccessibleRegisters();
        }

        public List<KeyValuePair<ArielSensor.ArielRegID, RegInfo>> GetAccessibleRegisters(RegInfo.AccRight aRequiredAccRight)
        {
            return ((ArielSensor) _Sensor).GetAccessibleRegisters(aRequiredAccRight);
        }

        /// <summary>
        /// Reads the specified ArielSensor register and returns its value.
        /// Please do not call this method while the measure thread is running, because the communication may interfere.
        /// </summary>
        /// <returns>Error type.</returns>
        /// <param name="aRegister">The requested ArielSensor register.</param>
        /// <param name="aValue">Function returns the specified register content within this parameter.</param>
        public AppLayerError.Type ReadRegister(ArielSensor.ArielRegID aRegister, out ushort aValue)
        {
            // GetResolution and SetResolution read and write UserReg through this wrapper, so the
            // warning about the running measure thread applies to them too.
            return ((ArielSensor) _Sensor).ReadRegister(aRegister, out aValue);
        }

        /// <summary>
        /// Writes the specified value to the specified ArielSensor register.
        /// Please do not call this method while the measure thread is running, because the communication may interfere.
        /// </summary>
        /// <returns>Error type.</returns>
        /// <param name="aRegister">The target ArielSensor register.</param>
        /// <param name="aValue">Byte content that is to be written to the specified register.</param>
        public AppLayerError.Type WriteRegister(ArielSensor.ArielRegID aRegister, ushort aValue)
        {
            return ((ArielSensor) _Sensor).WriteRegister(aRegister, aValue);
        }

        /// <summary>
        /// Takes one reading on request, outside the loop, and always configures the sensor and
        /// sends a measure command, whereas the loop skips both while nothing changes.
        /// </summary>
        public override AppLayerError.Type Measure(int aChannel, out MeasValue aMeasValue)
        {
            AppLayerError.Type lReturn = AppLayerError.Type.NoError;

            // When a step before polling fails, the caller gets null here; when only the poll
            // fails, MeasureGetMeasurand hands back a linear zero instead.
            aMeasValue = null;

            // Check if the aChannel is valid. An exception is only thrown if the program has a bug in this area.
            if (aChannel < 0 || aChannel >= _MeasurementChannel.Length)
                throw new Exception("ArielProduct.Measure: the measure channel number (" + aChannel + ") is out of range.");
            // Channel range and enabled state are checked before any register is touched, so a bad
            // channel number never leaves the sensor in a backed-up state.
            if (_MeasurementChannel[aChannel] == null)
                throw new Exception("ArielProduct.Measure: the measure channel #" + aChannel + " is disabled.");

            // Backup the sensor registers.
            lReturn = ((ArielSensor) Sensor).BackupRegisters();
            bool lBackupDone = lReturn == AppLayerError.Type.NoError;

            // Each step below runs only if every earlier step returned NoError, so the first
            // failure skips the rest and becomes the return value.
            ArielProdMeasureID lMeasId = MeasChNbrToArielProdMeasId(aChannel);
            if (lReturn == AppLayerError.Type.NoError)
                lReturn = MeasureConfigure(lMeasId);
            if (lReturn == AppLayerError.Type.NoError)
                lReturn = MeasureGetInfoFromSensor(lMeasId);
            if (lReturn == AppLayerError.Type.NoError)
                lReturn = MeasureSendMeasureCommand(lMeasId);
            // The returned value has already been scaled for the channel's measurement, for
            // example to pascal for channel 0.
            if (lReturn == AppLayerError.Type.NoError)
                lReturn = MeasureGetMeasurand(lMeasId, out aMeasValue);

            // Restore the sensor registers to their original values.
            if (lBackupDone)
                ((ArielSensor) Sensor).RestoreRegisters();

            // RestoreRegisters runs before this point whenever the backup succeeded, which undoes the
            // continuous mode and the AdvUserReg value that MeasureConfigure wrote.
            return lReturn;
        }

        public override AppLayerError.Type GetMeasureInfo(int aChannel, out MeasureInfo aMeasureInfo)
        {
            // Both an out-of-range channel and a disabled channel count as caller bugs and throw
            // instead of returning an error code.
            if (aChannel < 0 || aChannel >= _MeasurementChannel.Length)
                throw new Exception("ArielProduct.GetMeasureInfo: channel number is out of range.");
            if (_MeasurementChannel[aChannel] == null)
                throw new Exception("ArielProduct.GetMeasureInfo: the measurement channel is not enabled.");
            return GetMeasureInfo(_MeasurementChannel[aChannel], out aMeasureInfo);
        }

        /// <summary>
        /// Builds the range and unit description locally and never talks to the sensor, so this
        /// overload always returns NoError unless it throws.
        /// </summary>
        public override AppLayerError.Type GetMeasureInfo(ProdMeasType aMeasurement, out MeasureInfo aMeasureInfo)
        {
            // IsEqual is used as the Find predicate, so a type counts as known when it matches an
            // entry by that comparison, not by reference.
            if (_PossibleMeasurements.Find(aMeasurement.IsEqual) == null)
                throw new Exception("ArielProduct.GetMeasureInfo: unknown measurement '" + aMeasurement + "'.");

            AppLayerError.Type lReturn = AppLayerError.Type.NoError;

            switch (((ArielProdMeasType) aMeasurement).ID)
            {
                // The range matches the scaling in MeasureGetMeasurand: raw 0 gives (0 - 8800) /
                // 10 = -880 Pa, and raw 65535 gives (65535 - 8800) / 10 = 5673.5 Pa.
                case ArielProdMeasureID.PressMeasLinPa:
                    aMeasureInfo = new MeasureInfoLin();
                    aMeasureInfo.ProdMeasType = aMeasurement;
                    ((MeasureInfoLin) aMeasureInfo).MinVal = -880;
                    ((MeasureInfoLin) aMeasureInfo).MaxVal = 5673.5f;
                    aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
                    aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.pascal;
                    aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
                    break;

                case ArielProdMeasureID.PressMeasTickRaw:
                case ArielProdMeasureID.TempMeasTickRaw:
                case ArielProdMeasureID.PressMeasTickLin:
                    // Tick measurements report the raw register value, so their range is the full
                    // unsigned 16-bit span from 0 to 65535.
                    aMeasureInfo = new MeasureInfoTick();
                    aMeasureInfo.ProdMeasType = aMeasurement;
                    ((MeasureInfoTick) aMeasureInfo).MinVal = 0;
                    ((MeasureInfoTick) aMeasureInfo).MaxVal = 65535;
                    aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
                    aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.tick;
                    aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
                    break;

                // With the scaling (raw - 32768) / 100, these limits correspond to raw 32268 for
                // -5 °C and raw 39268 for 65 °C.
                case ArielProdMeasureID.TempMeasLinC:
                    aMeasureInfo = new MeasureInfoLin();
                    aMeasureInfo.ProdMeasType = aMeasurement;
                    ((MeasureInfoLin) aMeasureInfo).MinVal = -005;
                    ((MeasureInfoLin) aMeasureInfo).MaxVal = 65;
                    aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
                    aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.degreeC;
                    aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
                    break;

                // These limits are the Celsius range converted as C * 1.8 + 32: -5 °C gives 23 °F
                // and 65 °C gives 149 °F.
                case ArielProdMeasureID.TempMeasLinF:
                    aMeasureInfo = new MeasureInfoLin();
                    aMeasureInfo.ProdMeasType = aMeasurement;
                    ((MeasureInfoLin) aMeasureInfo).MinVal = 23;
                    ((MeasureInfoLin) aMeasureInfo).MaxVal = 149;
                    aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
                    aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.degreeF;
                    aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
                    break;

                default:
                    throw new Exception("ArielProduct.GetMeasureInfo: unknown ArielProdMeasureID enum.");
            }

            return lReturn;
        }

        /// <summary>
        /// Returns a new list on every call, in ascending order.
        /// </summary>
        public override List<int> GetPossibleResolutions(ProdMeasType aMeasureType)
        {
            List<int> lPossibleResolutions = new List<int>();

            if (_PossibleMeasurements.Find(aMeasureType.IsEqual) == null)
                throw new Exception("ArielProduct.GetPossibleResolutions: unknown measurement type '" + aMeasureType + "'.");

            ArielProdMeasureID lMeas = ((ArielProdMeasType) aMeasureType).ID;

            switch (lMeas)
            {
                case ArielProdMeasureID.PressMeasLinPa:
                case ArielProdMeasureID.PressMeasTickLin:
                case ArielProdMeasureID.PressMeasTickRaw:
                    // The position of each entry in this list equals the two-bit UserReg code that
                    // GetResolution decodes and SetResolution writes, so 14 bits is code 0 and 18
                    // bits is code 3.
                    lPossibleResolutions.Add(14);
                    lPossibleResolutions.Add(16);
                    lPossibleResolutions.Add(17);
                    lPossibleResolutions.Add(18);
                    break;

                case ArielProdMeasureID.TempMeasLinC:
                case ArielProdMeasureID.TempMeasLinF:
                case ArielProdMeasureID.TempMeasTickRaw:
                    // Temperature uses the same two UserReg bits as pressure, with 10 to 13 bits
                    // mapping to codes 0 to 3.
                    lPossibleResolutions.Add(10);
                    lPossibleResolutions.Add(11);
                    lPossibleResolutions.Add(12);
                    lPossibleResolutions.Add(13);
                    break;

                default:
                    throw new Exception("ArielProduct.GetPossibleResolutions: unknown ArielProdMeasureID enum value.");
            }

            return lPossibleResolutions;
        }

        /// <summary>
        /// Reads UserReg from the device on every call, so the result reflects the sensor's current
        /// state and not any cached setting.
        /// </summary>
        public override AppLayerError.Type GetResolution(ProdMeasType aMeasureType, out int aResolution)
        {
            AppLayerError.Type lReturn;
            ushort lValue;

            if (_PossibleMeasurements.Find(aMeasureType.IsEqual) == null)
                throw new Exception("ArielProduct.GetResolution: unknown measurement type '" + aMeasureType + "'.");

            // If the read fails, the else branch further down sets aResolution to 0 and the read
            // error is returned.
            lReturn = ReadRegister(ArielSensor.ArielRegID.UserReg, out lValue);
            if (lReturn == AppLayerError.Type.NoError)
            {
                // Only the two lowest bits select the resolution; for example, UserReg 0x0006
                // gives 0x2, which means 17 bits for pressure or 12 bits for temperature.
                int lVal = lValue & 0x3;
                ArielProdMeasureID lMeas = ((ArielProdMeasType) aMeasureType).ID;
                switch (lMeas)
                {
                    case ArielProdMeasureID.PressMeasLinPa:
                    case ArielProdMeasureID.PressMeasTickLin:
                    case ArielProdMeasureID.PressMeasTickRaw:
                        if (lVal == 0)
                            aResolution = 14;
                        else if (lVal == 1)
                            aResolution = 16;
                        else if (lVal == 2)
                            aResolution = 17;
                        else if (lVal == 3)
                            aResolution = 18;
                        else
                            throw new Exception("ArielProduct.GetResolution: unknown resolution setting");
                        break;

                    case ArielProdMeasureID.TempMeasLinC:
                    case ArielProdMeasureID.TempMeasLinF:
                    case ArielProdMeasureID.TempMeasTickRaw:
                        if (lVal == 0)
                            aResolution = 10;
                        else if (lVal == 1)
                            aResolution = 11;
                        else if (lVal == 2)
                            aResolution = 12;
                        else if (lVal == 3)
                            aResolution = 13;
                        else
                            throw new Exception("ArielProduct.GetResolution: unknown resolution setting");
                        break;

                    default:
                        throw new Exception("ArielProduct.GetResolution: unknown ArielProdMeasType enum value.");
                }
            }
            else
                aResolution = 0;

           return lReturn;
        }

        /// <summary>
        /// Changes the resolution with a read-modify-write of UserReg so that the other bits of
        /// that register keep their values.
        /// </summary>
        public override AppLayerError.Type SetResolution(ProdMeasType aMeasureType, int aResolution)
        {
            if (_PossibleMeasurements.Find(aMeasureType.IsEqual) == null)
                throw new Exception("ArielProduct.SetResolution: unknown measurement type '" + aMeasureType + "'.");
            // Because of this check, only values from GetPossibleResolutions reach the bit mapping
            // below, which keeps the two lists in step.
            if (GetPossibleResolutions(aMeasureType).Contains(aResolution) == false)
                throw new Exception("ArielProduct.SetResolution: resolution of " + aResolution + "bit is not possible with the measurement '" + aMeasureType + "'.");

            AppLayerError.Type lReturn;
            ushort lValue;

            lReturn = ReadRegister(ArielSensor.ArielRegID.UserReg, out lValue);
            if (lReturn == AppLayerError.Type.NoError)
            {
                // Clears only the two resolution bits; for example, a read value of 0x0007 becomes
                // 0x0004, and asking for 16 bits then gives 0x0005.
                lValue &= 0xFFFC;
                ArielProdMeasureID lMeas = ((ArielProdMeasType) aMeasureType).ID;
                switch (lMeas)
                {
                    case ArielProdMeasureID.PressMeasLinPa:
                    case ArielProdMeasureID.PressMeasTickLin:
                    case ArielProdMeasureID.PressMeasTickRaw:
                        if (aResolution == 14)
                            lValue |= 0x0;
                        else if (aResolution == 16)
                            lValue |= 0x1;
                        else if (aResolution == 17)
                            lValue |= 0x2;
                        else if (aResolution == 18)
                            lValue |= 0x3;
                        else
                            throw new Exception("ArielProduct.SetResolution: unknown resolution.");
                        break;

                    case ArielProdMeasureID.TempMeasLinC:
                    case ArielProdMeasureID.TempMeasLinF:
                    case ArielProdMeasureID.TempMeasTickRaw:
                        if (aResolution == 10)
                            lValue |= 0x0;
                        else if (aResolution == 11)
                            lValue |= 0x1;
                        else if (aResolution == 12)
                            lValue |= 0x2;
                        else if (aResolution == 13)
                            lValue |= 0x3;
                        else
                            throw new Exception("ArielProduct.SetResolution: unknown resolution.");
                        break;

                    default:
                        throw new Exception("ArielProduct.SetResolution: unknown ArielProdMeasureID enum value.");
                }
                // Nothing is written when the read fails, so a failed read leaves the register
                // unchanged and returns the read error.
                lReturn = WriteRegister(ArielSensor.ArielRegID.UserReg, lValue);
            }

            return lReturn;
        }

        public override AppLayerError.Type GetProductSerial(out ulong aSerial)
        {
            // Unlike the article code, the serial number comes from the sensor itself and can
            // return a communication error.
            return ((ArielSensor) Sensor).GetProductSerial(out aSerial);
        }

        public override AppLayerError.Type GetProductArticleCode(out string aArticleCode)
        {
            // A fixed string that is returned without any sensor access, so this method always
            // succeeds.
            aArticleCode = "SP6xxx-Gyyy";
            return AppLayerError.Type.NoError;
        }

        /// <summary>
        /// Runs the background loop until MeasureThreadStopRequested is set; any exception ends the
        /// thread, is shown in a message box, and the finally block still restores the registers
        /// and clears the running flag.
        /// </summary>
        protected override void MeasureThread(object aMeasureThreadData)
        {
            try
            {
                AppLayerError.Type lError = AppLayerError.Type.NoError;
                bool lFirstThreadLoop = true;
                // True after a channel's cycle failed, and it forces the next enabled channel to
                // configure and send a measure command again, just as in the first cycle.
                bool lSkipToNextMeasureCh = false;
                // Stays true while the last RestoreRegisters call failed, so the next channel
                // restores again even if its own measurement succeeds.
                bool lErrorBackupRestoreRegisters = false;
                bool lAbort = false;
                MeasValue lMeasValue;
                // The starting value matters only from the second cycle on, because
                // lFirstThreadLoop already forces configuration in the first cycle.
                ArielProdMeasureID lMeasId = ArielProdMeasureID.PressMeasTickRaw;

                lAbort = false;
                Stopwatch lWatch = new Stopwatch();

                // When an early step fails, this variable keeps its last value, so the sample
                // still stores a value next to the error; before any success that value is a zero
                // tick.
                lMeasValue = new MeasValTick(0);

                // In some threads within the loop it is necessary to comprae the measureID of the current measurement
                // with the one of the previous measurement.

                // Prepare the measurement data event data.
                ulong lMeasNbrCounter = 0;
                // Keyed by channel number and cleared after each cycle, so a cycle holds at most
                // one sample per channel; adding the same channel twice in one cycle would throw.
                Dictionary<int, MeasSample> lMeasChSamples = new Dictionary<int, MeasSample>();
                List<int> lEnabledMeasCh = GetListOfEnabledMeasureChannels();
                MeasEventData lMeasEventData = new MeasEventData(lEnabledMeasCh);
                lMeasEventData.TimeStampFormat = TimeStampFormat;
                // Readings from this object set both the start time and each cycle's elapsed time.
                DateTimePrecise lDtPrecise = new DateTimePrecise(10);
                // Times how long samples have gathered since the last event, and it is kept apart
                // from lWatch, which paces the cycles.
                Stopwatch lMeasEventDataElapsed = new Stopwatch();
                lMeasEventDataElapsed.Start();

                // Measure info changes with the selected measure channel. Therefore the measure info has to be updated in this threads function.
                foreach (int lMeasCh in lEnabledMeasCh)
                {
                    MeasureInfo lMeasInfo;

                    // Any failure here only marks the run for abort, and the abort happens further
                    // down after the register backup has also been attempted.
                    lError = GetMeasureInfo(lMeasCh, out lMeasInfo);
                    if (lError != AppLayerError.Type.NoError)
                        lAbort = true;
                    else
                    {
                        // A clone of the channel's type is stored in the event data instead of the
                        // live table entry.
                        lMeasInfo.ProdMeasType = (ProdMeasType)_MeasurementChannel[lMeasCh].Clone();
                        lMeasEventData.SetMeasureChannelInfo(lMeasCh, lMeasInfo);
                    }
                }

                // Remember the time when the last measure cycle is finished.
                lWatch.Start();

                // The initial timestamp.
                DateTime lLastTimestamp;
                // lLastTimestamp is never updated inside the loop, so each cycle's elapsed time
                // counts from the thread start; with Absolute the base is tick 0, so the
                // elapsed value equals the current time.
                if (TimeStampFormat == TimeInfoFormat.Absolute)
                    lLastTimestamp = new DateTime(0);
                else
                    lLastTimestamp = lDtPrecise.Now;

                // The backup must succeed before the loop starts, because the error path and the
                // finally block restore from it.
                if (((ArielSensor) Sensor).BackupRegisters() != AppLayerError.Type.NoError)
                    lAbort = true;
                if (lAbort)
                {
                    // Setting the stop flag before informing listeners lets them see the thread as
                    // stopping while the exception below ends it.
                    MeasureThreadStopRequested = true;

                    // Inform the observers that the thread has stopped.
                    SendAfterMeasureThreadStopedEvent();
                    Application.DoEvents();

                    // The catch block shows this message, and the finally block restores the
                    // registers and clears _MeasureThreadRunning.
                    throw new Exception("Could not initialize the sensor devices.");
                }

                // Loop that ends after MeasThreadStopRequested == true.
                while (!MeasureThreadStopRequested)
                {
                    // How much time elapsed since the initial timestamp?
                    DateTime lElapsedTime = new DateTime((lDtPrecise.Now - lLastTimestamp).Ticks);

                    // Loop over every enabled measurement channel,
                    for (int i = 0; i < _MeasurementChannel.Length; i++)
                    {
                        // Only measure the measurement channel if it is activated.
                        if (_MeasurementChannel[i] != null)
                        {
                            // The ID is read from the channel table in every cycle, so a change in
                            // that table is seen as a different measurement and triggers
                            // reconfiguration.
                            ArielProdMeasureID lNewMeasId = MeasChNbrToArielProdMeasId(i);   // find out which physical measurment the i th measurement channel is.

                            // Configure the measurement if this is the first measurement cycle or if the configuration has to be set again after error.
                            // Also configure the measurement if the previous measurement and this one differ.
                            if (lFirstThreadLoop || lSkipToNextMeasureCh || lNewMeasId != lMeasId)
                                lError = MeasureConfigure(lNewMeasId);

                            // Get the important measurement infos (like measurement range) from the sensor that are required to calculated the measurement value.
                            if (lError == AppLayerError.Type.NoError && (lFirstThreadLoop || lSkipToNextMeasureCh))
                                lError = MeasureGetInfoFromSensor(lNewMeasId);

                            // Trigger a measurment if this is the first measurement cycle or if the measure id differs from the last measurement.
                            // Do not trigger a measurment if the sensor is going to re-measure the same quantity (this way to keep a constant measurement time).
                            if (lError == AppLayerError.Type.NoError)
                                if (lFirstThreadLoop || lSkipToNextMeasureCh || lNewMeasId != lMeasId)
                                    lError = MeasureSendMeasureCommand(lNewMeasId);

                            // Get the measured value from sensor and scale it if wished.
                            if (lError == AppLayerError.Type.NoError)
                                lError = MeasureGetMeasurand(lNewMeasId, out lMeasValue);

                            // lMeasId is updated even when the cycle failed, so the change check
                            // compares with the last measurement that was tried, whether it
                            // succeeded or not.
                            lMeasId = lNewMeasId;
                            // A clone is stored because lMeasValue is reused and reassigned in
                            // later cycles.
                            lMeasChSamples.Add(i, new MeasSample(lError, (MeasValue)lMeasValue.Clone()));

                            // If an error occured try to restore the original register values and proceed with the loop.
                            if (lError != AppLayerError.Type.NoError || lErrorBackupRestoreRegisters)
                            {
                                // A failed restore does not stop the loop; it only sets the flag
                                // so that the next channel tries again.
                                if (((ArielSensor)Sensor).RestoreRegisters() != AppLayerError.Type.NoError)
                                    lErrorBackupRestoreRegisters = true;
                                else
                                    lErrorBackupRestoreRegisters = false;
                                // With this flag set, the next channel configures, reads info and
                                // sends a command again instead of relying on continuous mode.
                                lSkipToNextMeasureCh = true;
                            }
                            else
                                lSkipToNextMeasureCh = false;

                        } // end if (_MeasurementChannel[i] != null)
                    } // end for (meas ch numbers)

                    // Add the sample list of this measurement cycle to the measure event data.
                    lMeasEventData.Add(lMeasNbrCounter, lElapsedTime, lMeasChSamples);
                    // Clearing here keeps each cycle's channel keys unique for the dictionary's
                    // Add.
                    lMeasChSamples.Clear();
                    // The counter rises once per cycle, including cycles that contain only failed
                    // samples.
                    lMeasNbrCounter++;

                    // Send the measurment data parameter as last measurement is obtained.
                    if (lMeasEventDataElapsed.ElapsedMilliseconds >= MeasureDataEventIntervalMinMs)
                    {
                        // Cycles collect in lMeasEventData until at least
                        // MeasureDataEventIntervalMinMs has passed; for example, with a 200 ms
                        // interval and 50 ms cycles, about four cycles go out in one event.
                        if (lMeasEventData.NoOfEntries != 0)
                        {
                            // The clone, not the buffer that is cleared on the next line, is
                            // handed to listeners.
                            SendNewMeasureDataEvent((MeasEventData)lMeasEventData.Clone());
                            lMeasEventData.Clear();
                        }
                        // The interval timer restarts even when nothing was sent, so the next
                        // event comes one full interval later.
                        lMeasEventDataElapsed.Reset();
                        lMeasEventDataElapsed.Start();
                    }

                    // After the first thread loop is done complete lets this variable be false.
                    if (lFirstThreadLoop == true)
                        lFirstThreadLoop = false;

                    // Wait and then enter next cycle of this measure thread.
                    while (lWatch.ElapsedMilliseconds < MeasureThreadLoopDelayMs && MeasureThreadStopRequested == false)
                        Thread.Sleep(1);
                    // lWatch is restarted right after the wait, so the next wait covers that
                    // cycle's work time plus sleep; for example, with MeasureThreadLoopDelayMs at
                    // 100 and a 30 ms cycle, the thread sleeps about 70 ms, checking the stop flag
                    // every millisecond.
                    lWatch.Reset();
                    lWatch.Start();

                } // end while
            }
            catch (Exception e)
            {
                MessageBox.Show("Error: " + e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                ((ArielSensor)Sensor).RestoreRegisters();
                // Runs on every exit path, normal stop or exception, so the running flag never
                // stays set after the thread has ended.
                _MeasureThreadRunning = false;
            }
        }

        /// <summary>
        /// A null argument is accepted; any other argument must be a MeasureThreadData or a
        /// subclass of it.
        /// </summary>
        protected override void CheckMeasurtThreadData(MeasureThreadData aMeasureThreadData)
        {
            if (aMeasureThreadData != null)
            {
                Type lDataType = aMeasureThreadData.GetType();
                if (!lDataType.IsSubclassOf(typeof(MeasureThreadData)) && lDataType != typeof(MeasureThreadData))
                    throw new Exception("ArielProduct.CheckMeasurtThreadData: The measure thread data must be a MeasureThreadData object.");
            }
        }

        /// <summary>
        /// Puts the sensor into single-value, continuous measurement mode and writes 0xA000 to
        /// AdvUserReg, stopping at the first step that fails; the measurement ID does not change
        /// these settings.
        /// </summary>
        AppLayerError.Type MeasureConfigure(ArielProdMeasureID aMeasId)
        {
            AppLayerError.Type lReturn = AppLayerError.Type.NoError;


            // Runs before continuous mode is switched on, so each later poll reads one value.
            lReturn = ((ArielSensor) Sensor).MultipleMeasReadout(false);
            if (lReturn == AppLayerError.Type.NoError)
                lReturn = ((ArielSensor) Sensor).ContinuousMeasMode(true);
            if (lReturn == AppLayerError.Type.NoError)
                lReturn = ((ArielSensor) Sensor).WriteRegister(ArielSensor.ArielRegID.AdvUserReg, 0xA000);

            return lReturn;
        }

        AppLayerError.Type MeasureGetInfoFromSensor(ArielProdMeasureID aMeasId)
        {
            AppLayerError.Type lReturn = AppLayerError.Type.NoError;

            return lReturn;
        }

        /// <summary>
        /// Chooses the sensor-level command for a product measurement; the pascal and tick pressure
        /// channels send the same linear command and differ only in how MeasureGetMeasurand scales
        /// the result.
        /// </summary>
        AppLayerError.Type MeasureSendMeasureCommand(ArielProdMeasureID aMeasId)
        {
            AppLayerError.Type lReturn;

            switch (aMeasId)
            {
                case ArielProdMeasureID.PressMeasLinPa:
                    lReturn = ((ArielSensor) Sensor).SendMeasureCommand(ArielSensor.ArielMeasureID.PressureMeasLin);
                    break;

                case ArielProdMeasureID.PressMeasTickLin:
                    lReturn = ((ArielSensor) Sensor).SendMeasureCommand(ArielSensor.ArielMeasureID.PressureMeasLin);
                    break;

                case ArielProdMeasureID.PressMeasTickRaw:
                    lReturn = ((ArielSensor) Sensor).SendMeasureCommand(ArielSensor.ArielMeasureID.PressureMeasRaw);
                    break;

                // Celsius and Fahrenheit share one command, and the conversion to Fahrenheit
                // happens only in MeasureGetMeasurand.
                case ArielProdMeasureID.TempMeasLinC:
                case ArielProdMeasureID.TempMeasLinF:
                    lReturn = ((ArielSensor) Sensor).SendMeasureCommand(ArielSensor.ArielMeasureID.TempMeasCalib);
                    break;

                case ArielProdMeasureID.TempMeasTickRaw:
                    lReturn = ((ArielSensor) Sensor).SendMeasureCommand(ArielSensor.ArielMeasureID.TempMeasRaw);
                    break;

                default:
                    throw new Exception("ArielProduct.MeasureSendMeasureCommand: MeasureSendMeasureCommand() function does not support the requested measurement.");
            }

            return lReturn;
        }

        /// <summary>
        /// Polls the sensor for one unsigned 16-bit raw value and turns it into a value object that
        /// matches the measurement's unit.
        /// </summary>
        AppLayerError.Type MeasureGetMeasurand(ArielProdMeasureID aMeasId, out MeasValue aMeasValue)
        {
            AppLayerError.Type lReturn = AppLayerError.Type.NoError;
            ushort lMeasValue;

            // Scaling happens only after a successful poll; on failure the out value is a linear
            // zero and the poll error is returned.
            lReturn = ((ArielSensor) Sensor).PollForMeasurand(100, out lMeasValue);
            if (lReturn == AppLayerError.Type.NoError)
            {
                switch (aMeasId)
                {
                    // Pascal is (raw - 8800) / 10; for example, raw 9800 gives 100 Pa and raw 8800
                    // gives 0 Pa.
                    case ArielProdMeasureID.PressMeasLinPa:
                        aMeasValue = new MeasValLin(0f);
                        ((MeasValLin) aMeasValue).Value = (lMeasValue - 8800) / 10.0f;
                        break;

                    // Tick measurements pass the raw value through unchanged, whether the sensor
                    // was asked for the linear or the raw pressure command.
                    case ArielProdMeasureID.PressMeasTickLin:
                    case ArielProdMeasureID.PressMeasTickRaw:
                    case ArielProdMeasureID.TempMeasTickRaw:
                        aMeasValue = new MeasValTick(0);
                        ((MeasValTick) aMeasValue).Value = lMeasValue;
                        break;

                    // Celsius is (raw - 32768) / 100; for example, raw 35268 gives 25.00 °C.
                    case ArielProdMeasureID.TempMeasLinC:
                        aMeasValue = new MeasValLin(0f);
                        ((MeasValLin) aMeasValue).Value = (lMeasValue - 32768) / 100.0f;
                        break;

                    // Fahrenheit applies C * 1.8 + 32 to the Celsius value; for example, raw 35268
                    // gives 25.00 °C, which is 77 °F.
                    case ArielProdMeasureID.TempMeasLinF:
                        aMeasValue = new MeasValLin(0f);
                        ((MeasValLin) aMeasValue).Value = (lMeasValue - 32768) / 100.0f * 1.8f + 32;
                        break;

                    default:
                        throw new Exception("ArielProduct.MeasureGetMeasurand: MeasureGetMeasurand() function does not support the requested measurement.");
                }
            }
            else
                aMeasValue = new MeasValLin(0f);

            return lReturn;
        }

        ArielProdMeasureID MeasChNbrToArielProdMeasId(int aMeasChannelNbr)
        {
            // The cast assumes the channel entry is an ArielProdMeasType; a disabled channel holds
            // null, so this throws a NullReferenceException and callers must skip disabled
            // channels first.
            return ((ArielProdMeasType) _MeasurementChannel[aMeasChannelNbr]).ID;
        }
    }
}
