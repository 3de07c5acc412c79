using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;


namespace SensorViewer {
	///<version>1.00</version>
	#region Sts2xProduct

	/// <summary>
	/// STS2x temperature sensor proucts.
	/// </summary>
	[Description("STS2x Product")]
	public class Sts2xProduct : SensorProductI2c {

		private Dictionary<Sts2xProdMeasureID, int> _CurrentResolutions = new Dictionary<Sts2xProdMeasureID, int>();

		#region Constructor
		public Sts2xProduct(IComHwI2c aComHw, ComProtocolConfigI2c aComProtocolConfig)
			: base(aComHw, aComProtocolConfig) {
		} // constructor


		/// <summary>
		/// Initializes member variables before the measure thread is started.<br />
		/// </summary>
		public override void Load() {
			// init with ELARA sensor
			_Sensor = new ElaraSensor(I2cComHardware, I2cComProtocolConfig);

			// set the availbale measurements
			_PossibleMeasurements.Add(new Sts2xProdMeasType(Sts2xProdMeasureID.TempMeasCelsius));
			// The raw tick type is not listed here, so GetMeasureInfo, GetPossibleResolutions and
			// SetResolution reject it, even though their switches handle it.
			_PossibleMeasurements.Add(new Sts2xProdMeasType(Sts2xProdMeasureID.TempMeasFahrenheit));

			// set up the mesurement channel
			_MeasurementChannel = new ProdMeasType[1];
			// channel 0 is used for temperature
			_MeasurementChannel[0] = new Sts2xProdMeasType(Sts2xProdMeasureID.TempMeasCelsius);

			MeasureThreadLoopDelayMs = 1000; // normal operation, measure periodically every second

			// init the resolutions
			// measure resultions are device dependend, so we have to read this with the sensor
			ReadResolutionsFromSensor(true);			
		} // Load()


		public override void ShutDown() {
			if (MeasureThreadRunning) {
				StopMeasureThread();
			}
			// release the refernce to the sensor
			_Sensor = null;
		} // ShutDown()
		#endregion
		

		#region Sts2x register acces
		public List<KeyValuePair<ElaraSensor.ElaraRegID, RegInfo>> GetAllAccessibleRegisters() {
			return ((ElaraSensor)_Sensor).GetAllAccessibleRegisters();
		}

		public List<KeyValuePair<ElaraSensor.ElaraRegID, RegInfo>> GetAccessibleRegisters(RegInfo.AccRight aRequiredAccRight) {
			return ((ElaraSensor)_Sensor).GetAccessibleRegisters(aRequiredAccRight);
		}

		/// <summary>
		/// Read a register of the device.
		/// </summary>
		/// <param name="aRegister">Register ID.</param>
		/// <param name="aValue">Value read from the device.</param>
		/// <returns><see cref="AppLayerError.Type"/></returns>
		public AppLayerError.Type ReadRegister(ElaraSensor.ElaraRegID aRegister, out ushort aValue) {
			return ((ElaraSensor)_Sensor).ReadRegister(aRegister, out aValue);
		}

		/// <summary>
		/// Write a register of the device.
		/// </summary>
		/// <param name="aRegister">Register ID.</param>
		/// <param name="aValue">Value written to the device.</param>
		/// <returns><see cref="AppLayerError.Type"/></returns>
		public AppLayerError.Type WriteRegister(ElaraSensor.ElaraRegID aRegister, ushort aValue) {
			return ((ElaraSensor)_Sensor).WriteRegister(aRegister, aValue);
		}
		#endregion


		#region Sts2x measure methods
		/// <summary>
		/// Executes a measurement on the device.
		/// </summary>
		/// <param name="aChannel">The number of the MeasureChannel, which should be used for the measurement.</param>
		/// <param name="aMeasValue">A <see cref="MeasValue"/> object which contains the measured value and the validation flag.</param>
		/// <returns><see cref="AppLayerError.Type"/></returns>
		/// <exception cref="System.Exception">Thrown when channel is out of range or disabled, or for any
		/// other unexpected errors.</exception>
		public override AppLayerError.Type Measure(int aChannel, out MeasValue aMeasValue) {
			aMeasValue = null;
			// check if the selected measurement channel exists
			if (aChannel < 0 || aChannel >= _MeasurementChannel.Length) {
				throw new Exception("Sts2xProduct.Measure: the measure channel number (" + aChannel.ToString() + ") is out of range.");
			}
			// check if the selected measurement channel is enabled
			if (_MeasurementChannel[aChannel] == null) {
				throw new Exception("Sts2xProduct.Measure: the measure channel #" + aChannel.ToString() + " is disabled.");
			}
			// get ProdMeasureIt
			Sts2xProdMeasureID measId = ((Sts2xProdMeasType)_MeasurementChannel[aChannel]).ID;

			return MeasureInternal(measId, out aMeasValue);
		} // Measure()


