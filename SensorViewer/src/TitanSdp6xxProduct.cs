/*
 * Maps three differential pressure readings (linearized pascal, linearized inch of water and raw
 * ticks) onto register operations of a shared TitanSensor. Every measurement, one-shot or
 * streamed, follows the same chain: set master hold mode and linearization, read the flow scale
 * factor into _CurrentScalingFactor, send the flow measure command, then read and convert the
 * 16-bit measurand. Load must run first, because it creates the sensor, the list of allowed
 * measurements and the channel array that every other method checks. Resolution is read and
 * written as a three-bit field of the advanced user register, and register backups bracket
 * measuring.
 */
namespace SensorViewer
{
    using System.ComponentModel;
    using System.Threading;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System;
    using System.Diagnostics;

    /// <summary>
    /// The class fills the base TitanProduct fields _Sensor, _PossibleMeasurements and
    /// _MeasurementChannel and overrides its measurement hooks; the Description attribute attaches
    /// a fixed label through System.ComponentModel.
    /// </summary>
    [Description("SDP6xx Product")]
    public class TitanSdp6xxProduct : TitanProduct
    {
        //*****************************************************************************
        //
        // Public functions
        //
        //*****************************************************************************

        /// <summary>
        /// Constructor for TitanSdp6xxProduct class
        /// </summary>
        /// <param name="aComHw">I2C communication hardware instance</param>
        /// <param name="aComProtocolConfig">I2C communication protocol configuration</param>
        public TitanSdp6xxProduct(IComHwI2c aComHw, ComProtocolConfigI2c aComProtocolConfig) : base(aComHw, aComProtocolConfig)
        {
        }

        /// <summary>
        /// Init the product interface
        /// </summary>
        public override void Load()
        {
            // Init sensor object
            _Sensor = new TitanSensor(I2cComHardware, I2cComProtocolConfig);

            // Set-up possible measurements
            _PossibleMeasurements.Clear();
            // _PossibleMeasurements is the allow-list that GetMeasureInfo, GetPossibleResolutions,
            // GetResolution and SetResolution search with IsEqual; a type missing here makes those
            // methods throw.
            _PossibleMeasurements.Add(new TitanSdp6xxProdMeasType(TitanSdp6xxProdMeasureID.DpMeasLinPa));
            // Inch of water reuses the pascal reading and multiplies it by 0.0040186, so it needs
            // the same scale factor as the pascal entry.
            _PossibleMeasurements.Add(new TitanSdp6xxProdMeasType(TitanSdp6xxProdMeasureID.DpMeasLinInchWater));
            // Raw ticks skip linearization and scaling, so the value is the unsigned 16-bit
            // measurand as read.
            _PossibleMeasurements.Add(new TitanSdp6xxProdMeasType(TitanSdp6xxProdMeasureID.DpMeasTickRaw));

            // Set-up measurement channels, maximum channel number is 2
            _MeasurementChannel = new ProdMeasType[2];
            // Channel 0 starts on the linearized pascal reading; MeasChNbrToTitanSdp6xxProdMeasId
            // casts this entry back, so each slot must hold a TitanSdp6xxProdMeasType or null.
            _MeasurementChannel[0] = new TitanSdp6xxProdMeasType(TitanSdp6xxProdMeasureID.DpMeasLinPa);

            // Disable channel 2 as it is not used
            _MeasurementChannel[1] = null;
        }

        /// <summary>
        /// Measure a channel
        /// </summary>
        /// <param name="aChannel">Channel number</param>
        /// <param name="aMeasValue">Unique measurement</param>
        /// <returns>Error code during the transaction layer communication</returns>
        public override AppLayerError.Type Measure(int aChannel, out MeasValue aMeasValue)
        {
            // Variable declaration
            AppLayerError.Type error = AppLayerError.Type.NoError;

            // Init data
            aMeasValue = null;

            // Check the aChannel number validity
            if ((aChannel < 0) || (aChannel >= _MeasurementChannel.Length))
            {
                // Valid channels are 0 and 1 after Load; any other number throws before the sensor
                // is touched, so no register backup is taken.
                throw new Exception("TitanSdp6xxProduct.Measure: the measure channel number (" + aChannel + ") is out of range.");
            }

            // Check if the requested measurement channel is enabled
            if (_MeasurementChannel[aChannel] == null)
            {
                // A null slot marks a disabled channel, which after Load is channel 1; the loop in
                // MeasureThread skips such slots instead of throwing.
                throw new Exception("TitanSdp6xxProduct.Measure: the measure channel #" + aChannel + " is disabled.");
            }

            // Back-up the sensor registers
            error = ((TitanSensor)Sensor).BackupRegisters();
            bool backupDone = error == AppLayerError.Type.NoError;

            // Get the measurement identifier
            TitanSdp6xxProdMeasureID measId = MeasChNbrToTitanSdp6xxProdMeasId(aChannel);

            // Configure the measure request
            if (error == AppLayerError.Type.NoError)
            {
                error = MeasureConfigure(measId);
            }
            // Each step runs only when all earlier steps succeeded, so the first failing step's
            // code is the one returned; if a step before MeasureGetMeasurand fails, aMeasValue
            // stays null.
            if (error == AppLayerError.Type.NoError)
            {
                // Get the information from the chip
                error = MeasureGetInfoFromSensor(measId);
            }
            // MeasureGetInfoFromSensor must come before MeasureGetMeasurand, because it refreshes
            // _CurrentScalingFactor, which the pascal and inch of water conversions divide by.
            if (error == AppLayerError.Type.NoError)
            {
                // Send the measure command
                error = MeasureSendMeasureCommand(measId);
            }
            // The measurand is read only after the measure command was accepted; RestoreRegisters
            // below runs whenever the backup succeeded, so the sensor registers are put back even
            // after a failed step.
            if (error == AppLayerError.Type.NoError)
            {
                // Get the measurand
                error = MeasureGetMeasurand(measId, out aMeasValue);
            }

            // Restore the sensor registers
            if (backupDone)
            {
                ((TitanSensor)Sensor).RestoreRegisters();
            }

            // Retrun the error status
            return error;
        }

