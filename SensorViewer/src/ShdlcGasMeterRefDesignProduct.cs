/*
 * Drives one gas-meter reference board through a GasmeterDevice and turns its readings into viewer
 * samples. Load reads the product subtype and, from it, fixes the sensor variant (Titan or Eris),
 * the set of offered measurements and a 9-slot channel layout, then writes default intervals to
 * the board. MeasureThread polls the board's volume counter and emits one sample each time that
 * counter advances, converting device units to the user's units with ConvertUnit.
 * CreateMeasureEventData and the two AddMeasureEventData methods must use the same channel numbers
 * that Load puts in _MeasurementChannel. The measurement thread and the public
 * ManualGasRecognitionRequest property share a small state machine for triggering gas recognition
 * by hand.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using Melmevan.SHDLC;
using Melmevan.SHDLC.GasmeterRefDesign;

namespace SensorViewer
{
    /// <summary>
    /// Load must run before any property or measurement call, because the interval properties and
    /// every device read go through _Device, which exists only between Load and ShutDown.
    /// </summary>
    [System.ComponentModel.Description("Gasmeter Reference Design (SHDLC)")]
    public class ShdlcGasMeterRefDesignProduct : SensorProductShdlc
    {
        // Member variables
        private GasmeterDevice _Device;
        /// <summary>
        /// Fixed unit in which the board reports flow; it is the source unit for flow in
        /// ConvertUnit and the unit shown on the FlowDevice channel.
        /// </summary>
        private UnitCode _DeviceFlowUnit;
        /// <summary>
        /// Fixed unit in which the board reports volume, with a kilo prefix, so device volumes are
        /// scaled when converted to the default plain normLiter user unit.
        /// </summary>
        private UnitCode _DeviceVolumeUnit;

        /// <summary>
        /// Set once in Load from the device's product subtype; it selects the channel layout, the
        /// event data shape and the per-sample builder used in MeasureThread.
        /// </summary>
        private SensorType _UsedSensorType;
        /// <summary>
        /// Target unit for user flow; MeasureThread reads it through the property on every sample,
        /// so a change takes effect on the next emitted sample.
        /// </summary>
        private UnitCode _UserUnitCodeFlow;
        /// <summary>
        /// Target unit for user volume, read on every sample like the flow unit.
        /// </summary>
        private UnitCode _UserUnitCodeVolume;
        /// <summary>
        /// Shared between the public property and the measurement thread. Nothing in this class
        /// sets GasRecognitionRequested; that value arrives through the property, and the thread
        /// moves it to Started and then back to Idle.
        /// </summary>
        private ManualGasRecognitionState _ManualGasRecognitionRequest;

        // enum
        public enum SensorType
        {
            /// <summary>
            /// Matches product subtype 0 in Load.
            /// </summary>
            Titan,
            /// <summary>
            /// Matches product subtype 1 in Load.
            /// </summary>
            Eris
        }
        /// <summary>
        /// Steps of a manual gas recognition: Idle means nothing is pending, Requested means a
        /// trigger should be sent on the next loop pass, and Started means the trigger was sent and
        /// the thread is waiting for the recognition counter to advance.
        /// </summary>
        public enum ManualGasRecognitionState
        {
            GasRecognitionIdle,
            GasRecognitionRequested,
            GasRecognitionStarted
        }

        #region Interface methods

        /// <summary>
        /// Sets the com hardware object.
        /// </summary>
        /// <param name="aComHw"></param>
        public ShdlcGasMeterRefDesignProduct(IComHwShdlc aComHw, ComProtocolConfigShdlc aComProtocolConfig) :
            base(aComHw, aComProtocolConfig)
        {
        }

        /// <summary>
        /// Method called from SensorViewer to load the selected product.
        /// </summary>
        public override void Load()
        {
            // Opens the device on the shared SHDLC connection at the address from the protocol
            // configuration; the device properties queried below need this object.
            _Device = new GasmeterDevice(ShdlcComHardware.GetShdlcConnection(), ShdlcComProtocolConfig.DeviceAddress);

            // check the subproduct type
            switch (_Device.ProductSubType)
            {
                // Only subtypes 0 and 1 are accepted; any other value throws after _Device has
                // been assigned but before the measurement layout is built.
                case 0:
                    _UsedSensorType = SensorType.Titan;
                    break;
                case 1:
                    _UsedSensorType = SensorType.Eris;
                    break;
                default:
                    throw new Exception("Unknown product subtype. Only 0 (Titan) and 1 (Eris) known.");
            }

            // Set the measurements based on sensor type
            switch (GetSensorType())
            {
                // Titan offers seven measurements. The channel array always has 9 slots so a
                // channel number keeps one meaning across variants; for Titan, slots 6 and 8 stay
                // null.
                case SensorType.Titan:
                    _PossibleMeasurements.Clear();
                    _PossibleMeasurements.Add(new ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasureID.FlowDevice));
                    _PossibleMeasurements.Add(new ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasureID.FlowUser));
                    _PossibleMeasurements.Add(new ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasureID.VolumeDevice));
                    _PossibleMeasurements.Add(new ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasureID.VolumeUser));
                    _PossibleMeasurements.Add(new ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasureID.GasRec_K));
                    _PossibleMeasurements.Add(new ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasureID.GasRec_CF));
                    _PossibleMeasurements.Add(new ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasureID.GasRec_LUT));
                    // By default the channel 6 (GasRec_CFF) will not be measurement, because;
                    // GasRec_CF and GasRec_CFF are overlap in terms of information. So if GasRec_CF availabe,
                    // GasRec_CFF is already available and unnecessary.
                    // If there are enough channel and user wants to measure in a channel this values,
                    // the channel might/will be selectable through datalogger
                    _MeasurementChannel = new ProdMeasType[9];
                    // The array index is the channel number, and the same numbers (0 to 5 and 7)
                    // are used by CreateMeasureEventData and AddMeasureEventDataTitan.
                    _MeasurementChannel[0] = new ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasureID.FlowDevice);
                    _MeasurementChannel[1] = new ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasureID.FlowUser);
                    _MeasurementChannel[2] = new ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasureID.VolumeDevice);
                    _MeasurementChannel[3] = new ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasureID.VolumeUser);
                    _MeasurementChannel[4] = new ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasureID.GasRec_K);
                    _MeasurementChannel[5] = new ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasureID.GasRec_CF);
                    // Slot 6 is skipped, so GasRec_LUT sits on channel 7 while it is the seventh
                    // entry (position 6) of _PossibleMeasurements.
                    _MeasurementChannel[7] = new ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasureID.GasRec_LUT);
                    break;
                // Eris shares channels 0 to 4 with Titan and adds the recognized gas name as text;
                // slots 5 to 7 stay null and UsedGas sits on channel 8.
                case SensorType.Eris:
                    _PossibleMeasurements.Clear();
                    _PossibleMeasurements.Add(new ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasureID.FlowDevice));
                    _PossibleMeasurements.Add(new ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasureID.FlowUser));
                    _PossibleMeasurements.Add(new ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasureID.VolumeDevice));
                    _PossibleMeasurements.Add(new ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasureID.VolumeUser));
                    _PossibleMeasurements.Add(new ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasureID.GasRec_K));
                    _PossibleMeasurements.Add(new ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasureID.UsedGas));
                    // A fresh array replaces any layout left from an earlier Load, just as the
                    // Clear calls above reset the measurement list.
                    _MeasurementChannel = new ProdMeasType[9];
                    _MeasurementChannel[0] = new ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasureID.FlowDevice);
                    _MeasurementChannel[1] = new ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasureID.FlowUser);
                    _MeasurementChannel[2] = new ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasureID.VolumeDevice);
                    _MeasurementChannel[3] = new ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasureID.VolumeUser);
                    _MeasurementChannel[4] = new ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasureID.GasRec_K);
                    _MeasurementChannel[8] = new ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasureID.UsedGas);
                    break;
                default:
                    throw new Exception("Unknown sensor type (only Titan and Eris known).");
            }

            // The board reports flow in normLiter per minute and volume in kilo normLiter; both
            // are fixed here and never changed in this class.
            _DeviceFlowUnit = new UnitCode(Prefix.PrefixEnum.one, Unit.UnitEnum.normLiter, TimeBase.TimeBaseEnum.perMinute);
            _DeviceVolumeUnit = new UnitCode(Prefix.PrefixEnum.kilo, Unit.UnitEnum.normLiter, TimeBase.TimeBaseEnum.none);
            // The default user units differ from the device units only by the volume prefix. If
            // the kilo prefix reads as 1000 and one as 1, a device volume of 1.5 shows as 1.5 *
            // 1000 / 1 = 1500 on the VolumeUser channel, while flow passes through unchanged.
            UserUnitCodeFlow = new UnitCode(Prefix.PrefixEnum.one, Unit.UnitEnum.normLiter, TimeBase.TimeBaseEnum.perMinute);
            UserUnitCodeVolume = new UnitCode(Prefix.PrefixEnum.one, Unit.UnitEnum.normLiter, TimeBase.TimeBaseEnum.none);

            // Set default measurement interval
            QuickMeasureIntervalMs = 1000;
            // These setters write straight to the board, so Load sends three configuration writes
            // here; they must come after _Device is created.
            AccurateMeasureIntervalMs = 2000;
            // Sets the board's gas recognition cycle to 120, in the seconds unit that the property
            // name states.
            GasRecognitionIntervalS = 120;
        }

        /// <summary>
        /// Method called from SensorViewer to shutdown the product.
        /// A measurement may be running in the measurement thread of the main form;
        /// Shutdown the measurement thread first.
        /// </summary>
        public override void ShutDown()
        {
            // Stops the measurement thread first, because the loop keeps reading through _Device
            // and would hit a null reference once it is cleared.
            if (MeasureThreadRunning)
            {
                StopMeasureThread();
            }

            // After this, every device-backed property and method throws until Load runs again.
            _Device = null;
        }

        /// <summary>
        /// This method returns the measurement information for a given channel.
        /// </summary>
        /// <param name="aChannel">Measurement channel (index starts at 0)</param>
        /// <param name="aMeasureInfo">Measurement information for the given channel.</param>
        /// <returns>Error type.</returns>
        public override AppLayerError.Type GetMeasureInfo(int aChannel, out MeasureInfo aMeasureInfo)
        {
            // aChannel is a position in _PossibleMeasurements, not a slot of _MeasurementChannel;
            // for Titan, position 6 is GasRec_LUT, which sits on channel 7. An index outside the
            // list throws ArgumentOutOfRangeException from the List indexer.
            return GetMeasureInfo(_PossibleMeasurements[aChannel], out aMeasureInfo);
        }

        /// <summary>
        /// This method returns the measurement information for a given measurement type (flow, volume,...).
        /// </summary>
        /// <param name="aMeasurement">Measurement type.</param>
        /// <param name="aMeasureInfo">Measurement information for the given measurement type.</param>
        /// <returns>Error type.</returns>
        public override AppLayerError.Type GetMeasureInfo(ProdMeasType aMeasurement, out MeasureInfo aMeasureInfo)
        {
            // aMeasurement.IsEqual is used as the Find predicate, so only measurements offered by
            // the loaded variant pass; for example, asking for UsedGas on a Titan throws here.
            if (_PossibleMeasurements.Find(aMeasurement.IsEqual) == null)
            {
                throw new Exception("ScGasMeterRefDesignProduct.GetMeasureInfo: unknown measurement '" + aMeasurement + "'.");
            }

            // The cast expects the product's own measurement type; each case builds a fresh
            // MeasureInfo, so callers never share an instance.
            switch (((ShdlcGasMeterRefDesignProdMeasType)aMeasurement).ID)
            {
                case ShdlcGasMeterRefDesignProdMeasureID.FlowDevice:
                    // Linear info with a 0 to 1 range; every linear channel below uses the same
                    // range, whatever its unit.
                    aMeasureInfo = new MeasureInfoLin();
                    aMeasureInfo.ProdMeasType = aMeasurement;
                    aMeasureInfo.UnitCode = _DeviceFlowUnit;
                    ((MeasureInfoLin)aMeasureInfo).MinVal = 0;
                    ((MeasureInfoLin)aMeasureInfo).MaxVal = 1;
                    break;

                case ShdlcGasMeterRefDesignProdMeasureID.FlowUser:
                    aMeasureInfo = new MeasureInfoLin();
                    aMeasureInfo.ProdMeasType = aMeasurement;
                    // Reads the user unit through the property, so info fetched after a unit
                    // change already shows the new unit.
                    aMeasureInfo.UnitCode = UserUnitCodeFlow;
                    ((MeasureInfoLin)aMeasureInfo).MinVal = 0;
                    ((MeasureInfoLin)aMeasureInfo).MaxVal = 1;
                    break;

                case ShdlcGasMeterRefDesignProdMeasureID.VolumeDevice:
                    aMeasureInfo = new MeasureInfoLin();
                    aMeasureInfo.ProdMeasType = aMeasurement;
                    aMeasureInfo.UnitCode = _DeviceVolumeUnit;
                    ((MeasureInfoLin)aMeasureInfo).MinVal = 0;
                    ((MeasureInfoLin)aMeasureInfo).MaxVal = 1;
                    break;

                case ShdlcGasMeterRefDesignProdMeasureID.VolumeUser:
                    aMeasureInfo = new MeasureInfoLin();
                    aMeasureInfo.ProdMeasType = aMeasurement;
                    aMeasureInfo.UnitCode = UserUnitCodeVolume;
                    ((MeasureInfoLin)aMeasureInfo).MinVal = 0;
                    ((MeasureInfoLin)aMeasureInfo).MaxVal = 1;
                    break;

                case ShdlcGasMeterRefDesignProdMeasureID.GasRec_K:
                    aMeasureInfo = new MeasureInfoLin();
                    aMeasureInfo.ProdMeasType = aMeasurement;
                    // The gas recognition signals are dimensionless, so they get a unit with no
                    // prefix scaling, no physical unit and no time base.
                    aMeasureInfo.UnitCode = new UnitCode(Prefix.PrefixEnum.one, Unit.UnitEnum.none, TimeBase.TimeBaseEnum.none);
                    ((MeasureInfoLin)aMeasureInfo).MinVal = 0;
                    ((MeasureInfoLin)aMeasureInfo).MaxVal = 1;
                    break;

                case ShdlcGasMeterRefDesignProdMeasureID.GasRec_CF:
                    aMeasureInfo = new MeasureInfoLin();
                    aMeasureInfo.ProdMeasType = aMeasurement;
                    aMeasureInfo.UnitCode = new UnitCode(Prefix.PrefixEnum.one, Unit.UnitEnum.none, TimeBase.TimeBaseEnum.none);
                    ((MeasureInfoLin)aMeasureInfo).MinVal = 0;
                    ((MeasureInfoLin)aMeasureInfo).MaxVal = 1;
                    break;

                case ShdlcGasMeterRefDesignProdMeasureID.GasRec_CFF:
                    aMeasureInfo = new MeasureInfoLin();
                    aMeasureInfo.ProdMeasType = aMeasurement;
                    aMeasureInfo.UnitCode = new UnitCode(Prefix.PrefixEnum.one, Unit.UnitEnum.none, TimeBase.TimeBaseEnum.none);
                    ((MeasureInfoLin)aMeasureInfo).MinVal = 0;
                    ((MeasureInfoLin)aMeasureInfo).MaxVal = 1;
                    break;

                case ShdlcGasMeterRefDesignProdMeasureID.GasRec_LUT:
                    // The LUT channel uses tick-style info, which matches the MeasValTick value
                    // that AddMeasureEventDataTitan puts on channel 7.
                    aMeasureInfo = new MeasureInfoTick();
                    aMeasureInfo.ProdMeasType = aMeasurement;
                    aMeasureInfo.UnitCode = new UnitCode(Prefix.PrefixEnum.one, Unit.UnitEnum.none, TimeBase.TimeBaseEnum.none);
                    ((MeasureInfoTick)aMeasureInfo).MinVal = 0;
                    ((MeasureInfoTick)aMeasureInfo).MaxVal = 1;
                    break;

                case ShdlcGasMeterRefDesignProdMeasureID.UsedGas:
                    // The gas name is text, so it gets text info and no numeric range.
                    aMeasureInfo = new MeasureInfoTxt();
                    aMeasureInfo.ProdMeasType = aMeasurement;
                    aMeasureInfo.UnitCode = new UnitCode(Prefix.PrefixEnum.one, Unit.UnitEnum.none, TimeBase.TimeBaseEnum.none);
                    break;

                default:
                    throw new Exception("ScGasMeterRefDesignProduct.GetMeasureInfo: unknown measure type.");
            }

            // Errors are never reported through the return value; every failure above is thrown,
            // so callers that check only the result see NoError.
            return AppLayerError.Type.NoError;
        }

        /// <summary>
        /// Reads one channel from the board with the same device reads and unit conversion the
        /// measurement thread uses. aChannel is a slot of the channel layout set up in Load.
        /// </summary>
        public override AppLayerError.Type Measure(int aChannel, out MeasValue aMeasValue)
        {
            if ((aChannel < 0) || (aChannel >= _MeasurementChannel.Length) || (_MeasurementChannel[aChannel] == null))
            {
                throw new Exception("ScGasMeterRefDesignProduct.Measure: the measure channel #" + aChannel + " is not available.");
            }
            ulong timeStamp;
            float flow, gasrecK, gasrecCF, gasrecCFF;
            double volume;
            byte gasrecLut;
            bool gasrecIsValid;
            switch (((ShdlcGasMeterRefDesignProdMeasType)_MeasurementChannel[aChannel]).ID)
            {
                case ShdlcGasMeterRefDesignProdMeasureID.FlowDevice:
                    _Device.ReadFlow(out timeStamp, out flow);
                    aMeasValue = new MeasValLin(flow);
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.FlowUser:
                    _Device.ReadFlow(out timeStamp, out flow);
                    aMeasValue = new MeasValLin((float)ConvertUnit(_DeviceFlowUnit, UserUnitCodeFlow, flow));
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.VolumeDevice:
                    _Device.ReadVolume(out timeStamp, out volume);
                    aMeasValue = new MeasValLin((float)volume);
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.VolumeUser:
                    _Device.ReadVolume(out timeStamp, out volume);
                    aMeasValue = new MeasValLin((float)ConvertUnit(_DeviceVolumeUnit, UserUnitCodeVolume, volume));
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.GasRec_K:
                    _Device.ReadGasRecognitionSignals(out timeStamp, out gasrecK, out gasrecCF, out gasrecCFF, out gasrecLut, out gasrecIsValid);
                    aMeasValue = new MeasValLin(gasrecK);
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.GasRec_CF:
                    _Device.ReadGasRecognitionSignals(out timeStamp, out gasrecK, out gasrecCF, out gasrecCFF, out gasrecLut, out gasrecIsValid);
                    aMeasValue = new MeasValLin(gasrecCF);
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.GasRec_LUT:
                    _Device.ReadGasRecognitionSignals(out timeStamp, out gasrecK, out gasrecCF, out gasrecCFF, out gasrecLut, out gasrecIsValid);
                    aMeasValue = new MeasValTick(gasrecLut);
                    break;
                case ShdlcGasMeterRefDesignProdMeasureID.UsedGas:
                    aMeasValue = new MeasValTxt(IsGasTypeAir() ? "Air" : "Nat. Gas");
                    break;
                default:
                    throw new Exception("ScGasMeterRefDesignProduct.Measure: unknown measure type.");
            }
            return AppLayerError.Type.NoError;
        }

        /// <summary>
        /// The board reports floating-point values; it has no resolution setting, so the list is
        /// empty and Get/SetResolution throw.
        /// </summary>
        public override List<int> GetPossibleResolutions(ProdMeasType aMeasureType)
        {
            return new List<int>();
        }

        public override AppLayerError.Type GetResolution(ProdMeasType aMeasureType, out int aResolution)
        {
            throw new Exception("ScGasMeterRefDesignProduct.GetResolution: the gas meter board has no resolution setting.");
        }

        public override AppLayerError.Type SetResolution(ProdMeasType aMeasureType, int aResolution)
        {
            throw new Exception("ScGasMeterRefDesignProduct.SetResolution: the gas meter board has no resolution setting.");
        }

        /// <summary>
        /// This method get the type of sensor used in sample.
        /// </summary>
        /// <returns></returns>
        public SensorType GetSensorType()
        {
            return _UsedSensorType;
        }

        /// <summary>
        /// Method for identifying the product.
        /// </summary>
        /// <returns>Product type (article code, as string)</returns>
        public override AppLayerError.Type GetProductArticleCode(out string aArticleCode)
        {
            // Read from the device on each call, with nothing cached here.
            aArticleCode = _Device.ArticleCode;
            return AppLayerError.Type.NoError;
        }

        /// <summary>
        /// Method for identifying the product.
        /// </summary>
        /// <returns>Serial number (ull)</returns>
        public override AppLayerError.Type GetProductSerial(out ulong aSerial)
        {
            // UInt64.Parse throws FormatException if the device serial is not all digits,
            // OverflowException if it exceeds the ulong range, and ArgumentNullException if it is
            // null.
            aSerial = UInt64.Parse(_Device.SerialNumber);
            return AppLayerError.Type.NoError;
        }

        /// <summary>
        /// This method get the firmware version detected in sample.
        /// </summary>
        /// <returns>The firmware version with the form "major.minor"</returns>
        public string GetFirmwareVersion()
        {
            // Builds "major.minor" by string concatenation. For example, FwMajor 2 and FwMinor 5
            // give "2.5", or "2.5 (Debug State)" when the debug flag is set.
            DeviceVersion version = _Device.Version;
            if (version.FwDebugState)
            {
                return version.FwMajor + "." + version.FwMinor + " (Debug State)";
            }
            else
            {
                return version.FwMajor + "." + version.FwMinor;
            }
        }

        /// <summary>
        /// This method let the user know if gas used for measurement is air or not.
        /// </summary>
        /// <returns></returns>
        public bool IsGasTypeAir()
        {
            // Queried live from the device; MeasureThread calls it only for Eris, and only after a
            // new gas recognition result has been counted.
            return _Device.IsAir;
        }

        /// <summary>
        /// This method let the user know if curent gas type used for measurement the
        /// the last measurement.
        /// </summary>
        /// <returns></returns>
        public GasmeterDevice.GasType GetCurrentGasType()
        {
            // Passes the device's current gas type through without any mapping.
            return _Device.CurrentGasType;
        }
        #endregion

        #region Methodes
        /// <summary>
        /// Public setter with no validation; ConvertUnit throws on the next sample if the new unit
        /// is not a gas volume or its time base does not match the device flow unit.
        /// </summary>
        public UnitCode UserUnitCodeFlow
        {
            get { return _UserUnitCodeFlow; }
            set { _UserUnitCodeFlow = value; }
        }

        public UnitCode UserUnitCodeVolume
        {
            get { return _UserUnitCodeVolume; }
            set { _UserUnitCodeVolume = value; }
        }

        /// <summary>
        /// Reads and writes the board's measure interval directly. The unchecked casts map the
        /// values bit for bit, so -1 written here becomes 4294967295 on the device, and device
        /// values above int.MaxValue read back as negative numbers.
        /// </summary>
        public int QuickMeasureIntervalMs
        {
            get
            {
                return unchecked((int)_Device.MeasureInterval);
            }
            set
            {
                _Device.MeasureInterval = unchecked((uint)value);
            }
        }

        /// <summary>
        /// Same direct, unchecked mapping as QuickMeasureIntervalMs, for the board's accurate
        /// measure interval.
        /// </summary>
        public int AccurateMeasureIntervalMs
        {
            get
            {
                return unchecked((int)_Device.AccurateMeasureInterval);
            }
            set
            {
                _Device.AccurateMeasureInterval = unchecked((uint)value);
            }
        }

        /// <summary>
        /// Direct, unchecked access to the board's gas recognition cycle; MeasureThread briefly
        /// sets this to 0 at start and then restores the saved value.
        /// </summary>
        public int GasRecognitionIntervalS
        {
            get
            {
                return unchecked((int)_Device.GasRecognitionCycle);
            }
            set
            {
                _Device.GasRecognitionCycle = unchecked((uint)value);
            }
        }

        /// <summary>
        /// Property that contains the state of the manual gas recognition request.
        /// </summary>
        public ManualGasRecognitionState ManualGasRecognitionRequest
        {
            // Plain field access with no lock; the measurement thread polls it once per pass, so a
            // Requested value set from outside is acted on in the next pass, after at most one 100
            // ms wait.
            get
            {
                return _ManualGasRecognitionRequest;
            }
            set
            {
                _ManualGasRecognitionRequest = value;
            }
        }
        #endregion

        #region Measurement thread
        /// <summary>
        /// Measure thread.
        /// The thread loop continuously until the MeasureThreadStopRequested is set to true.
        /// The loop must also be stopped in case of any exception detected.
        /// At the end of the loop at least the method SendAfterMeasureThreadStopedEvent() must be called,
        /// that will generate an AfterMeasureThreadStopedEvent.
        /// </summary>
        /// <param name="aMeasureThreadData"></param>
        protected override void MeasureThread(object aMeasureThreadData)
        {
            //
            // Measurement thread, polling
            //
            bool stopEventSent = false;
            try
            {
                // Filled by ReadFlow along with the float; only flowCounterFloat is used
                // after the read.
                ulong flowCounterInt = 0;       // not used for now
                float flowCounterFloat = 0;
                // Supplies the timestamps when TimeStampFormat is Absolute.
                DateTimePrecise timer = new DateTimePrecise(10);
                MeasEventData measEventData;
                // Counts only emitted samples, starting at 0; passes that wait for new data do not
                // increase it.
                ulong sampleNbr = 0;
                // Baseline of the volume counter; the loop emits a sample only when a fresh read
                // is strictly greater than this value.
                UInt64 currentVolCntr = 0;
                double currentVolFloat = 0.0f;

                // gas recognition signals
                UInt64 currentGasrecTimeStamp;
                // Compared against currentGasrecTimeStamp to detect that a new gas recognition
                // result is available.
                UInt64 gasrecTimeStamp;
                float gasrecK, gasrecCF, gasrecCFF;
                byte gasrecLut;
                bool gasrecIsValid;
                string usedGas;
                // Kept across passes, so Eris samples repeat the last recognized gas name; it
                // stays empty until the first recognition result after the thread starts.
                String tempUsedGas = "";
                DateTime startTime = timer.Now;

                try
                {
                    // prepare MeasureEventArg object
                    measEventData = CreateMeasureEventData(GetSensorType());

                    // request a gas recognition as soon as possible (ignoring the gas recognition cycle)
                    ManualGasRecognitionRequest = ManualGasRecognitionState.GasRecognitionIdle;
                    // Saves the current cycle so it can be restored once the initial reads
                    // succeed.
                    UInt32 gasRecCycle = (uint)_Device.GasRecognitionCycle;
                    // A cycle of 0 makes the board run a gas recognition at once, as the comment
                    // above describes. If either read below throws, the restore never runs and the
                    // board is left with a cycle of 0.
                    _Device.GasRecognitionCycle = 0;

                    // get initial volume
                    _Device.ReadVolume(out currentVolCntr, out currentVolFloat);

                    // get initial gas recognition signals
                    _Device.ReadGasRecognitionSignals(out currentGasrecTimeStamp, out gasrecK, out gasrecCF, out gasrecCFF, out gasrecLut, out gasrecIsValid);

                    // enable gas recognition
                    _Device.GasRecognitionCycle = gasRecCycle;
                }
                catch (Exception e)
                {
                    //
                    // Stop the loop
                    //
                    MeasureThreadStopRequested = true;      // not really necessary in this thread context,
                    //                                         but may be useful if this code.
                    SendAfterMeasureThreadStopedEvent();
                    stopEventSent = true;
                    // Lets pending messages run so the stop event can be handled before the
                    // exception leaves this block.
                    Application.DoEvents();

                    // The rethrown exception is caught by the outer catch of this method, which
                    // shows it in a message box and does not send the stop event again.
                    throw (e);                          // re-throw the same exception, but keep the good stack trace info
                }

                // Each pass reads the volume, handles a manual trigger, waits 100 ms, and then
                // emits a sample only if the volume counter has advanced.
                while (!MeasureThreadStopRequested)
                {
                    // Fresh counter value for this pass; it serves both as the new-data test and
                    // as the timestamp source when the format is not Absolute.
                    ulong volumeCounterInt;

                    // get volume
                    _Device.ReadVolume(out volumeCounterInt, out currentVolFloat);

                    // get gas recognition request
                    if (ManualGasRecognitionRequest == ManualGasRecognitionState.GasRecognitionRequested)
                    {
                        // The trigger is sent once; moving to Started keeps later passes from
                        // sending it again while the result is pending.
                        _Device.TriggerGasRecognition();
                        ManualGasRecognitionRequest = ManualGasRecognitionState.GasRecognitionStarted;
                    }

                    // wait until data ready signal
                    // NOTE: some systems dont have this interrupt so in this case, it waits until the counter value changes
                    Thread.Sleep(100);

                    // if DRDY not ready or stop request, loop
                    if ((volumeCounterInt <= currentVolCntr) && !MeasureThreadStopRequested) { continue; }

                    // Leaves the loop even when new data arrived, so a stop request is honored
                    // without emitting one more sample.
                    if (MeasureThreadStopRequested) { break; }       // to be able to reset remote flags, do not delete

                    // update volume reference
                    currentVolCntr = volumeCounterInt;

                    // get flow
                    _Device.ReadFlow(out flowCounterInt, out flowCounterFloat);

                    // get gas recognition signals
                    _Device.ReadGasRecognitionSignals(out gasrecTimeStamp, out gasrecK, out gasrecCF, out gasrecCFF, out gasrecLut, out gasrecIsValid);
                    // Only a strictly later timestamp counts as a new result; an equal or smaller
                    // value leaves the gas name and the manual state unchanged.
                    if (gasrecTimeStamp > currentGasrecTimeStamp)
                    {
                        // get used gas only if sensor is Eris.
                        if (GetSensorType() == SensorType.Eris)
                        {
                            // Any gas the device does not report as air is labeled natural gas;
                            // Titan never sets this text.
                            if (IsGasTypeAir()) { tempUsedGas = "Air"; }
                            else { tempUsedGas = "Nat. Gas"; }
                        }

                        // update reference
                        currentGasrecTimeStamp = gasrecTimeStamp;

                        // reset request flag after triggering gas recognition
                        if (ManualGasRecognitionRequest == ManualGasRecognitionState.GasRecognitionStarted)
                        {
                            // A pending manual request is closed by the first new result after the
                            // trigger, even if the board's own cycle produced that result.
                            ManualGasRecognitionRequest = ManualGasRecognitionState.GasRecognitionIdle;
                        }
                    }

                    // calculate using data from class
                    usedGas = tempUsedGas;
                    // convert flow unit (from device unit to expected user unit)
                    float flowUser = (float)ConvertUnit(_DeviceFlowUnit, UserUnitCodeFlow, flowCounterFloat);
                    // convert volume unit (from device unit to expected user unit)
                    double volumeUser = ConvertUnit(_DeviceVolumeUnit, UserUnitCodeVolume, currentVolFloat);
                    // process timestamp
                    DateTime currentTime;
                    // Absolute uses the host timer. Relative builds the timestamp from the device
                    // volume counter.
                    if (TimeStampFormat == TimeInfoFormat.Absolute)
                    {
                        currentTime = timer.Now;
                    }
                    else
                    {
                        // DateTime ticks are 100 ns and the counter counts 100 us steps (see
                        // GasmeterDevice.ReadVolume), so one count is 1000 ticks; a counter of 5000
                        // gives 0.5 s after year 1. A counter too large for the DateTime range
                        // makes this constructor throw, which ends the thread through the outer
                        // catch.
                        currentTime = new DateTime((Int64)volumeCounterInt * 1000);
                    }

                    // build measurement data based on product subtype
                    switch (GetSensorType())
                    {
                        // Channel 4 receives gasrecK, channel 5 gasrecCF, and channel 7 the
                        // LUT number byte widened to Int32, which matches the slot order set up in
                        // Load.
                        case SensorType.Titan:
                            AddMeasureEventDataTitan(measEventData, sampleNbr, currentTime, flowCounterFloat, flowUser, (float)currentVolFloat, (float)volumeUser,
                                                gasrecK, gasrecCF, gasrecLut);
                            break;
                        // Channel 4 receives gasrecK and channel 8 the gas name; the CF and LUT
                        // number read above are not sent for Eris.
                        case SensorType.Eris:
                            AddMeasureEventDataEris(measEventData, sampleNbr, currentTime, flowCounterFloat, flowUser, (float)currentVolFloat, (float)volumeUser,
                                                   gasrecK, usedGas);
                            break;
                        default:
                            throw new Exception("ShdlcGasMeterRefDesignProduct.MeasureThread: unknown sensor type.");
                    }

                    // send data
                    SendNewMeasureDataEvent((MeasEventData)measEventData.Clone());
                    // Clearing keeps the one buffer from CreateMeasureEventData holding a single
                    // sample at a time, as that method's comment requires.
                    measEventData.Clear();
                    // Numbers the next emitted sample; it is not reset while the thread runs.
                    sampleNbr++;
                }

                // Normal exit after a stop request: the viewer is told the thread has ended.
                SendAfterMeasureThreadStopedEvent();
                Application.DoEvents();
            }
            catch (Exception e)
            {
                // Any failure in setup or in the loop ends here: the error is shown, the stop
                // event is sent, and the exception is swallowed so it does not leave the thread.
                MessageBox.Show("Error: " + e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.DoEvents();

                //
                // Stop the loop
                //
                if (!stopEventSent)
                {
                    SendAfterMeasureThreadStopedEvent();
                }
                Application.DoEvents();

                // Do not re-throw, in order to keep the MeasureThread silently alive.
                // In case of the implemented measurment thread is not a loop the exception can be re-thrown here.
            }
            finally
            {
                // Runs on every exit path, so MeasureThreadRunning reads false once the thread has
                // returned.
                _MeasureThreadRunning = false;
            }
        }

        /// <summary>
        /// A null argument is accepted. Otherwise the runtime type must be MeasureThreadData or a
        /// subclass of it.
        /// </summary>
        protected override void CheckMeasurtThreadData(MeasureThreadData aMeasureThreadData)
        {
            if (aMeasureThreadData != null)
            {
                Type tp = aMeasureThreadData.GetType();
                if (!(tp.IsSubclassOf(typeof(MeasureThreadData)) || (tp == typeof(MeasureThreadData))))
                {
                    throw new Exception("ScGasMeterRefDesignProduct.CheckMeasurtThreadData: The measure thread data must be a MeasureThreadData object.");
                }
            }
        }

        /// <summary>
        /// This method is used to do conversion unit from one unit to another unit in the parameter.
        /// Be aware that some conversion, such conversion to unit with time base will not work without
        /// specifying measurement interval (if not specified, measurement interval will be treated as
        /// default measurement interval in module attached)
        /// </summary>
        /// <param name="aInputUnit">Unit of original value.</param>
        /// <param name="aOutputUnit">Unit of converted value.</param>
        /// <param name="aInputValue">Input value for conversion process.</param>
        /// <returns></returns>
        private double ConvertUnit(UnitCode aInputUnit, UnitCode aOutputUnit, double aInputValue)
        {
            // conversion process
            double output = aInputValue;
            // conversion both prefix
            double inputPrefixConvert = aInputUnit.Prefix.ToFloat();
            // Prefixes scale the value first: value * inputPrefix / outputPrefix. If kilo reads as
            // 1000 and one as 1, converting 2 from kilo to one gives 2 * 1000 / 1 = 2000.
            double outputPrefixConvert = aOutputUnit.Prefix.ToFloat();
            output = (output * inputPrefixConvert) / outputPrefixConvert;

            // conversion timebase, if need to be converted
            if ((aInputUnit.TimeBase.Val != TimeBase.TimeBaseEnum.none)
                || (aOutputUnit.TimeBase.Val != TimeBase.TimeBaseEnum.none))
            {
                // Time bases are rescaled only when both units have one; if exactly one has a time
                // base, the conversion throws below.
                if ((aInputUnit.TimeBase.Val != TimeBase.TimeBaseEnum.none)
            && (aOutputUnit.TimeBase.Val != TimeBase.TimeBaseEnum.none))
                {
                    double inputTimeBaseConvert = aInputUnit.TimeBase.ToSeconds();
                    double outputTimeBaseConvert = aOutputUnit.TimeBase.ToSeconds();

                    // Multiplies by the output period and divides by the input period. Taking
                    // ToSeconds as the length of the period, 6 per minute becomes 6 * 1 / 60 = 0.1
                    // per second.
                    output = (output * outputTimeBaseConvert) / inputTimeBaseConvert;
                }
                else
                {
                    // For example, converting the per-minute device flow unit into a unit with no
                    // time base fails here.
                    throw new Exception("ShdlcGasMeterRefDesignProduct.ConvertUnit: conversion is not possible if input unit has a time base and output unit not (or vice versa).");
                }
            }

            // conversion gas temperature and pressure
            switch (aInputUnit.Unit.Val)
            {
                // Only these gas volume units are accepted on either side; any other unit throws
                // before the gas condition scaling.
                case Unit.UnitEnum.normLiter:
                case Unit.UnitEnum.StandardLiterT20P1013:
                case Unit.UnitEnum.StandardLiterT15P1013:
                case Unit.UnitEnum.StandardLiterT25P1013:
                case Unit.UnitEnum.StandardLiterUserDefined:
                    break;
                default:
                    throw new Exception("ShdlcGasMeterRefDesignProduct.ConvertUnit: converstion is not possible if input unit is not a volume for gas (or function not ready for given enum value).");
            }
            switch (aOutputUnit.Unit.Val)
            {
                case Unit.UnitEnum.normLiter:
                case Unit.UnitEnum.StandardLiterT20P1013:
                case Unit.UnitEnum.StandardLiterT15P1013:
                case Unit.UnitEnum.StandardLiterT25P1013:
                case Unit.UnitEnum.StandardLiterUserDefined:
                    break;
                default:
                    throw new Exception("ShdlcGasMeterRefDesignProduct.ConvertUnit: converstion is not possible if output unit is not a volume for gas (or function not ready for given enum value).");
            }
            // Reference temperatures are changed from Celsius to Kelvin so they can be used as
            // ratios.
            double inputTemperatureConvert = aInputUnit.Unit.StdCondTempC + 273.15;
            double inputPressureConvert = aInputUnit.Unit.StdCondPressureHpa;
            double outputTemperatureConvert = aOutputUnit.Unit.StdCondTempC + 273.15;
            double outputPressureConvert = aOutputUnit.Unit.StdCondPressureHpa;
            // Scales by the input/output pressure ratio and the output/input absolute temperature
            // ratio. If both units share the same reference conditions, the factor is 1; at equal
            // pressure, moving from a 0 °C reference to a 20 °C reference multiplies by 293.15 /
            // 273.15 ≈ 1.073.
            output = (inputPressureConvert / outputPressureConvert) * (outputTemperatureConvert / inputTemperatureConvert) * output;

            // return output
            return output;
        }

        /// <summary>
        /// This method prepares the MeasureEventData for measurement thread. This method should only be called once before
        /// the start of the measurement thread, afterwards in the measurement thread the method MeasEventData.Add should
        /// be used and the MeasEventData data buffer should be cleared periodically (including its measure channel info)
        /// and reused (in order to avoid memory problems).
        /// </summary>
        /// <param name="aSensorType">Sensor type used</param>
        private MeasEventData CreateMeasureEventData(SensorType aSensorType)
        {
            // Builds a buffer whose channel list and per-channel info must match the slot numbers
            // that Load assigned and that the matching AddMeasureEventData method fills.
            MeasEventData measEventData;
            MeasureInfo measureInfo;

            switch (aSensorType)
            {
                case SensorType.Titan:
                    // Titan channels 0 to 5 and 7; channel 6 is left out, as in Load.
                    measEventData = new MeasEventData(new List<int> { 0, 1, 2, 3, 4, 5, 7 });
                    // TimeStampFormat is copied once, when the thread starts, while the loop reads
                    // TimeStampFormat on every pass to choose the timestamp source.
                    measEventData.TimeStampFormat = TimeStampFormat;

                    // The result of GetMeasureInfo is ignored because that method either returns
                    // NoError or throws; each ID here is in the Titan list, so the membership
                    // check passes.
                    GetMeasureInfo(new ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasureID.FlowDevice), out measureInfo);
                    measEventData.SetMeasureChannelInfo(0, measureInfo);
                    GetMeasureInfo(new ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasureID.FlowUser), out measureInfo);
                    measEventData.SetMeasureChannelInfo(1, measureInfo);
                    GetMeasureInfo(new ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasureID.VolumeDevice), out measureInfo);
                    measEventData.SetMeasureChannelInfo(2, measureInfo);
                    GetMeasureInfo(new ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasureID.VolumeUser), out measureInfo);
                    measEventData.SetMeasureChannelInfo(3, measureInfo);
                    GetMeasureInfo(new ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasureID.GasRec_K), out measureInfo);
                    measEventData.SetMeasureChannelInfo(4, measureInfo);
                    GetMeasureInfo(new ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasureID.GasRec_CF), out measureInfo);
                    measEventData.SetMeasureChannelInfo(5, measureInfo);
                    GetMeasureInfo(new ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasureID.GasRec_LUT), out measureInfo);
                    measEventData.SetMeasureChannelInfo(7, measureInfo);
                    break;
                case SensorType.Eris:
                    // Eris channels 0 to 4 and 8, with the text channel on 8.
                    measEventData = new MeasEventData(new List<int> { 0, 1, 2, 3, 4, 8 });
                    measEventData.TimeStampFormat = TimeStampFormat;

                    GetMeasureInfo(new ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasureID.FlowDevice), out measureInfo);
                    measEventData.SetMeasureChannelInfo(0, measureInfo);
                    GetMeasureInfo(new ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasureID.FlowUser), out measureInfo);
                    measEventData.SetMeasureChannelInfo(1, measureInfo);
                    GetMeasureInfo(new ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasureID.VolumeDevice), out measureInfo);
                    measEventData.SetMeasureChannelInfo(2, measureInfo);
                    GetMeasureInfo(new ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasureID.VolumeUser), out measureInfo);
                    measEventData.SetMeasureChannelInfo(3, measureInfo);
                    GetMeasureInfo(new ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasureID.GasRec_K), out measureInfo);
                    measEventData.SetMeasureChannelInfo(4, measureInfo);
                    GetMeasureInfo(new ShdlcGasMeterRefDesignProdMeasType(ShdlcGasMeterRefDesignProdMeasureID.UsedGas), out measureInfo);
                    measEventData.SetMeasureChannelInfo(8, measureInfo);
                    break;
                default:
                    throw new Exception("ShdlcGasMeterRefDesignProduct.CreateMeasureEventData: unknown sensor type.");
            }
            return measEventData;
        }

        /// <summary>
        /// Method to add a new measure data into the measurement, used for Titan sensor type.
        /// </summary>
        /// <param name="aMeasEventData">MeasEventData object buffer for measurement data.</param>
        /// <param name="aSampleNbr">The global sample number for counter.</param>
        /// <param name="aTimeStamp">Timestamp of measurement.</param>
        /// <param name="aFlowDevice">Measurements for flow at device scale.</param>
        /// <param name="aFlowUser">Measurements for flow at user scale.</param>
        /// <param name="aVolumeDevice">Measurements for volume at device scale.</param>
        /// <param name="aVolumeUser">Measurements for volume at user scale.</param>
        /// <param name="aGasRec_K">Gas recognition signal value for channel 4.</param>
        /// <param name="aGasRec_CF">Gas recognition signal value for channel 5.</param>
        /// <param name="aGasRec_LUT">Gas recognition signal value for channel 7.</param>
        private void AddMeasureEventDataTitan(MeasEventData aMeasEventData, ulong aSampleNbr, DateTime aTimeStamp,
                                                float aFlowDevice, float aFlowUser, float aVolumeDevice, float aVolumeUser,
                                                float aGasRec_K, float aGasRec_CF, Int32 aGasRec_LUT)
        {
            // Adds one sample for all seven Titan channels; every value is marked NoError and
            // channel 7 is stored as a tick value.
            aMeasEventData.Add(aSampleNbr,
                              aTimeStamp,
                              new Dictionary<int, MeasSample> { { 0, new MeasSample(AppLayerError.Type.NoError, new MeasValLin(aFlowDevice)) },
                                                                { 1, new MeasSample(AppLayerError.Type.NoError, new MeasValLin(aFlowUser)) },
                                                                { 2, new MeasSample(AppLayerError.Type.NoError, new MeasValLin(aVolumeDevice)) },
                                                                { 3, new MeasSample(AppLayerError.Type.NoError, new MeasValLin(aVolumeUser)) },
                                                                { 4, new MeasSample(AppLayerError.Type.NoError, new MeasValLin(aGasRec_K)) },
                                                                { 5, new MeasSample(AppLayerError.Type.NoError, new MeasValLin(aGasRec_CF)) },
                                                                { 7, new MeasSample(AppLayerError.Type.NoError, new MeasValTick(aGasRec_LUT)) }
                                                              });
        }

        /// <summary>
        /// Method to add a new measure data into the measurement, used for Eris sensor type.
        /// </summary>
        /// <param name="aMeasEventData">MeasEventData object buffer for measurement data.</param>
        /// <param name="aSampleNbr">The global sample number for counter.</param>
        /// <param name="aTimeStamp">Timestamp of measurement.</param>
        /// <param name="aFlowDevice">Measurements for flow at device scale.</param>
        /// <param name="aFlowUser">Measurements for flow at user scale.</param>
        /// <param name="aVolumeDevice">Measurements for volume at device scale.</param>
        /// <param name="aVolumeUser">Measurements for volume at user scale.</param>
        /// <param name="aGasRec_K">Gas recognition signal value for channel 4.</param>
        /// <param name="aUsedGas">Name of the recognized gas.</param>
        private void AddMeasureEventDataEris(MeasEventData aMeasEventData, ulong aSampleNbr, DateTime aTimeStamp,
                                            float aFlowDevice, float aFlowUser, float aVolumeDevice, float aVolumeUser,
                                            float aGasRec_K, string aUsedGas)
        {
            // Adds one sample for the six Eris channels; every value is marked NoError and the gas
            // name on channel 8 is stored as text.
            aMeasEventData.Add(aSampleNbr,
                              aTimeStamp,
                              new Dictionary<int, MeasSample> { { 0, new MeasSample(AppLayerError.Type.NoError, new MeasValLin(aFlowDevice)) },
                                                                { 1, new MeasSample(AppLayerError.Type.NoError, new MeasValLin(aFlowUser)) },
                                                                { 2, new MeasSample(AppLayerError.Type.NoError, new MeasValLin(aVolumeDevice)) },
                                                                { 3, new MeasSample(AppLayerError.Type.NoError, new MeasValLin(aVolumeUser)) },
                                                                { 4, new MeasSample(AppLayerError.Type.NoError, new MeasValLin(aGasRec_K)) },
                                                                { 8, new MeasSample(AppLayerError.Type.NoError, new MeasValTxt(aUsedGas)) }
                                                              });
        }
        #endregion
    }
}