		/// <summary>
		/// Get the <see cref="MeasureInfo"/> for an measure channel.
		/// </summary>
		/// <param name="aChannel">Measurement channel number.</param>
		/// <param name="aMeasureInfo"><see cref="MeasureInfo"/> for the given measurement channel.</param>
		/// <returns><see cref="AppLayerError.Type"/></returns>
		/// <exception cref="Exception">Thrown with unknown ProdeMeasureID.</exception>
		public override AppLayerError.Type GetMeasureInfo(int aChannel, out MeasureInfo aMeasureInfo) {
			if(aChannel < 0 || aChannel >= _MeasurementChannel.Length) {
				throw new System.Exception("Sts2xProduct.GetMeasureInfo: channel number is out of range.");
			}
			// check if the selected measurement channel is enabled
			if (_MeasurementChannel[aChannel] == null) {
				throw new Exception("Sts2xProduct.GetMeasureInfo: the measurement channel is not enabled.");
			}
			return GetMeasureInfo(_MeasurementChannel[aChannel], out aMeasureInfo);
		} // GetMeasureInfo()


		/// <summary>
		/// Get the <see cref="MeasureInfo"/> for an measurement type.
		/// </summary>
		/// <param name="aMeasurement">Measurement type.</param>
		/// <param name="aMeasureInfo"><see cref="MeasureInfo"/> for the given measurement type.</param>
		/// <returns><see cref="AppLayerError.Type"/></returns>
		/// <exception cref="Exception">Thrown with unknown measurement type.</exception>
		public override AppLayerError.Type GetMeasureInfo(ProdMeasType aMeasurement, out MeasureInfo aMeasureInfo) {
			// check if this is an supportet meausurement type
			if (_PossibleMeasurements.Find(aMeasurement.IsEqual) == null) {
				throw new Exception("Sts2xProduct.GetMeasureInfo: unknown measurement type '" + aMeasurement + "'.");
			}

			AppLayerError.Type err = AppLayerError.Type.NoError;

			switch (((Sts2xProdMeasType)aMeasurement).ID) {
				case Sts2xProdMeasureID.TempMeasCelsius:
					aMeasureInfo = new MeasureInfoLin();
					aMeasureInfo.ProdMeasType = aMeasurement;
					((MeasureInfoLin)aMeasureInfo).MinVal = -40f;
					((MeasureInfoLin)aMeasureInfo).MaxVal = 125f;
					aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
					aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.degreeC;
					aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
					break;
				case Sts2xProdMeasureID.TempMeasFahrenheit:
					aMeasureInfo = new MeasureInfoLin();
					aMeasureInfo.ProdMeasType = aMeasurement;
					((MeasureInfoLin)aMeasureInfo).MinVal = -40f;
					((MeasureInfoLin)aMeasureInfo).MaxVal = 257f;
					aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
					aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.degreeF;
					aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
					break;
				case Sts2xProdMeasureID.TempMeasTickST:
					aMeasureInfo = new MeasureInfoTick();
					aMeasureInfo.ProdMeasType = aMeasurement;
					((MeasureInfoTick)aMeasureInfo).MinVal = 0;
					((MeasureInfoTick)aMeasureInfo).MaxVal = 16383;
					aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
					aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.tick;
					aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
					break;
				default:
					throw new Exception("Sts2xProduct.GetMeasureInfo: unknown Sts2xProdMeasureID enum.");
			}

			return err;
		} // GetMeasureInfo()


		/// <summary>
		/// Get the possible resolutions for an given measurement type.
		/// </summary>
		/// <param name="aMeasureType">Measurement type.</param>
		/// <returns>List of the possible resolutions <see cref="List{T}"/>.</returns>
		/// <exception cref="Exception">Thrown with unknown measurement type.</exception>
		public override List<int> GetPossibleResolutions(ProdMeasType aMeasureType) {
			List<int> resolutions = new List<int>();

			// check if this is an supportet meausurement type
			if (_PossibleMeasurements.Find(aMeasureType.IsEqual) == null) {
				throw new Exception("Sts2xProduct.GetPossibleResolutions: unknown measurement type '" + aMeasureType + "'.");
			}

			Sts2xProdMeasureID measId = ((Sts2xProdMeasType)aMeasureType).ID;
			switch (measId) {
				case Sts2xProdMeasureID.TempMeasCelsius:
				case Sts2xProdMeasureID.TempMeasFahrenheit:
				case Sts2xProdMeasureID.TempMeasTickST:
					resolutions.Add(11);
					resolutions.Add(12);
					resolutions.Add(13);
					resolutions.Add(14);
					break;
				default:
					throw new Exception("Sts2xProduct.GetPossibleResolutions: unknown Sts2xProdMeasureID enum value.");
			}

			return resolutions;
		} // GetPossibleResolution()