        /// <summary>
        /// Get the measurement information
        /// </summary>
        /// <param name="aMeasurement">Measurement nn°</param>
        /// <param name="aMeasureInfo">Measurement information</param>
        /// <returns>Error code status during the transaction layer communication</returns>
        public override AppLayerError.Type GetMeasureInfo(ProdMeasType aMeasurement, out MeasureInfo aMeasureInfo)
        {
            // Check whether the requested measurement is available in the possible measurement list
            if (_PossibleMeasurements.Find(aMeasurement.IsEqual) == null)
            {
                // The check uses the measurement's IsEqual against the Load list, so an ID not
                // added in Load throws here before any sensor access.
                throw new Exception("TitanSdp6xxProduct.GetMeasureInfo: unknown measurement '" + aMeasurement + "'.");
            }

            // Variable declaration
            AppLayerError.Type error = AppLayerError.Type.NoError;
            // Filled by the sensor read in the two linear cases; the tick case never reads it.
            ushort ScalingFactorFlow;

            // Depending on the measurement requested
            switch (((TitanSdp6xxProdMeasType)aMeasurement).ID)
            {
                // Tick measurement of flow information
                case TitanSdp6xxProdMeasureID.DpMeasTickRaw:
                    // Initialise the return value
                    aMeasureInfo = new MeasureInfoTick();

                    // Set the measurement identifier
                    aMeasureInfo.ProdMeasType = aMeasurement;

                    // Set the measurement type limits
                    ((MeasureInfoTick)aMeasureInfo).MinVal = 0;
                    ((MeasureInfoTick)aMeasureInfo).MaxVal = 65535;

                    // Set the unit code
                    aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
                    // Ticks use a fixed unit code with prefix one and no time base, and limits 0
                    // to 65535 that match the unsigned 16-bit measurand reported by
                    // MeasureGetMeasurand.
                    aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.tick;
                    aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;

                    // Exit the case
                    break;

                // Linear measurement of volume flow information
                case TitanSdp6xxProdMeasureID.DpMeasLinPa:
                    // Initialise the return value
                    aMeasureInfo = new MeasureInfoLin();

                    // Set the measurement identifier
                    aMeasureInfo.ProdMeasType = aMeasurement;

                    // Get the scale factor for the flow
                    error = ((TitanSensor)Sensor).GetScaleFactorFlow(out ScalingFactorFlow);
                    // The limits follow from the signed 16-bit range divided by the scale factor.
                    // For example, a factor of 60 gives -32768/60 = -546.13 and 32767/60 = 546.12.
                    // A factor of 0 gives infinite limits.
                    if (error == AppLayerError.Type.NoError)
                    {
                        // Set the unit code
                        UnitCode unit;
                        // The pascal unit code is taken from the sensor's own unit read and
                        // replaces the whole UnitCode object, instead of setting its parts as the
                        // other two cases do.
                        error = ((TitanSensor)Sensor).GetFlowUnit(out unit);
                        if (error == AppLayerError.Type.NoError)
                        {
                            aMeasureInfo.UnitCode = unit;
                        }

                        // Set the measurement type limits
                        ((MeasureInfoLin)aMeasureInfo).MinVal = (float)Int16.MinValue / ScalingFactorFlow;
                        ((MeasureInfoLin)aMeasureInfo).MaxVal = (float)Int16.MaxValue / ScalingFactorFlow;
                    }

                    // Exit the case
                    break;

                // Linear measurement of volume flow information
                case TitanSdp6xxProdMeasureID.DpMeasLinInchWater:
                    // Initialise the return value
                    aMeasureInfo = new MeasureInfoLin();

                    // Set the measurement identifier
                    aMeasureInfo.ProdMeasType = aMeasurement;

                    // Get the scale factor for the flow
                    error = ((TitanSensor)Sensor).GetScaleFactorFlow(out ScalingFactorFlow);
                    // The limits are the same as in the pascal case, scaled by 0.0040186,
                    // the reciprocal of the 248.84 pascal per inch of water below; a factor of 60
                    // gives about -2.194 to 2.194. Here the unit code is fixed rather than read
                    // from the sensor.
                    if (error == AppLayerError.Type.NoError)
                    {
                        // Set the unit code, pascal convert to inch of water
						// Equation : Pa = Inch of water * 248.84
						// http://www.sensorland.com/HowPage051.html
                        aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
                        aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.inchH2O;
                        aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;

                        // Set the measurement type limits
                        ((MeasureInfoLin)aMeasureInfo).MinVal = ((float)Int16.MinValue / ScalingFactorFlow) * 0.0040186F;
                        ((MeasureInfoLin)aMeasureInfo).MaxVal = ((float)Int16.MaxValue / ScalingFactorFlow) * 0.0040186F;
                    }

                    // Exit the case
                    break;

                // Exception, unknown TitanSdp6xxProdMeasureID enum type
                default:

                    // Throw an exception
                    throw new Exception("TitanSdp6xxProduct.GetMeasureInfo: unknown TitanSdp6xxProdMeasureID enum.");
            }

            // Return the error status
            return error;
        }

