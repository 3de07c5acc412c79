/*
 * Describes a liquid flow sensor product: Load creates the sensor, lists the four readings on
 * offer and selects linear flow on the first of two measurement channels. GetMeasureInfo and
 * GetScaleFactor read the state Load sets up, so Load must run before either of them.
 * GetMeasureInfo gives each reading's value range and unit; only the linear flow case reads the
 * scale factor and unit from the sensor. GetScaleFactor gives the factor for whatever reading is
 * on channel 0. Before the measuring thread starts, the heater settings are written to the sensor
 * in a fixed order.
 */
using System;

namespace SensorViewer
{
    /// <summary>
    /// LiquidFlow product implementation.
    /// </summary>
    [System.ComponentModel.Description("Liquid Flow Product")]
    public class TitanLiquiFlowProduct : TitanProduct
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TitanLiquiFlowProduct"/> class.
        /// </summary>
        public TitanLiquiFlowProduct(IComHwI2c aComHw, ComProtocolConfigI2c aComProtocolConfig)
            : base(aComHw, aComProtocolConfig)
        {
        }

        /// <summary>
        /// Loads all possible parameters and builds a list.
        /// </summary>
        public override void Load()
        {
            // create/initialize sensor object
            _Sensor = new TitanSensor(I2cComHardware, I2cComProtocolConfig);

            // fill _PossibleMeasurements and _PossibleParameters.
            _PossibleMeasurements.Clear();
            // Each call adds a new measurement-type object, so Clear above keeps repeated Load
            // calls from adding duplicates.
            _PossibleMeasurements.Add(new TitanLiquiFlowProdMeasType(TitanProdMeasureID.FlowMeasLin));
            _PossibleMeasurements.Add(new TitanLiquiFlowProdMeasType(TitanProdMeasureID.FlowMeasTickRaw));
            _PossibleMeasurements.Add(new TitanLiquiFlowProdMeasType(TitanProdMeasureID.TempMeasLinCelsius));
            _PossibleMeasurements.Add(new TitanLiquiFlowProdMeasType(TitanProdMeasureID.TempMeasTickRaw));

            // fill _MeasurementChannel array with default values
            _MeasurementChannel = new ProdMeasType[2];
            // Channel 0 starts on linear flow, and GetScaleFactor reads this slot; null in channel
            // 1 leaves the second channel empty.
            _MeasurementChannel[0] = new TitanLiquiFlowProdMeasType(TitanProdMeasureID.FlowMeasLin);
            _MeasurementChannel[1] = null;
        }

        /// <summary>
        /// Gets information on a given measurement.
        /// </summary>
        /// <param name="aMeasurement">The measurement the information is requested for.</param>
        /// <param name="aMeasureInfo">Returns the information for the given measurement.</param>
        /// <returns>Error code given by the function. <see cref="AppLayerError.Type.NoError"/> if no error occurs during function execution.</returns>
        public override AppLayerError.Type GetMeasureInfo(ProdMeasType aMeasurement, out MeasureInfo aMeasureInfo)
        {
            // Find matches entries with IsEqual and returns null when none match, so a reading not
            // added by Load throws here instead of returning an error code.
            if (_PossibleMeasurements.Find(aMeasurement.IsEqual) == null)
            {
                throw new Exception("TitanLiquiFlowProduct.GetMeasureInfo: unknown measurement '" + aMeasurement + "'.");
            }

            AppLayerError.Type error = AppLayerError.Type.NoError;
            switch (((TitanProdMeasType)aMeasurement).ID)
            {
                case TitanProdMeasureID.FlowMeasTickRaw:
                case TitanProdMeasureID.TempMeasTickRaw:
                case TitanProdMeasureID.VddMeasTickRaw:
                    // Raw tick readings span the full unsigned 16-bit range, 0 to 65535, with no
                    // prefix or time base.
                    aMeasureInfo = new MeasureInfoTick();
                    aMeasureInfo.ProdMeasType = aMeasurement;
                    ((MeasureInfoTick)aMeasureInfo).MinVal = (int)UInt16.MinValue;
                    ((MeasureInfoTick)aMeasureInfo).MaxVal = (int)UInt16.MaxValue;
                    aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
                    aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.tick;
                    aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
                    break;
                case TitanProdMeasureID.FlowMeasLin:
                    aMeasureInfo = new MeasureInfoLin();
                    aMeasureInfo.ProdMeasType = aMeasurement;
                    ushort scaleFactorLin;
                    // The flow range depends on the sensor's own scale factor, so this case talks
                    // to the device, unlike the fixed cases.
                    error = ((TitanSensor)Sensor).GetScaleFactorFlow(out scaleFactorLin);
                    // The range is set only when the scale factor was read. Float division
                    // keeps the fraction, so a factor of 500 gives -32768/500 = -65.536 and
                    // 32767/500 = 65.534; on failure aMeasureInfo keeps no range and the error is
                    // returned.
                    if (error == AppLayerError.Type.NoError)
                    {
                        UnitCode sensUnitCode;
                        error = ((TitanSensor)Sensor).GetFlowUnit(out sensUnitCode);
                        // If the unit read fails, the default unit code stays in place and the
                        // range is still set, but the method returns the unit error.
                        if (error == AppLayerError.Type.NoError)
                        {
                            aMeasureInfo.UnitCode = sensUnitCode;
                        }
                        ((MeasureInfoLin)aMeasureInfo).MinVal = (float)Int16.MinValue / scaleFactorLin;
                        ((MeasureInfoLin)aMeasureInfo).MaxVal = (float)Int16.MaxValue / scaleFactorLin;
                    }
                    break;
                case TitanProdMeasureID.TempMeasLinCelsius:
                    // The Celsius range of -20 to 80 is fixed and needs no device access.
                    aMeasureInfo = new MeasureInfoLin();
                    aMeasureInfo.ProdMeasType = aMeasurement;
                    ((MeasureInfoLin)aMeasureInfo).MinVal = -20.0f;
                    ((MeasureInfoLin)aMeasureInfo).MaxVal = 80.0f;
                    aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
                    aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.degreeC;
                    aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
                    break;
                case TitanProdMeasureID.TempMeasLinFahrenheit:
                    // -4 to 176 °F is the same span as -20 to 80 °C converted.
                    aMeasureInfo = new MeasureInfoLin();
                    aMeasureInfo.ProdMeasType = aMeasurement;
                    ((MeasureInfoLin)aMeasureInfo).MinVal = -4.0f;
                    ((MeasureInfoLin)aMeasureInfo).MaxVal = 176.0f;
                    aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
                    aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.degreeF;
                    aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
                    break;
                case TitanProdMeasureID.VddMeasLin:
                    // The supply voltage range is fixed at 0 to 3.6 volts.
                    aMeasureInfo = new MeasureInfoLin();
                    aMeasureInfo.ProdMeasType = aMeasurement;
                    ((MeasureInfoLin)aMeasureInfo).MinVal = 0.0f;
                    ((MeasureInfoLin)aMeasureInfo).MaxVal = 3.6f;
                    aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
                    aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.volt;
                    aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
                    break;
                default:
                    throw new Exception("TitanProduct.GetMeasureInfo: unknown TitanProdMeasureID enum.");
            }

            // Every fixed-range case leaves error at NoError, so only the flow case can return a
            // device error.
            return error;
        }