		/// <summary>
		/// Gets the measurement resolution of a measurement type.
		/// </summary>
		/// <param name="aMeasureType">The measurement <see cref="ProdMeasType"/> of interest.</param>
		/// <param name="aResolution">The measurement resomution of the given mesurement type.</param>
		/// <returns><see cref="AppLayerError.Type"/></returns>
		/// <exception cref="Exception">Thrown when there is no resolution set for the given 
		/// measurement type.</exception>
		public override AppLayerError.Type GetResolution(ProdMeasType aMeasureType, out int aResolution) {
			AppLayerError.Type err = AppLayerError.Type.NoError;

			aResolution = 0;
			Sts2xProdMeasureID measId = ((Sts2xProdMeasType)aMeasureType).ID;

			// The entries exist only after ReadResolutionsFromSensor succeeded or filled in
			// defaults, or after a SetResolution; until then this throws.
			if (!_CurrentResolutions.ContainsKey(measId)) {
				throw new Exception("Sts2xProduct.GetResolution: there is no resolution set for the given measure type.");
			}
			aResolution = _CurrentResolutions[measId];

			return err;
		} // GetResolution()


		/// <summary>
		/// Sets the measurement resolution of a measurement type.
		/// </summary>
		/// <param name="aMeasureType">The measurement <see cref="ProdMeasType"/> of interest.</param>
		/// <param name="aResolution">The measurement resomution which should be set for the given mesurement type.</param>
		/// <returns><see cref="AppLayerError.Type"/></returns>
		/// <exception cref="Exception">Thrown when the measurement type is not available or the resolution is not
		/// supported for the selected measurement typte.</exception>
		public override AppLayerError.Type SetResolution(ProdMeasType aMeasureType, int aResolution) {
			AppLayerError.Type err = AppLayerError.Type.NoError;

			// check if this is an supportet meausurement type, and if the resolution is possible for the sensor
			if (_PossibleMeasurements.Find(aMeasureType.IsEqual) == null) {
				throw new Exception("Sts2xProduct.SetResolution: unknown measurement type '" + aMeasureType + "'.");
			}
			// The type check above runs first, so an unknown type reports its own error before
			// GetPossibleResolutions would throw for the same reason.
			if (!GetPossibleResolutions(aMeasureType).Contains(aResolution)) {
				throw new Exception("Sts2xProduct.SetResolution: resolution of " + aResolution.ToString() + "bit is not possible with the measurement '" + aMeasureType + "'.");
			}

			Sts2xProdMeasureID measureId = ((Sts2xProdMeasType)aMeasureType).ID;
			switch (measureId) {
				case Sts2xProdMeasureID.TempMeasCelsius:
				case Sts2xProdMeasureID.TempMeasFahrenheit:
				case Sts2xProdMeasureID.TempMeasTickST:
					// The user register holds one resolution setting shared by all temperature
					// measurements, so changing one type updates all three entries to keep them
					// equal.
					if (_CurrentResolutions.ContainsKey(Sts2xProdMeasureID.TempMeasCelsius)) {
						_CurrentResolutions[Sts2xProdMeasureID.TempMeasCelsius] = aResolution;
					} else {
						_CurrentResolutions.Add(Sts2xProdMeasureID.TempMeasCelsius, aResolution);
					}
					if (_CurrentResolutions.ContainsKey(Sts2xProdMeasureID.TempMeasFahrenheit)) {
						_CurrentResolutions[Sts2xProdMeasureID.TempMeasFahrenheit] = aResolution;
					} else {
						_CurrentResolutions.Add(Sts2xProdMeasureID.TempMeasFahrenheit, aResolution);
					}
					if (_CurrentResolutions.ContainsKey(Sts2xProdMeasureID.TempMeasTickST)) {
						_CurrentResolutions[Sts2xProdMeasureID.TempMeasTickST] = aResolution;
					} else {
						_CurrentResolutions.Add(Sts2xProdMeasureID.TempMeasTickST, aResolution);
					}
					break;
				default:
					throw new Exception("Sts2xProduct.SetResolution: Unknown Sts2xProdMeasureID enum value.");
			} // switch

			return err;
		} // SetResolution()
		#endregion

		/// <summary>
		/// Reads the 64 bit sensor serial number.
		/// </summary>
		/// <param name="aSerial">The value of the serial number.</param>
		/// <returns><see cref="AppLayerError.Type"/></returns>
		public override AppLayerError.Type GetProductSerial(out ulong aSerial) {			
			return ((ElaraSensor)Sensor).GetChipSerial(out aSerial);
		}

		/// <summary>
		/// Reads the article code of the sensor.
		/// </summary>
		/// <param name="aArticleCode">The value of the article code.</param>
		/// <returns><see cref="AppLayerError.Type"/></returns>
		public override AppLayerError.Type GetProductArticleCode(out string aArticleCode) {
			// The article code is a fixed string and is not read from the device, unlike the
			// serial number.
			aArticleCode = "STS21";
			return AppLayerError.Type.NoError;
		}

