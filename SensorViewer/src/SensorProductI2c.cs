namespace SensorViewer {
	///<version>2.00</version>
	#region SensorProductI2c

	///<summary>
	///Base class for sensor product with I2c hardware interface and I2c protocol.
	///</summary>
	public abstract class SensorProductI2c : SensorProduct {

		/// <summary>
		/// The instance of the hardware used by this product <see cref="SensorProductI2c"/> class.
		/// </summary>
		#region Constructor
		public SensorProductI2c(IComHwI2c aComHw, ComProtocolConfigI2c aComProtocolConfig) {
			// The constructor only stores these references; the sensor object is created later in
			// Load, so the register and measure methods need Load to run first.
			I2cComHardware = aComHw;
			I2cComProtocolConfig = aComProtocolConfig;
		}
		#endregion

		/// <summary>
		/// Com hardware handle with interface <see cref="IComHwI2c"/>
		/// </summary>
		#region Member var
		public IComHwI2c I2cComHardware { get; set; }
		public ComProtocolConfigI2c I2cComProtocolConfig { get; set; }
		#endregion

		/// <summary>
		/// Die base-constructor may not be used.
		/// </summary>
		#region Not Implemented
		private SensorProductI2c() { }
		#endregion

	} // class SensorProductI2c

	#endregion
}
