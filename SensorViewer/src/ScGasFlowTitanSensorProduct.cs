/*
 * A gas flow sensor with the SF04 (Titan) chip, connected to the sensor cable. It is measured like
 * the liquid flow sensor on the cable; only its measurement types differ, and it gives the
 * linearized temperature in Kelvin.
 */
using System;
using Melmevan.SHDLC.SensorCable;

namespace SensorViewer
{
    [System.ComponentModel.Description("Gas Flow Sensor (SF04 chip), connected to sensor cable")]
    public class ScGasFlowTitanSensorProduct : ScLiquiFlowSensorProduct
    {
        public ScGasFlowTitanSensorProduct(IComHwShdlc aComHw, ComProtocolConfigShdlc aComProtocolConfig)
            : base(aComHw, aComProtocolConfig)
        {
            // The flag is set before Load, and the inherited range and conversion code read it:
            // linearized temperature then spans 253.15 to 353.15 K and each reading gets 273.15
            // added.
            mTemperatureInKelvin = true;
        }


        public override void Load()
        {
            // base.Load creates the device, stops any running measurement and allocates the
            // channel array; the list is then refilled with this product's types, and channel 0 is
            // replaced in that array.
            base.Load();

            _PossibleMeasurements.Clear();
            _PossibleMeasurements.Add(new ScGasFlowTitanProdMeasType(ScGasFlowTitanProdMeasureID.FlowMeasLin));
            _PossibleMeasurements.Add(new ScGasFlowTitanProdMeasType(ScGasFlowTitanProdMeasureID.FlowMeasTickRaw));
            _PossibleMeasurements.Add(new ScGasFlowTitanProdMeasType(ScGasFlowTitanProdMeasureID.TempMeasLinKelvin));
            _PossibleMeasurements.Add(new ScGasFlowTitanProdMeasType(ScGasFlowTitanProdMeasureID.TempMeasTickRaw));
            _MeasurementChannel[0] = new ScGasFlowTitanProdMeasType(ScGasFlowTitanProdMeasureID.FlowMeasLin);
        }


        /// <summary>
        /// The inherited configuration, conversion, range and resolution code asks this method for
        /// each measurement's quantity and linearization, so the gas types map onto the same cable
        /// settings.
        /// </summary>
        protected override void GetMeasurementKind(ProdMeasType aMeasurement, out MeasureType aMeasureType, out bool aLinearized)
        {
            switch (((ScGasFlowTitanProdMeasType)aMeasurement).ID)
            {
                case ScGasFlowTitanProdMeasureID.FlowMeasLin: aMeasureType = MeasureType.Flow; aLinearized = true; break;
                case ScGasFlowTitanProdMeasureID.FlowMeasTickRaw: aMeasureType = MeasureType.Flow; aLinearized = false; break;
                case ScGasFlowTitanProdMeasureID.TempMeasLinKelvin: aMeasureType = MeasureType.Temperature; aLinearized = true; break;
                case ScGasFlowTitanProdMeasureID.TempMeasTickRaw: aMeasureType = MeasureType.Temperature; aLinearized = false; break;
                default: throw new Exception("ScGasFlowTitanSensorProduct.GetMeasurementKind: unknown ScGasFlowTitanProdMeasureID enum.");
            }
        }
    }
}