        /// <summary>
        /// Get the different resolutions available for the specific measurement
        /// </summary>
        /// <param name="aMeasureType">Measurement identifier</param>
        /// <returns>Resolutions list</returns>
        public override List<int> GetPossibleResolutions(ProdMeasType aMeasureType)
        {
            // Initialisation
            List<int> resolutionList = new List<int>();

            // Check whether the requested measurement is available in the possible measurement list
            if (_PossibleMeasurements.Find(aMeasureType.IsEqual) == null)
            {
                // The validation matches the other public methods, so an unknown type throws
                // before the list is built.
                throw new Exception("TitanSdp6xxProduct.GetPossibleResolutions: unknown measurement type '" + aMeasureType + "'.");
            }

            // Depending on the given resolution id number
            TitanSdp6xxProdMeasureID enumProdMeasId = ((TitanSdp6xxProdMeasType)aMeasureType).ID;
            // All three readings share one converter, so they offer the same list; SetResolution
            // checks requests against this list, which limits it to 9 through 16 bits.
            switch (enumProdMeasId)
            {
                // Measurement 1.2 and 3
                case TitanSdp6xxProdMeasureID.DpMeasLinPa:
                case TitanSdp6xxProdMeasureID.DpMeasLinInchWater:
                case TitanSdp6xxProdMeasureID.DpMeasTickRaw:

                    // Add the available resolutions (ADC resolution from 9 to 16)
                    for (int resol = 9; resol <= 16; resol++)
                    {
                        // The loop yields eight values, 9 through 16, which match the eight codes
                        // 0 to 7 that fit in the three-bit field at bits 9 to 11 of the advanced
                        // user register.
                        resolutionList.Add(resol);
                    }

                    // Exit the case
                    break;

                // Exception, unknown TitanSdp6xxProdMeasureID enum type
                default:

                    // Throw an exception
                    throw new Exception("TitanSdp6xxProduct.GetPossibleResolutions: unknown TitanSdp6xxProdMeasureID enum value.");
            }

            // Return the resolution list
            return resolutionList;
        }

        /// <summary>
        /// Get the product instance measurement resolution
        /// </summary>
        /// <param name="aMeasureType">Measurement identifier</param>
        /// <param name="aResolution">Receive the actual resolution</param>
        /// <returns>Error code during the transaction layer communication</returns>
        public override AppLayerError.Type GetResolution(ProdMeasType aMeasureType, out int aResolution)
        {
            // Check whether the requested measurement is available in the possible measurement list
            if (_PossibleMeasurements.Find(aMeasureType.IsEqual) == null)
            {
                // Unknown types throw here; a failed register read instead returns its error code
                // with aResolution set to 0.
                throw new Exception("TitanSdp6xxProduct.GetResolution: unknown measurement type '" + aMeasureType + "'.");
            }

            // Variable declaration
            AppLayerError.Type error;
            // Holds the advanced user register, whose bits 9 to 11 (mask 0x0E00) store the
            // resolution minus 9.
            ushort readBackValue;

            // Read advanced user register
            error = ReadRegister(TitanSensor.TitanRegID.AdvUserReg, out readBackValue);

            // Check error status
            if (error == AppLayerError.Type.NoError)
            {
                // Extract the ADC resolution from the advanced user register readback data
                aResolution = (int)(readBackValue & 0x0E00) >> 9;

                // Depending on the given product id number
                TitanSdp6xxProdMeasureID enumProdMeasId = ((TitanSdp6xxProdMeasType)aMeasureType).ID;
                // The field is decoded before the switch, so the switch only adds the offset.
                // Example: a register value of 0x0A00 masks to 0x0A00, shifts to 5 and becomes 14
                // bits.
                switch (enumProdMeasId)
                {
                    // Measurement 1.2 and 3
                    case TitanSdp6xxProdMeasureID.DpMeasLinPa:
                    case TitanSdp6xxProdMeasureID.DpMeasLinInchWater:
                    case TitanSdp6xxProdMeasureID.DpMeasTickRaw:

                        // Add the offset to get the effective resolution
                        aResolution += 9;

                        // Exit the case
                        break;

                    // Exception, unknown TitanSdp6xxProdMeasureID enum type
                    default:

                        // Throw an exception
                        throw new Exception("TitanSdp6xxProduct.GetResolution: unknown TitanSdp6xxProdMeasureID enum value.");
                }
            }
            else
            {
                // Set to zero the resolution
                aResolution = 0;
            }

            // Return the error status
            return error;
        }

