namespace SensorViewer {
	///<version>1.00</version>
	#region SensorProductSensibus

	///<summary>
	///Base class for sensor product with Sensibus hardware interface and Sensibus protocol.
	///</summary>
	public abstract class SensorProductSensibus : SensorProduct {
		#region Constructor

		/// <summary>
		/// The instance of the hardware used by this product <see cref="SensorProductSensibus"/> class.
		/// </summary>
		public SensorProductSensibus(IComHwSensibus aComHw, ComProtocolConfigSensibus aComProtocolConfig) {
			SensibusComHardware = aComHw;
			SensibusComProtocolConfig = aComProtocolConfig;
		}
		#endregion

		/// <summary>
		/// Com hardware handle with interface <see cref="IComHwSensibus"/>
		/// </summary>
		#region Member var
		public IComHwSensibus SensibusComHardware { get; set; }
		public ComProtocolConfigSensibus SensibusComProtocolConfig { get; set; }
		#endregion

		/// <summary>
		/// Die base-constructor may not be used.
		/// </summary>
		#region Not Implemented
		private SensorProductSensibus() { }
		#endregion

	} // class SensorProductSensibus

	#endregion
}
