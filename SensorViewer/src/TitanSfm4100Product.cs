/*
 * Sets up a flow sensor product on the same TitanSensor driver: Load creates the sensor, allows a
 * linearized flow reading plus raw flow and temperature ticks, and enables only channel 0.
 */
namespace SensorViewer
{
    using System.ComponentModel;

    /// <summary>
    /// Only the constructor and Load are overridden, so measuring and resolution handling come from
    /// TitanProduct.
    /// </summary>
    [Description("SFM4100 Product")]
    public class TitanSfm4100Product : TitanProduct
    {
        //*****************************************************************************
        //
        // Public functions
        //
        //*****************************************************************************

        /// <summary>
        /// Constructor for TitanSfm4100Product class
        /// </summary>
        /// <param name="aComHw">I2C communication hardware instance</param>
        /// <param name="aComProtocolConfig">I2C communication protocol configuration</param>
        public TitanSfm4100Product(IComHwI2c aComHw, ComProtocolConfigI2c aComProtocolConfig) : base(aComHw, aComProtocolConfig)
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
            // The entries use the shared TitanProdMeasureID values rather than a product-specific
            // enum.
            _PossibleMeasurements.Add(new TitanSfm4100ProdMeasType(TitanProdMeasureID.FlowMeasLin));
            _PossibleMeasurements.Add(new TitanSfm4100ProdMeasType(TitanProdMeasureID.FlowMeasTickRaw));
            _PossibleMeasurements.Add(new TitanSfm4100ProdMeasType(TitanProdMeasureID.TempMeasTickRaw));

            // Set-up measurement channels, maximum channel number is 2
            _MeasurementChannel = new ProdMeasType[2];
            // Channel 0 starts on the linearized flow reading; slot 1 is null and so disabled.
            _MeasurementChannel[0] = new TitanSfm4100ProdMeasType(TitanProdMeasureID.FlowMeasLin);

            // Disable channel 2 as it is not used
            _MeasurementChannel[1] = null;
        }
    }
}