        /// <summary>
        /// Set the product instance measurement resolution
        /// </summary>
        /// <param name="aMeasureType">Measurement identifier</param>
        /// <param name="aResolution">Given resolution</param>
        /// <returns>Error code during the transaction layer communication</returns>
        public override AppLayerError.Type SetResolution(ProdMeasType aMeasureType, int aResolution)
        {
            // Check whether the requested measurement is available in the possible measurement list
            if (_PossibleMeasurements.Find(aMeasureType.IsEqual) == null)
            {
                // Both the measurement type and the bit count are checked before any I2C traffic,
                // so invalid input throws without changing the register.
                throw new Exception("TitanSdp6xxProduct.SetResolution: unknown measurement type '" + aMeasureType + "'.");
            }

            // Check whether the requested resolution is allow with the corresponding measurement type
            if (GetPossibleResolutions(aMeasureType).Contains(aResolution) == false)
            {
                // Throw an error
                throw new Exception("TitanSdp6xxProduct.SetResolution: resolution of " + aResolution + "bit is not possible with the measurement '" + aMeasureType + "'.");
            }

            // Variable declaration
            AppLayerError.Type error;
            // Read-modify-write: the register is read first so that only the three resolution bits
            // change and the other bits are written back as read; if the read fails, nothing is
            // written and its error is returned.
            ushort readBackValue;

            // Read advanced user register
            error = ReadRegister(TitanSensor.TitanRegID.AdvUserReg, out readBackValue);

            // Check error status
            if (error == AppLayerError.Type.NoError)
            {
                // Mask the ADC resolution
                readBackValue = (ushort)((int)readBackValue & ~0x0E00);

                // Depending on the given product id number
                TitanSdp6xxProdMeasureID enumProdMeasId = ((TitanSdp6xxProdMeasType)aMeasureType).ID;
                // The resolution is stored as its offset from 9, shifted into bits 9 to 11; 12
                // bits gives (12 - 9) << 9 = 0x0600, and 16 bits gives 7 << 9 = 0x0E00, the full
                // mask.
                switch (enumProdMeasId)
                {
                    // Measurement 1.2 and 3
                    case TitanSdp6xxProdMeasureID.DpMeasLinPa:
                    case TitanSdp6xxProdMeasureID.DpMeasLinInchWater:
                    case TitanSdp6xxProdMeasureID.DpMeasTickRaw:

                        // Set the ADC resolution
                        readBackValue |= (ushort)(((ushort)aResolution - 9) << 9);

                        // Exit the case
                        break;

                    // Exception, unknown TitanSdp6xxProdMeasureID enum type
                    default:

                        // Throw an exception
                        throw new Exception("TitanSdp6xxProduct.SetResolution: unknown TitanSdp6xxProdMeasureID enum value.");
                }

                // Write the new advanced user register
                error = WriteRegister(TitanSensor.TitanRegID.AdvUserReg, readBackValue);
            }

            // Return the error status
            return error;
        }

        //*****************************************************************************
        //
        // Private functions
        //
        //*****************************************************************************