        /// <summary>
        /// Gets the scale factor for the currently selected measurement.
        /// </summary>
        /// <param name="aScaleFactor">Returns the scale factor for the currently selected measurement.</param>
        /// <returns>Error code given by the function. <see cref="AppLayerError.Type.NoError"/> if no error occurs during function execution.</returns>
        public AppLayerError.Type GetScaleFactor(out ushort aScaleFactor)
        {
            // Only channel 0 decides the factor; the measurement in channel 1 is never looked at.
            switch (((TitanLiquiFlowProdMeasType)_MeasurementChannel[0]).ID)
            {
                case TitanProdMeasureID.FlowMeasLin:
                    // Linear flow passes on the factor and error code from the flow scale-factor
                    // call.
                    return GetScaleFactorFlow(out aScaleFactor);
                case TitanProdMeasureID.FlowMeasTickRaw:
                case TitanProdMeasureID.TempMeasTickRaw:
                    // Raw ticks are not scaled, so a factor of 1 leaves them unchanged.
                    aScaleFactor = 1;
                    break;
                case TitanProdMeasureID.TempMeasLinCelsius:
                    // A factor of 10 means a raw value of 235 stands for 23.5 °C.
                    aScaleFactor = (ushort)10;
                    break;
                default:
                    // Any other reading on channel 0, such as Fahrenheit or supply voltage, throws
                    // instead of returning an error code.
                    throw new Exception("TitanLiquiFlowSensorProduct.GetScaleFactor: Function not ready for given measure type.");
            }
            return AppLayerError.Type.NoError;
        }

        /// <summary>
        /// Perform initialization steps required before starting measures on a flow sensor device.
        /// </summary>
        /// <returns>Error code given by the function. <see cref="AppLayerError.Type.NoError"/> if no error occurs during function execution.</returns>
        protected override AppLayerError.Type InitializeSensorBeforeMeasureThreadStarts()
        {
            AppLayerError.Type error;

            // This is written first, and a failure returns at once, so the power-up behaviour
            // below is not sent.
            error = ((TitanSensor)_Sensor).SetHeaterAtMeasureEndSetting(TitanSensor.HeaterAtMeasureEnd.KeepAsIs);
            if (error != AppLayerError.Type.NoError)
            {
                return error;
            }
            // The result of this second write is what the method returns.
            error = ((TitanSensor)_Sensor).SetHeaterPowerUpBehaviour(TitanSensor.HeaterPowerUpBehavior.PowerUpForFlowTempVdd);

            return error;
        }
    }
}