		#region Measure Thread

		/// <summary>
		/// Thread function for measurement. <br />
		/// Errors are shown in a message box; the sensor registers are restored when the thread ends.
		/// </summary>
		protected override void MeasureThread(object aMeasureThreadData) {
			try {
				Stopwatch intervalWatch = new Stopwatch();
				bool measureThreadError = false;
				AppLayerError.Type err = AppLayerError.Type.NoError;
				DateTime startTime;
				MeasValue measValue = new MeasValTick(0);
				UInt64 sampleCount = 0;
				Dictionary<int, MeasSample> samples = new Dictionary<int, MeasSample>();
				bool backupRegistersDone = false;

				// get the list of enabled measurement channels
				List<int> measureChannelList = GetListOfEnabledMeasureChannels();

				// init the event data
				MeasEventData eventData = new MeasEventData(measureChannelList);
				eventData.TimeStampFormat = TimeStampFormat;

				// create the stopwatch for periodic time measurement
				DateTimePrecise preciseNow = new DateTimePrecise(10); // start the time measurement service
				Stopwatch sendDataIntervalWatch = new Stopwatch();
				sendDataIntervalWatch.Start();

				// set the measurement info
				foreach (int ch in measureChannelList) {
					MeasureInfo measInfo;
					err = GetMeasureInfo(ch, out measInfo);
					if (err != AppLayerError.Type.NoError) {
						measureThreadError = true;
						continue;
					}
					measInfo.ProdMeasType = (ProdMeasType)_MeasurementChannel[ch].Clone();
					eventData.SetMeasureChannelInfo(ch, measInfo);
				}

				intervalWatch.Start();
				// get the start time
				if (TimeStampFormat == TimeInfoFormat.Absolute) {
					// With absolute time stamps the start is tick zero, so relativeTime holds the
					// absolute time since that zero and not the time since the thread started.
					startTime = new DateTime(0);
				} else {
					startTime = preciseNow.Now;
				}

				// The register contents are saved before the first measurement, because each
				// measurement rewrites the user register; the finally block puts them back when
				// the thread ends.
				if (((ElaraSensor)Sensor).BackupRegisters() != AppLayerError.Type.NoError) {
					measureThreadError = true;
				}           

				// check if an error has occured durnig sensor init
				if (measureThreadError == true) {
					// The stop request and the stop event are sent before the throw, so the main
					// thread learns that measuring has ended before the message box from the catch
					// blocks this thread.
					MeasureThreadStopRequested = true;
					// inform the main thread, that this thread will stop now.
					SendAfterMeasureThreadStopedEvent();
					// let the main thread process all waiting events
					Application.DoEvents();
					// stop this thread, otherwise the device may be damaged.
					throw new Exception("Could not initialize the sensor devices.");
				}

				// measurement loop
				while (!MeasureThreadStopRequested) {
					// compute the relative sample time
					DateTime relativeTime = new DateTime((preciseNow.Now - startTime).Ticks);

					// loop over all enabled channels
					// Combined: first all different measurements are executed, after that all values are read in the order of the available channles.
					for (int ch = 0; ch < _MeasurementChannel.Length; ch++) {
						if (_MeasurementChannel[ch] != null) { // process data only if the channel is enabled
							Sts2xProdMeasureID measId = ((Sts2xProdMeasType)_MeasurementChannel[ch]).ID;

							// execute the measurement
							err = MeasureInternal(measId, out measValue);

							// The sample gets a clone, because measValue is replaced on the next
							// call; a clone also keeps later changes from reaching a sample
							// already queued.
							samples.Add(ch, new MeasSample(err, (MeasValue)(measValue.Clone())));

							// After a measurement error the saved registers are restored at once.
							// The flag keeps the restore running on every later sample until one
							// restore succeeds.
							if (err!=AppLayerError.Type.NoError || backupRegistersDone) {
								if (((ElaraSensor)Sensor).RestoreRegisters() != AppLayerError.Type.NoError) {
									backupRegistersDone = true;
								} else {
									backupRegistersDone = false;
								}
							}
						}
					}

					// add the samples of all enabled channels to the event data
					eventData.Add(sampleCount, relativeTime, samples);
					// The dictionary is reused for each sample, so it must be cleared after each
					// one; otherwise the next Add with the same channel key throws
					// ArgumentException.
					samples.Clear();

					// increment the sample number
					sampleCount++;

					// check if its time to fire a new event...
					if (sendDataIntervalWatch.ElapsedMilliseconds >= MeasureDataEventIntervalMinMs) {
						// fire the event
						if (eventData.NoOfEntries > 0) {
							// eventdata object has to be cloned, since it is send by reference
							SendNewMeasureDataEvent((MeasEventData)eventData.Clone());
							// and create a new instance of the object
							eventData.Clear();
						}

						// and restart time measurement
						sendDataIntervalWatch.Reset();
						// This timer batches samples into events no more often than
						// MeasureDataEventIntervalMinMs, independent of the measurement period.
						sendDataIntervalWatch.Start();
					}

					// wait before starting the next measurement
					while (intervalWatch.ElapsedMilliseconds < MeasureThreadLoopDelayMs && !MeasureThreadStopRequested) {
						// run the task switcher, so other threads get enough CPU time
						Thread.Sleep(1);
					}
					// The interval is measured from the start of one loop pass to the start of the
					// next, so measuring time counts toward the 1000 ms period and is not added to
					// it.
					intervalWatch.Reset();
					intervalWatch.Start();
				}
			} catch (Exception ex) {
				MessageBox.Show("Error: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			} finally {
				((ElaraSensor)Sensor).RestoreRegisters();
				// The field is set directly at the very end, so MeasureThreadRunning stays true
				// until the registers have been restored.
				_MeasureThreadRunning = false;
			}
		} // MeasureThread()

		/// <summary>
		/// Checks if the given MeasureThreadData is compatible with this product.
		/// No checks are done for type <see cref="MeasureThreadData"/>. <br />
		/// </summary>
		/// <param name="aMeasureThreadData">The given <see cref="MeasureThreadData"/>.</param>
		protected override void CheckMeasurtThreadData(MeasureThreadData aMeasureThreadData) {
			if (aMeasureThreadData != null) {
				Type tmp = aMeasureThreadData.GetType();
				// A null value is accepted. Any MeasureThreadData or a subclass of it passes the
				// check, and nothing else does.
				if (!tmp.IsSubclassOf(typeof(MeasureThreadData)) && (tmp != typeof(MeasureThreadData))) {
					throw new Exception("Sts2xProduct.CheckMeasurtThreadData: The measure thread data must be a MeasureThreadData object.");
				}
			}
		} // CheckMeasurtThreadData()
		#endregion // Measure Thread


		#region Internal Methods
		/// <summary>
		/// Executes the measurement and reads the measruand form sensor.
		/// </summary>
		/// <param name="aMeasId">The measure id <see cref="Sts2xProdMeasureID"/>.</param>
		/// <param name="aMeasValue">A <see cref="MeasValue"/> object which contains the measured value and the validation flag.</param>
		/// <returns><see cref="AppLayerError.Type"/></returns>
		/// <exception cref="Exception">Thrown with unknown measure id.</exception>
		protected AppLayerError.Type MeasureInternal(Sts2xProdMeasureID aMeasId, out MeasValue aMeasValue) {
			AppLayerError.Type err;
			UInt16 measVal = 1;
			int resolution;
			// Lut1 is only a default for the compiler's definite-assignment rule; it is never used
			// for conversion, because every conversion below requires err to be NoError.
			ElaraSensor.ElaraLutId elaraLutId = ElaraSensor.ElaraLutId.Lut1;

			// set resolution
			err = WriteResolutionToSensor(aMeasId);
			// The LUT is read only if the resolution write succeeded; otherwise err carries the
			// write error and the switch below skips every sensor access.
			if (err == AppLayerError.Type.NoError) {
				err = ReadUsedLutIdFromSensor(out elaraLutId);
			}
			switch (aMeasId) {
				case Sts2xProdMeasureID.TempMeasCelsius:
					// This lookup runs even when the register write failed, so a missing entry in
					// _CurrentResolutions throws here instead of returning an error code.
					resolution = _CurrentResolutions[aMeasId];
					aMeasValue = new MeasValLin(0f);
					if (err == AppLayerError.Type.NoError) { err = ((ElaraSensor)Sensor).SendMeasureCommand(ElaraSensor.ElaraMeasureID.TempMeasHoldmaster); }
					if (err == AppLayerError.Type.NoError) { err = ((ElaraSensor)Sensor).ReadMeasurand(out measVal); }
					// The resolution is passed in but the conversion functions ignore it; the
					// formula scales the raw 16-bit word the same way at every resolution.
					if (err == AppLayerError.Type.NoError) { ((MeasValLin)aMeasValue).Value = TempTickToTCelsius(elaraLutId, measVal, resolution); }
					break;
				case Sts2xProdMeasureID.TempMeasFahrenheit:
					resolution = _CurrentResolutions[aMeasId];
					aMeasValue = new MeasValLin(0f);
					if (err == AppLayerError.Type.NoError) { err = ((ElaraSensor)Sensor).SendMeasureCommand(ElaraSensor.ElaraMeasureID.TempMeasHoldmaster); }
					if (err == AppLayerError.Type.NoError) { err = ((ElaraSensor)Sensor).ReadMeasurand(out measVal); }
					if (err == AppLayerError.Type.NoError) { ((MeasValLin)aMeasValue).Value = TempTickToTFahrenheit(elaraLutId, measVal, resolution); }
					break;
				case Sts2xProdMeasureID.TempMeasTickST:
					aMeasValue = new MeasValTick(0);
					if(err == AppLayerError.Type.NoError) { err = ((ElaraSensor)Sensor).SendMeasureCommand(ElaraSensor.ElaraMeasureID.TempMeasHoldmaster); }
					if(err == AppLayerError.Type.NoError) { err = ((ElaraSensor)Sensor).ReadMeasurand(out measVal); }
					// The tick channel reports the raw 16-bit measurand unchanged. The range in
					// GetMeasureInfo is 0 to 16383, which is narrower than the full 16-bit range.
					if(err == AppLayerError.Type.NoError) { ((MeasValTick)aMeasValue).Value = measVal; }
					break;
				default:
					throw new Exception("Sts2xProduct.MeasureInternal: unknown Sts2xProdMeasurdID enum value.");
			}
			return err;
		} // MeasureInternal()

		/// <summary>
		/// Reads the measuremnt resolutions from the sensor. <br />
		/// Since RH and T resolution are common on the same register and the API offer
		/// temperature resolution only, the internal (applied) measurement resolution
		/// have to be read.
		/// </summary>
		/// <param name="aInitWithDefaultsIfComError">If there is a communication error the resolutions are set with default values.</param>
		/// <returns><see cref="AppLayerError.Type"/></returns>
		protected AppLayerError.Type ReadResolutionsFromSensor(bool aInitWithDefaultsIfComError) {
			AppLayerError.Type err;
			UInt16 tmp;
			byte sensRes = 0;

			// clear the resolutions
			_CurrentResolutions.Clear();
			
			// read the register
			err = ((ElaraSensor)Sensor).ReadRegister(ElaraSensor.ElaraRegID.UserReg, out tmp);
			if (err == AppLayerError.Type.NoError) {
				// Bit 7 of the user register becomes bit 1 of sensRes and bit 0 stays bit 0, so
				// 0x81 gives 3 (11 bit), 0x80 gives 2 (13 bit), 0x01 gives 1 (12 bit) and 0x00
				// gives 0 (14 bit).
				sensRes |= (byte)((tmp & 0x80) >> 6);
				sensRes |= (byte)(tmp & 0x01);

				switch (sensRes) {
					case 0:
						_CurrentResolutions.Add(Sts2xProdMeasureID.TempMeasCelsius, 14);
						_CurrentResolutions.Add(Sts2xProdMeasureID.TempMeasFahrenheit, 14);
						_CurrentResolutions.Add(Sts2xProdMeasureID.TempMeasTickST, 14);
						break;
					case 1:
						_CurrentResolutions.Add(Sts2xProdMeasureID.TempMeasCelsius, 12);
						_CurrentResolutions.Add(Sts2xProdMeasureID.TempMeasFahrenheit, 12);
						_CurrentResolutions.Add(Sts2xProdMeasureID.TempMeasTickST, 12);
						break;
					case 2:
						_CurrentResolutions.Add(Sts2xProdMeasureID.TempMeasCelsius, 13);
						_CurrentResolutions.Add(Sts2xProdMeasureID.TempMeasFahrenheit, 13);
						_CurrentResolutions.Add(Sts2xProdMeasureID.TempMeasTickST, 13);
						break;
					case 3:
						_CurrentResolutions.Add(Sts2xProdMeasureID.TempMeasCelsius, 11);
						_CurrentResolutions.Add(Sts2xProdMeasureID.TempMeasFahrenheit, 11);
						_CurrentResolutions.Add(Sts2xProdMeasureID.TempMeasTickST, 11);
						break;
					// sensRes holds only two bits, so values 0 to 3 cover every case and this
					// branch cannot be reached.
					default:
						throw new Exception("Sts2xProduct.ReadResolutionsFromSensor: unknown resolution.");
				}
			} else {
				// When the flag is false and the read fails, the dictionary stays empty. In that
				// case every later GetResolution or measurement throws until a resolution is set.
				if (aInitWithDefaultsIfComError) {
					_CurrentResolutions.Add(Sts2xProdMeasureID.TempMeasCelsius, 14);
					_CurrentResolutions.Add(Sts2xProdMeasureID.TempMeasFahrenheit, 14);
					_CurrentResolutions.Add(Sts2xProdMeasureID.TempMeasTickST, 14);
				}
			}

			return err;
		} // ReadResolutionsFromSensor()

		/// <summary>
		/// Writes the measurement resolution to the sensor. <br />
		/// Where the relative humidity resolution is set once and as side-effect the temperature resolution will 
		/// be changed. Therefore the selected RH resolution depends on the temperature resolution:
		/// RH resolution 12 bit -> T resolution 14 bit; RH resolution 08 bit -> T resolution 12 bit;
		/// RH resolution 10 bit -> T resolution 13 bit; RH resolution 11 bit -> T resolution 11 bit;
		/// </summary>
		/// <param name="aMeasId">The mesurement type.</param>
		/// <returns><see cref="AppLayerError.Type"/></returns>
		protected AppLayerError.Type WriteResolutionToSensor(Sts2xProdMeasureID aMeasId) {
			AppLayerError.Type err;
			UInt16 tmp;

			// read the current setting on the chip
			err = ((ElaraSensor)Sensor).ReadRegister(ElaraSensor.ElaraRegID.UserReg, out tmp);
			// the write the register if the read access was successful
			if (err == AppLayerError.Type.NoError) {
				// The mask 0x7E clears bits 7 and 0, the two resolution bits, and keeps bits 1 to
				// 6, so the LUT bits read by ReadUsedLutIdFromSensor survive the rewrite.
				tmp &= 0x7E; // delete resolution bits
				switch (aMeasId) {
					case Sts2xProdMeasureID.TempMeasCelsius:
					case Sts2xProdMeasureID.TempMeasFahrenheit:
					case Sts2xProdMeasureID.TempMeasTickST:
						// All three measurement IDs always hold the same value, because
						// SetResolution and ReadResolutionsFromSensor write all three together; a
						// missing key throws KeyNotFoundException here.
						if (_CurrentResolutions[aMeasId] == 14) {
							tmp |= 0x00; // T=14, RH=12
						} else if (_CurrentResolutions[aMeasId] == 12) {
							tmp |= 0x01; // T=12, RH=08
						} else if (_CurrentResolutions[aMeasId] == 13) {
							// These encodings are the reverse of the decoding in
							// ReadResolutionsFromSensor; changing one without the other makes the
							// read-back resolution differ from the written one.
							tmp |= 0x80; // T=13, RH=10
						} else if (_CurrentResolutions[aMeasId] == 11) {
							tmp |= 0x81; // T=11, RH=11
						} else {
							throw new Exception("Sts2xProduct.WriteResolutionsToSensor: illegal resolution in _CurrentRewolutions.");
						}
						break;
					default:
						throw new Exception("Sts2xProduct.WriteResolutionsToSensor: unknown Sts2xProdMeasurdID enum value.");
				}
				// This is a read-modify-write on the user register and it runs before every single
				// measurement, so each sample costs one extra register read and one register
				// write.
				err = ((ElaraSensor)Sensor).WriteRegister(ElaraSensor.ElaraRegID.UserReg, tmp);
			}
				return err;
		} // WriteResolutionToSensor()

		/// <summary>
		/// Reads the LUT ID form the sensor.
		/// </summary>
		/// <param name="aLutId">LUT ID.</param>
		/// <returns><see cref="AppLayerError.Type"/></returns>
		private AppLayerError.Type ReadUsedLutIdFromSensor(out ElaraSensor.ElaraLutId aLutId) {
			AppLayerError.Type err;
			UInt16 tmp;

			aLutId = ElaraSensor.ElaraLutId.Lut1;
			// read the current setting on the chip
			err = ((ElaraSensor)Sensor).ReadRegister(ElaraSensor.ElaraRegID.UserReg, out tmp);
			if (err == AppLayerError.Type.NoError) {
				// Bits 3 to 5 of the user register select the LUT; for example 0x18 gives (0x18 &
				// 0x38) >> 3 = 3, which is Lut3.
				switch ((tmp & 0x38) >> 3) {
					case 0:
						aLutId = ElaraSensor.ElaraLutId.LutDisabled;
						break;
					case 1:
						aLutId = ElaraSensor.ElaraLutId.Lut1;
						break;
					case 2:
						aLutId = ElaraSensor.ElaraLutId.Lut2;
						break;
					case 3:
						aLutId = ElaraSensor.ElaraLutId.Lut3;
						break;
					case 4:
						aLutId = ElaraSensor.ElaraLutId.Lut4;
						break;
					case 5:
						aLutId = ElaraSensor.ElaraLutId.Lut5;
						break;
					case 6:
						aLutId = ElaraSensor.ElaraLutId.Lut6;
						break;
					case 7:
						aLutId = ElaraSensor.ElaraLutId.Lut7;
						break;
					// The three-bit field spans 0 to 7, so every value has a case and this branch
					// cannot be reached.
					default:
						throw new Exception("Sts2xProduct.ReadUsedLutIdFromSensor: illegal LUT ID code read from sensor.");
				}
			}
			return err;
		} // ReadUsedLutId()


		/// <summary>
		/// Returns the corresponding T resolution for an RH resolution. Where
		/// RH resolution 12 bit -> T resolution 14 bit; RH resolution 08 bit -> T resolution 12 bit;
		/// RH resolution 10 bit -> T resolution 13 bit; RH resolution 11 bit -> T resolution 11 bit;
		/// </summary>
		/// <param name="aRhRes">The RH measurment resolution.</param>
		/// <returns>T resolution.</returns>
		/// <exception cref="Exception">Thrown with illegal RH measurment resolution.</exception>
		protected int RhResToTRes(int aRhRes) {
			int tempRes;
			switch (aRhRes) {
				case 12:
					tempRes = 14;
					break;
				case 8:
					tempRes = 12;
					break;
				case 10:
					tempRes = 13;
					break;
				case 11:
					tempRes = 11;
					break;
				default:
					throw new Exception("Sts2xProduct.RhResToTRes: illegal RH resolution (" + aRhRes.ToString() + " bit).");
			}
			return tempRes;
		} //RhResToTRes()


		/// <summary>
		/// Returns the corresponding RH resolution for an T resolution. Where
		/// RH resolution 12 bit -> T resolution 14 bit; RH resolution 08 bit -> T resolution 12 bit;
		/// RH resolution 10 bit -> T resolution 13 bit; RH resolution 11 bit -> T resolution 11 bit;
		/// </summary>
		/// <param name="aTRes">The T measurment resolution.</param>
		/// <returns>RH resolution.</returns>
		/// <exception cref="Exception">Thrown with illegal T measurment resolution.</exception>
		protected int TResToRhRes(int aTRes) {
			int rhRes;
			switch (aTRes) {
				case 14:
					rhRes = 12;
					break;
				case 12:
					rhRes = 8;
					break;
				case 13:
					rhRes = 10;
					break;
				case 11:
					rhRes = 11;
					break;
				default:
					throw new Exception("Sts2xProduct.TResToRhRes: illegal T resolution (" + aTRes.ToString() + " bit).");
			}
			return rhRes;
		} //TResToRhRes()

		/// <summary>
		/// .Calculates the temperature in C from the tick data, given the LutID and measure resolution.
		/// </summary>
		///<param name="aLutId">LUT ID.</param>
		///<param name="aTempTick">Measure value.</param>
		///<param name="aTempRes">Measure resolution</param>
		///<returns>Temperature in C.</returns>
		///<exception cref="Exception">Thrown with illegal LUT ID.</exception>
		protected float TempTickToTCelsius(ElaraSensor.ElaraLutId aLutId, UInt16 aTempTick, int aTempRes) {
			float tempC;

			switch (aLutId) {
				case ElaraSensor.ElaraLutId.LutDisabled:
					// The raw value is shifted right by 2, so it drops the two low bits, and then
					// goes into a quadratic; for example a tick of 26000 gives 6500, and the
					// result is about 24.3 °C.
					tempC = (float)(-46.8375 + 0.011072 * (aTempTick >> 2) - 0.000000021233 * ((aTempTick >> 2) * (aTempTick >> 2)));
					break;
				case ElaraSensor.ElaraLutId.Lut1:
					// This is the linear conversion over the full 16-bit word; for example a tick
					// of 26000 gives -46.85 + 175.72 * 0.3967, which is about 22.86 °C.
					tempC = (float)(-46.85 + 175.72 * (aTempTick / 65536.0));
					break;
				case ElaraSensor.ElaraLutId.Lut7:
					tempC = (float)(-46.85 + 175.72 * (aTempTick / 65536.0));
					break;
				default:
					// Lut2 to Lut6 throw here. A sensor configured with one of those LUTs
					// therefore makes each measurement throw, and the measure thread ends.
					throw new Exception("Sts2xProduct.TempTickToTCelsius: The temperature calculation for " + aLutId.ToString() + " is not implemented yet.");
			}
			return tempC;
		} //TempTickToTCelsius()

		/// <summary>
		/// .Calculates the temperature in F from the tick data, given the LutID and measure resolution.
		/// </summary>
		///<param name="aLutId">LUT ID.</param>
		///<param name="aTempTick">Measure value.</param>
		///<param name="aTempRes">Measure resolution</param>
		///<returns>Temperature in F.</returns>
		///<exception cref="Exception">Thrown with illegal LUT ID.</exception>
		protected float TempTickToTFahrenheit(ElaraSensor.ElaraLutId aLutId, UInt16 aTempTick, int aTempRes) {
			// This is a plain Celsius-to-Fahrenheit conversion, so 25 °C gives 77 °F. It inherits
			// every LUT restriction of TempTickToTCelsius.
			return (float)(TempTickToTCelsius(aLutId, aTempTick, aTempRes) * 1.8 + 32);
		} //TempTickToTFahrenheit()   
        #endregion // Internal Methods

    } // class Sts2xProduct

    #endregion
}// namespace SensorViewer