        /// <summary>
        /// Async continuous measurements thread
        /// </summary>
        /// <param name="aMeasureThreadData">Thread argument</param>
        protected override void MeasureThread(object aMeasureThreadData)
        {
            // Runs on the measurement thread until MeasureThreadStopRequested is set. Any
            // exception, including the one thrown when initialisation fails, ends the loop and is
            // shown in a message box; the finally block then restores the sensor registers and
            // clears _MeasureThreadRunning on every exit path.
            try
            {
                ///////////////////////////////////////////////////////////////
                // Variables declaration
                ///////////////////////////////////////////////////////////////

                // Chronometer used to pace the measurement
                Stopwatch MeasureThreadLoopChrono = new Stopwatch();

                // Thread error flag
                bool ThreadError = false;

                // Application error code from the transaction layer
                AppLayerError.Type AppErrCode = AppLayerError.Type.NoError;

                // First measurement flag
                bool FirstMeasure = true;

                // Logic to detect if we are changing measurement
                bool LastMeasureError = false;
                // Set after any pass with an error; it forces the next pass to rerun
                // MeasureConfigure, MeasureGetInfoFromSensor and MeasureSendMeasureCommand instead
                // of only reading the measurand.
                bool RestoreRestoreRegisters = false;

                // Measurand raw value
                MeasValue MeasureMeasurandRawValue = new MeasValTick(0);
                // Together with FirstMeasure and RestoreRestoreRegisters, LastMeasureId decides
                // whether a pass must reconfigure; with one enabled channel it differs from the
                // current ID only when that channel's measurement has changed.
                TitanSdp6xxProdMeasureID LastMeasureId = TitanSdp6xxProdMeasureID.DpMeasLinPa;
                // Measure sample number
                UInt64 MeasSampleNumber = 0;

                // Measurement sample dictionnary
                Dictionary<int, MeasSample> MeasSampleDictionnary = new Dictionary<int, MeasSample>();

                // Create the sensor data class routing measurements acquired from the chip to the application
                var EnabledMeasureChannelList = GetListOfEnabledMeasureChannels();
                // MeasEventData gathers samples for the enabled channels only; it is cloned and
                // cleared each time an event is sent, so the loop keeps writing into the same
                // instance.
                MeasEventData SensorAcqData = new MeasEventData(EnabledMeasureChannelList);

                // Set the timestamp format
                SensorAcqData.TimeStampFormat = TimeStampFormat;

                // Define the measurement sample date time current value
                DateTimePrecise MeasSampleDateTimeNow = new DateTimePrecise(10);

                // Stop watch for the time sampling
                Stopwatch RefreshTimingStopWatch = new Stopwatch();
                // This stopwatch paces event sending; it is separate from MeasureThreadLoopChrono,
                // which paces the measurement loop itself.
                RefreshTimingStopWatch.Start();

                ///////////////////////////////////////////////////////////////
                // Initialise the measurement configuration
                ///////////////////////////////////////////////////////////////

                // Apply the sensor initialisation for each enabled measurement channels and get the units
                foreach (int EnabledMeasChannel in EnabledMeasureChannelList)
                {
                    // Get the measurement information
                    MeasureInfo ChannelMeasureInfo;
                    // Each enabled channel's unit and limits are read once before the loop; a
                    // failure only sets ThreadError, so the remaining channels are still tried
                    // before the thread gives up.
                    AppErrCode = GetMeasureInfo(EnabledMeasChannel, out ChannelMeasureInfo);
                    if (AppErrCode != AppLayerError.Type.NoError)
                    {
                        ThreadError = true;
                    }
                    else
                    {
                        // Set the associated measurement type
                        ChannelMeasureInfo.ProdMeasType = (ProdMeasType)_MeasurementChannel[EnabledMeasChannel].Clone();

                        // Copy the measurement information
                        SensorAcqData.SetMeasureChannelInfo(EnabledMeasChannel, ChannelMeasureInfo);
                    }
                }

                ///////////////////////////////////////////////////////////////
                // Start the measurement
                ///////////////////////////////////////////////////////////////

                // Start measurement loop chrono
                MeasureThreadLoopChrono.Start();

                // Store the synchronisation reference if the timestamp is relative
                DateTime SynchroDateTimeRef;
                // The reference is subtracted from every sample time: a zero-tick DateTime leaves
                // absolute times unchanged, while capturing Now makes relative times start near
                // zero, so a sample taken 1.5 s after start is stamped 1.5 s.
                if (TimeStampFormat == TimeInfoFormat.Absolute)
                {
                    SynchroDateTimeRef = new DateTime(0);
                }
                else
                {
                    SynchroDateTimeRef = MeasSampleDateTimeNow.Now;
                }

                // Back-up registers
                if (((TitanSensor)Sensor).BackupRegisters() != AppLayerError.Type.NoError)
                {
                    // A failed backup also counts as an initialisation failure and stops the
                    // thread before any measurement.
                    ThreadError = true;
                }

                // Test if the sensors initialisation end suddenly
                if (ThreadError)
                {
                    // Set the thread stop flag
                    MeasureThreadStopRequested = true;

                    // Send a system task event
                    SendAfterMeasureThreadStopedEvent();

                    // Let the event processing before causing an exception
                    Application.DoEvents();

                    // Exit the measurement thread
                    throw new Exception("Could not initialize the sensor devices.");
                }

                ///////////////////////////////////////////////////////////////
                // Set the measurement loop until a stop is requested
                ///////////////////////////////////////////////////////////////
                while (MeasureThreadStopRequested == false)
                {
                    ///////////////////////////////////////////////////////////////////
                    // Get time before the sample
                    ///////////////////////////////////////////////////////////////////

                    // Get the current date and time
                    DateTime CurrentTime = new DateTime((MeasSampleDateTimeNow.Now - SynchroDateTimeRef).Ticks);

                    ///////////////////////////////////////////////////////////////
                    // Enabled measurement channels
                    ///////////////////////////////////////////////////////////////

                    for (int EnabledMeasChannelNbr = 0; EnabledMeasChannelNbr < _MeasurementChannel.Length; EnabledMeasChannelNbr++)
                    {
                        // Skip the disabled measurement channels
                        if (_MeasurementChannel[EnabledMeasChannelNbr] == null)
                        {
                            // Disabled slots add no entry to the sample dictionary, so each sample
                            // carries only the enabled channels.
                            continue;
                        }

                        // Send commands and get the measurement
                        TitanSdp6xxProdMeasureID CurrentMeasId = MeasChNbrToTitanSdp6xxProdMeasId(EnabledMeasChannelNbr);
                        // Setup is skipped on ordinary passes, which rely on the flow measure
                        // command sent earlier staying in effect and only read the measurand; it
                        // is redone on the first pass, after an error, or when the measurement ID
                        // differs from the previous one.
                        if (FirstMeasure || RestoreRestoreRegisters || CurrentMeasId != LastMeasureId)
                        {
                            AppErrCode = MeasureConfigure(CurrentMeasId);
                        }
                        // When setup was skipped, AppErrCode still holds NoError, because a
                        // channel that ends with an error sets RestoreRestoreRegisters, and that
                        // forces the next channel processed to overwrite the code in
                        // MeasureConfigure.
                        if (AppErrCode == AppLayerError.Type.NoError)
                        {
                            if (FirstMeasure || RestoreRestoreRegisters || CurrentMeasId != LastMeasureId)
                            {
                                // The scale factor is reread on the first pass, after an error or
                                // when the measurement ID changes; other passes reuse
                                // _CurrentScalingFactor.
                                AppErrCode = MeasureGetInfoFromSensor(CurrentMeasId);
                            }
                        }

                        if (AppErrCode == AppLayerError.Type.NoError)
                        {
                            if (FirstMeasure || RestoreRestoreRegisters || CurrentMeasId != LastMeasureId)
                            {
                                // Resent whenever MeasureConfigure ran, because the setup must be
                                // in place before the command that starts measuring.
                                AppErrCode = MeasureSendMeasureCommand(CurrentMeasId);
                            }
                        }

                        if (AppErrCode == AppLayerError.Type.NoError)
                        {
                            // If a step before this read failed, MeasureMeasurandRawValue keeps
                            // the previous pass's value (a zero tick on the first pass), and that
                            // value is stored with the error code; if the read itself fails, a
                            // zero value of the requested kind is stored.
                            AppErrCode = MeasureGetMeasurand(CurrentMeasId, out MeasureMeasurandRawValue);
                        }
                        // Dictionary keys are channel numbers, and the dictionary is cleared after
                        // each pass, so each channel is added once per pass.
                        LastMeasureId = CurrentMeasId;

                        // Create a new measurement sample and add it to the measurement sample dictionnary
                        MeasSampleDictionnary.Add(EnabledMeasChannelNbr, new MeasSample(AppErrCode, (MeasValue)MeasureMeasurandRawValue.Clone()));

                        // Test if a communication error occured
                        if ((AppErrCode != AppLayerError.Type.NoError) || LastMeasureError)
                        {
                            // Restore the last register
                            if (((TitanSensor)Sensor).RestoreRegisters() != AppLayerError.Type.NoError)
                            {
                                // LastMeasureError remembers a failed restore; while it is set,
                                // the restore is retried on every following pass, even a
                                // successful one, until a restore returns NoError.
                                LastMeasureError = true;
                            }
                            else
                            {
                                LastMeasureError = false;
                            }

                            // Store the current measurement error status
                            RestoreRestoreRegisters = true;
                        }
                        else
                        {
                            // Only a pass with no error and no pending restore retry clears the
                            // flag, which returns the loop to passes that just read the measurand.
                            RestoreRestoreRegisters = false;
                        }
                    }

                    ///////////////////////////////////////////////////////////////
                    // Add the sample to the sensor acquisition data structure
                    ///////////////////////////////////////////////////////////////

                    // Add the data
                    SensorAcqData.Add(MeasSampleNumber, CurrentTime, MeasSampleDictionnary);

                    // Clear the measurement dictionnary
                    MeasSampleDictionnary.Clear();

                    // Increment the sample number
                    MeasSampleNumber += 1;

                    ///////////////////////////////////////////////////////////////
                    // Send all sensor acquisition event after the defined delay
                    ///////////////////////////////////////////////////////////////

                    if (RefreshTimingStopWatch.ElapsedMilliseconds >= MeasureDataEventIntervalMinMs)
                    {
                        // Send event if there are data to send
                        if (SensorAcqData.NoOfEntries > 0)
                        {
                            // A clone is sent so that the buffer can be cleared and refilled while
                            // the receiver keeps the sent batch; with an interval of, say, 100 ms
                            // and a 10 ms loop, each event carries about ten samples.
                            SendNewMeasureDataEvent((MeasEventData)SensorAcqData.Clone());
                            SensorAcqData.Clear();
                        }

                        // Reset and restart chono
                        RefreshTimingStopWatch.Reset();
                        // The stopwatch restarts even when nothing was sent, so the interval runs
                        // from the last check rather than from the last event.
                        RefreshTimingStopWatch.Start();
                    }

                    // Clear the first measurement command flag
                    if (FirstMeasure)
                    {
                        FirstMeasure = false;
                    }

                    // While loop delay
                    while ((MeasureThreadLoopChrono.ElapsedMilliseconds < MeasureThreadLoopDelayMs) && (MeasureThreadStopRequested == false))
                    {
                        // Waits out the rest of the loop period in 1 ms sleeps and checks the stop
                        // flag each time, so a stop request ends the wait early; a pass slower
                        // than MeasureThreadLoopDelayMs does not wait at all.
                        Thread.Sleep(1);
                    }

                    // Reset and restart chrono
                    MeasureThreadLoopChrono.Reset();
                    // The chrono restarts after the wait, so each period covers the measurement
                    // work plus the wait, which keeps samples about MeasureThreadLoopDelayMs
                    // apart.
                    MeasureThreadLoopChrono.Start();
                }
            }
            catch (Exception Error)
            {
                // Show the error message box
                MessageBox.Show("Error: " + Error.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Clear the variable flags
                ((TitanSensor)Sensor).RestoreRegisters();
                // Cleared last, so the running flag drops only after the register restore has been
                // attempted.
                _MeasureThreadRunning = false;
            }
        }

        /// <summary>
        /// Private function used to set the corresponding sensor operation mode
        /// </summary>
        /// <param name="aMeasId">Measurement type</param>
        /// <returns>Error code from the transaction layer communication</returns>
        private AppLayerError.Type MeasureConfigure(TitanSdp6xxProdMeasureID aMeasId)
        {
            // Small variable declaration
            AppLayerError.Type error = AppLayerError.Type.NoError;

            // First set up the chip for a master hold measurement
            error = ((TitanSensor)Sensor).SetupChipForMasterholdMeasurement();
            // Linearization is set only after the master hold setup succeeds; a failure there is
            // returned and linearization is left untouched.
            if (error == AppLayerError.Type.NoError)
            {
                // Select the appropriate action depending on enumerative
                switch (aMeasId)
                {
                    // Measurement 1
                    case TitanSdp6xxProdMeasureID.DpMeasLinPa:
                    // Both linear readings use the sensor's linearization and differ only in the
                    // factor applied in MeasureGetMeasurand; raw ticks turn it off.
                    case TitanSdp6xxProdMeasureID.DpMeasLinInchWater:
                        // Use linearization function
                        error = ((TitanSensor)Sensor).EnableFlowLinearization();

                        // Exit the case
                        break;

                    // Measurement 2
                    case TitanSdp6xxProdMeasureID.DpMeasTickRaw:

                        // Do not use the linearization function
                        error = ((TitanSensor)Sensor).DisableFlowLinearization();

                        // Exit the case
                        break;

                    // This throws rather than returning an error code, so an unknown ID escapes
                    // Measure and, inside MeasureThread, ends the loop through its catch block.
                    default:
                        // Throw an exception
                        throw new Exception("TitanSdp6xxProduct.MeasureConfigure: MeasureConfigure() function does not support the requested measurement.");
                }
            }

            // Return the error status
            return error;
        }

        /// <summary>
        /// Private function used to collect the unit and scaling factors from the different registers
        /// </summary>
        /// <param name="aMeasId">Measurement type</param>
        /// <returns>Error code from the transaction layer communication</returns>
        private AppLayerError.Type MeasureGetInfoFromSensor(TitanSdp6xxProdMeasureID aMeasId)
        {
            // Small variable declaration
            AppLayerError.Type error = AppLayerError.Type.NoError;

            // Select the appropriate action depending on enumerative
            switch (aMeasId)
            {
                // Measurement 1
                case TitanSdp6xxProdMeasureID.DpMeasLinPa:
                // Stores the factor in _CurrentScalingFactor, which MeasureGetMeasurand divides
                // by; on a failed read the previous factor is kept.
                case TitanSdp6xxProdMeasureID.DpMeasLinInchWater:

                    // Variable declaration
                    ushort RawScalingFactorFlow;

                    // Get scale factor for flowrate at different measurements modes
                    error = ((TitanSensor)Sensor).GetScaleFactorFlow(out RawScalingFactorFlow);
                    if (error == AppLayerError.Type.NoError)
                    {
                        // Set the scaling factor variable
                        _CurrentScalingFactor = RawScalingFactorFlow;
                    }

                    // Exit the case
                    break;

                // Measurement 2
                case TitanSdp6xxProdMeasureID.DpMeasTickRaw:

                    // Nothing to collect for the raw measurement
                    break;

                default:
                    // Throw an exception
                    throw new Exception("TitanSdp6xxProduct.MeasureGetInfoFromSensor: MeasureGetInfoFromSensor() function does not support the requested measurement.");
            }

            // Return the error status
            return error;
        }

        /// <summary>
        /// Private function used to request the different measurements
        /// </summary>
        /// <param name="aMeasId">Measurement type</param>
        /// <returns>Error code from the transaction layer communication</returns>
        private AppLayerError.Type MeasureSendMeasureCommand(TitanSdp6xxProdMeasureID aMeasId)
        {
            // Variable declaration
            AppLayerError.Type error;

            // Select the appropriate action depending on enumerative
            switch (aMeasId)
            {
                // Measurement 1
                case TitanSdp6xxProdMeasureID.DpMeasLinPa:
                // All readings use the one flow measure command; the difference between linear and
                // raw values comes from the linearization set by MeasureConfigure.
                case TitanSdp6xxProdMeasureID.DpMeasLinInchWater:
                case TitanSdp6xxProdMeasureID.DpMeasTickRaw:

                    // Send continous measurement flow command
                    error = ((TitanSensor)Sensor).SendMeasureCommand(TitanSensor.TitanMeasureID.FlowMeas);

                    // Exit the case
                    break;

                default:
                    // Throw an exception
                    throw new Exception("TitanSdp6xxProduct.MeasureSendMeasureCommand: MeasureSendMeasureCommand() function does not support the requested measurement.");
            }

            // Return the error status
            return error;
        }

        /// <summary>
        /// Private function used to read a measurement value
        /// </summary>
        /// <param name="aMeasId">Measurement type</param>
        /// <param name="aMeasValue">Measurement value</param>
        /// <returns>Error code from the transaction layer communication</returns>
        private AppLayerError.Type MeasureGetMeasurand(TitanSdp6xxProdMeasureID aMeasId, out MeasValue aMeasValue)
        {
            // Variable declaration
            AppLayerError.Type error = AppLayerError.Type.NoError;
            // The sensor's 16-bit word, read as unsigned; the linear cases reinterpret it in
            // TwosComp as a signed two's complement value.
            ushort RawData;
            int TwosComp;

            // Depending on which measurement we are making
            switch (aMeasId)
            {
                // Example: raw 0xFFCE has bit 15 set, so 65486 - 65536 = -50, and with a scale
                // factor of 60 the value is about -0.833 Pa. The division is done in float, so a
                // zero factor gives an infinite or NaN value instead of an exception.
                case TitanSdp6xxProdMeasureID.DpMeasLinPa:
                    // Initialise the return value
                    aMeasValue = new MeasValLin(0);

                    // Get volume flow information
                    error = ((TitanSensor)Sensor).ReadMeasurand(out RawData);

                    // Check error code
                    if (error == AppLayerError.Type.NoError)
                    {
                        // Compute the two's complement
                        if ((RawData & 0x8000) == 0x8000)
                        {
                            // Subtracting 0x10000 maps 0x8000 to 0xFFFF onto -32768 to -1.
                            TwosComp = RawData - 0x10000;
                        }
                        else
                        {
                            // Words 0x0000 to 0x7FFF are already non-negative and keep their
                            // value.
                            TwosComp = RawData;
                        }

                        // Unscale raw value with the given scaling factor
                        // Scaling depends on the sensor and the chosen medium.
                        ((MeasValLin)aMeasValue).Value = ((float)TwosComp / (float)_CurrentScalingFactor);
                    }

                    break;
                
                // Same decoding as the pascal case, then multiplied by 0.0040186; the raw word
                // 0xFFCE with a factor of 60 gives about -0.00335 inch of water.
                case TitanSdp6xxProdMeasureID.DpMeasLinInchWater:
                    // Initialise the return value
                    aMeasValue = new MeasValLin(0);

                    // Get volume flow information
                    error = ((TitanSensor)Sensor).ReadMeasurand(out RawData);

                    // Check error code
                    if (error == AppLayerError.Type.NoError)
                    {
                        // Compute the two's complement
                        if ((RawData & 0x8000) == 0x8000)
                        {
                            TwosComp = RawData - 0x10000;
                        }
                        else
                        {
                            TwosComp = RawData;
                        }

                        // Unscale raw value with the given scaling factor along with conversion from pascal to inch of water
                        // Scaling depends on the sensor and the chosen medium.
                        ((MeasValLin)aMeasValue).Value = ((float)TwosComp / (float)_CurrentScalingFactor) * 0.0040186F;
                    }
                    // The raw case below stores the word unsigned, so 0xFFCE reads as 65486 ticks,
                    // within the 0 to 65535 limits set by GetMeasureInfo.
                    break;

                // Tick measurement of flow information
                case TitanSdp6xxProdMeasureID.DpMeasTickRaw:

                    // Initialise the return value
                    aMeasValue = new MeasValTick(0);

                    // Get volume flow information
                    error = ((TitanSensor)Sensor).ReadMeasurand(out RawData);

                    // Check error code
                    if (error == AppLayerError.Type.NoError)
                    {
                        // Set the measurement information
                        ((MeasValTick)aMeasValue).Value = RawData;
                    }

                    // Exit the case
                    break;

                // Exception, unknown TitanSdp6xxProdMeasureID enum type
                default:

                    // Throw an exception
                    throw new Exception("TitanSdp6xxProduct.MeasureGetMeasurand: MeasureGetMeasurand() function does not support the requested measurement.");
            }

            // Return the error status
            return error;
        }

        /// <summary>
        /// Convert the measurement channel number to the SDP6xx identifier
        /// </summary>
        /// <param name="aMeasChannelNbr">Measurement channel number</param>
        /// <returns>SDP6xx product identifier</returns>
        private TitanSdp6xxProdMeasureID MeasChNbrToTitanSdp6xxProdMeasId(int aMeasChannelNbr)
        {
            // Callers check the slot for null first; a null slot would raise
            // NullReferenceException, and a slot holding another measurement type would raise
            // InvalidCastException.
            return ((TitanSdp6xxProdMeasType)_MeasurementChannel[aMeasChannelNbr]).ID;
        }
    }
}
