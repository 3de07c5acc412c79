/*
 * Presents a temperature and humidity sensor as a product with two measurement channels: channel 0
 * is Celsius temperature and channel 1 is relative humidity. Load creates the PlutoSensor and
 * fills _CurrentResolutions from bit 0 of the sensor's status register, so Load must run before
 * the other methods. SetResolution changes only that cache, and MeasureInternal writes the
 * matching bit back before every measurement, then converts the raw ticks to physical units.
 * MeasureThread runs the continuous acquisition loop, with register backup before the loop and
 * restore on errors and on exit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using System.ComponentModel;

namespace SensorViewer
{
	[Description("Pluto Product")]
	public class PlutoProduct : SensorProductSensibus
	{
		/// <summary>
		/// Only forwards the hardware and protocol config to the base; the sensor and the
		/// resolutions are created later, in Load.
		/// </summary>
		public PlutoProduct(IComHwSensibus aComHw, ComProtocolConfigSensibus aComProtocolConfig)
			: base(aComHw, aComProtocolConfig)
		{
		}

		#region Public methods

		/// <summary>
		/// Order matters here: the sensor must exist before ReadResolutionsFromSensor reads its
		/// status register. Passing true there fills the defaults (RH 12 bit, T 14 bit) if that
		/// read fails, so later lookups in _CurrentResolutions still find their keys.
		/// </summary>
		public override void Load()
		{
			// create device
			_Sensor = new PlutoSensor(SensibusComHardware, SensibusComProtocolConfig);

			// define possible measurements
			_PossibleMeasurements.Add(new PlutoProdMeasType(PlutoProdMeasureID.TempMeasCelsius));
			_PossibleMeasurements.Add(new PlutoProdMeasType(PlutoProdMeasureID.TempMeasFahrenheit));
			_PossibleMeasurements.Add(new PlutoProdMeasType(PlutoProdMeasureID.HumiMeasPercentRH));

			// init measurement channels
			_MeasurementChannel = new ProdMeasType[2];
			// A null entry in _MeasurementChannel would mark that channel as disabled for Measure,
			// GetMeasureInfo and the thread loop.
			_MeasurementChannel[0] = new PlutoProdMeasType(PlutoProdMeasureID.TempMeasCelsius);
			_MeasurementChannel[1] = new PlutoProdMeasType(PlutoProdMeasureID.HumiMeasPercentRH);

			// init measurement rate
			this.MeasureThreadLoopDelayMs = 1000;

			// read resolutions from sensor
			this.ReadResolutionsFromSensor(true);
		}

		/// <summary>
		/// The measure thread is stopped before the sensor reference is dropped, so the loop is not
		/// left working on a sensor that is about to be set to null.
		/// </summary>
		public override void ShutDown()
		{
			// stop measure thread
			if (this.MeasureThreadRunning == true)
			{
				this.StopMeasureThread();
			}

			// delete sensor
			_Sensor = null;
		}

		/// <summary>
		/// The register wrappers pass straight through to the PlutoSensor created in Load and add
		/// no checks, so calling them before Load or after ShutDown throws a
		/// NullReferenceException.
		/// </summary>
		public List<KeyValuePair<PlutoSensor.PlutoRegID, RegInfo>> GetAllAccessibleRegisters()
		{
			return ((PlutoSensor)_Sensor).GetAllAccessibleRegisters();
		}

		public List<KeyValuePair<PlutoSensor.PlutoRegID, RegInfo>> GetAccessibleRegisters(RegInfo.AccRight aRequiredAccRight)
		{
			return ((PlutoSensor)_Sensor).GetAccessibleRegisters(aRequiredAccRight);
		}

		public AppLayerError.Type ReadRegister(PlutoSensor.PlutoRegID aRegister, out byte aValue)
		{
			// read register
			return ((PlutoSensor)_Sensor).ReadRegister(aRegister, out aValue);
		}

		public AppLayerError.Type WriteRegister(PlutoSensor.PlutoRegID aRegister, byte aValue)
		{
			// write register
			return ((PlutoSensor)_Sensor).WriteRegister(aRegister, aValue);
		}

		/// <summary>
		/// Takes a single on-demand reading. Only channels 0 and 1 exist after Load, so channel 2
		/// throws the out-of-range exception and a null channel throws the disabled one. Otherwise
		/// the channel's ID goes to MeasureInternal, which returns the first error code, together
		/// with a value that stays at zero if a sensor step failed.
		/// </summary>
		public override AppLayerError.Type Measure(int aChannel, out MeasValue aMeasValue)
		{
			// init of aMeasValue
			aMeasValue = null;

			// check channel number
			if ((aChannel < 0) ||
				(aChannel >= _MeasurementChannel.Length))
			{
				throw new Exception("PlutoProduct.Measure: the measure channel number (" + aChannel.ToString() + ") is out of range.");
			}

			// check channel
			if (_MeasurementChannel[aChannel] == null)
			{
				throw new Exception("PlutoProduct.Measure: the measure channel #" + aChannel.ToString() + " is disabled.");
			}

			// start measurement while not in a measurement thread
			PlutoProdMeasureID lMeasId = ((PlutoProdMeasType)_MeasurementChannel[aChannel]).ID;

			// start measurement
			return this.MeasureInternal(lMeasId, out aMeasValue);
		}

		/// <summary>
		/// Runs the same channel checks as Measure, then delegates to the overload that takes a
		/// measure type.
		/// </summary>
		public override AppLayerError.Type GetMeasureInfo(int aChannel, out MeasureInfo aMeasureInfo)
		{
			// check channel number
			if ((aChannel < 0) ||
				(aChannel >= _MeasurementChannel.Length))
			{
				throw new Exception("PlutoProduct.GetMeasureInfo: channel number is out of range.");
			}

			// check channel
			if (_MeasurementChannel[aChannel] == null)
			{
				throw new Exception("PlutoProduct.GetMeasureInfo: the measurement channel is not enabled.");
			}

			// get measurement info
			return this.GetMeasureInfo(_MeasurementChannel[aChannel], out aMeasureInfo);
		}

		/// <summary>
		/// Builds a new MeasureInfo with the range and unit of the given type. The type must be
		/// found in _PossibleMeasurements through its IsEqual predicate, or an exception is thrown.
		/// lRetVal is never changed, so the method either returns NoError or throws.
		/// </summary>
		public override AppLayerError.Type GetMeasureInfo(ProdMeasType aMeasurement, out MeasureInfo aMeasureInfo)
		{
			// check measurement given as parameter
			if (_PossibleMeasurements.Find(new Predicate<ProdMeasType>(aMeasurement.IsEqual)) == null)
			{
				throw new Exception("PlutoProduct.GetMeasureInfo: unknown measurement type '" + aMeasurement +
					"'.");
			}

			// return measure info of measurement
			AppLayerError.Type lRetVal = AppLayerError.Type.NoError;
			switch (((PlutoProdMeasType)aMeasurement).ID)
			{
				case PlutoProdMeasureID.HumiMeasPercentRH:
					aMeasureInfo = new MeasureInfoLin();
					aMeasureInfo.ProdMeasType = aMeasurement;
					((MeasureInfoLin)aMeasureInfo).MinVal = 0.0f;
					((MeasureInfoLin)aMeasureInfo).MaxVal = 100.0f;
					aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
					aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.percentRH;
					aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
					break;
				// The tick types get integer limits: 4095 is 2^12 − 1 and 16383 is 2^14 − 1, the
				// largest raw values at the high resolutions.
				case PlutoProdMeasureID.HumiMeasTick:
					aMeasureInfo = new MeasureInfoTick();
					aMeasureInfo.ProdMeasType = aMeasurement;
					((MeasureInfoTick)aMeasureInfo).MinVal = 0;
					((MeasureInfoTick)aMeasureInfo).MaxVal = 4095;
					aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
					aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.tick;
					aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
					break;
				case PlutoProdMeasureID.TempMeasCelsius:
					aMeasureInfo = new MeasureInfoLin();
					aMeasureInfo.ProdMeasType = aMeasurement;
					((MeasureInfoLin)aMeasureInfo).MinVal = -40.0f;
					((MeasureInfoLin)aMeasureInfo).MaxVal = +125.0f;
					aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
					aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.degreeC;
					aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
					break;
				// These limits are the Celsius range converted: −40 °C equals −40 °F, and 125 ×
				// 1.8 + 32 = 257 °F.
				case PlutoProdMeasureID.TempMeasFahrenheit:
					aMeasureInfo = new MeasureInfoLin();
					aMeasureInfo.ProdMeasType = aMeasurement;
					((MeasureInfoLin)aMeasureInfo).MinVal = -40.0f;
					((MeasureInfoLin)aMeasureInfo).MaxVal = +257.0f;
					aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
					aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.degreeF;
					aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
					break;
				case PlutoProdMeasureID.TempMeasTick:
					aMeasureInfo = new MeasureInfoTick();
					aMeasureInfo.ProdMeasType = aMeasurement;
					((MeasureInfoTick)aMeasureInfo).MinVal = 0;
					((MeasureInfoTick)aMeasureInfo).MaxVal = 16383;
					aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
					aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.tick;
					aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
					break;
				default:
					throw new Exception("PlutoProduct.GetMeasureInfo: unknown PlutoProdMeasureID enum.");
			}
			return lRetVal;
		}

		/// <summary>
		/// Temperature types allow 12 or 14 bits and humidity types allow 8 or 12. The pairs match
		/// the two states of status bit 0: bit 0 gives RH 12 and T 14, bit 1 gives RH 8 and T 12. A
		/// new list is built on every call.
		/// </summary>
		public override List<int> GetPossibleResolutions(ProdMeasType aMeasureType)
		{
			List<int> lRetList = new List<int>();

			// check measurement type
			if (_PossibleMeasurements.Find(new Predicate<ProdMeasType>(aMeasureType.IsEqual)) == null)
			{
				throw new Exception("PlutoProduct.GetPossibleResolutions: unknown measurement type '" + aMeasureType +
					"'.");
			}

			// return possible resolution
			PlutoProdMeasureID lMeasIDEnum = ((PlutoProdMeasType)aMeasureType).ID;
			switch (lMeasIDEnum)
			{
				case PlutoProdMeasureID.TempMeasCelsius:
				case PlutoProdMeasureID.TempMeasFahrenheit:
				case PlutoProdMeasureID.TempMeasTick:
					lRetList.Add(12);
					lRetList.Add(14);
					break;
				case PlutoProdMeasureID.HumiMeasPercentRH:
				case PlutoProdMeasureID.HumiMeasTick:
					lRetList.Add(8);
					lRetList.Add(12);
					break;
				default:
					throw new Exception("PlutoProduct.GetPossibleResolutions: unknown PlutoProdMeasureID enum value.");
			}
			return lRetList;
		}

		/// <summary>
		/// Reads only the cached value, not the sensor. A missing key throws rather than returning
		/// an error code, for example after a failed status read with no defaults.
		/// </summary>
		public override AppLayerError.Type GetResolution(ProdMeasType aMeasureType, out int aResolution)
		{
			AppLayerError.Type lRetVal = AppLayerError.Type.NoError;
			aResolution = 0;

			// get resolution
			PlutoProdMeasureID lMeasIDEnum = ((PlutoProdMeasType)aMeasureType).ID;
			if (!_CurrentResolutions.ContainsKey(lMeasIDEnum))
			{
				throw new Exception("PlutoProduct.GetResolution: there is no resolution set for the given measure type.");
			}

			// return resultion
			aResolution = _CurrentResolutions[lMeasIDEnum];
			return lRetVal;
		}

		/// <summary>
		/// Checks that the type is known and that GetPossibleResolutions offers the value (8 for
		/// temperature throws). Then it updates the cache only; the sensor register is written
		/// later by MeasureInternal.
		/// </summary>
		public override AppLayerError.Type SetResolution(ProdMeasType aMeasureType, int aResolution)
		{
			AppLayerError.Type lRetVal = AppLayerError.Type.NoError;

			// check if aMeasureType is a possible measurement
			if (_PossibleMeasurements.Find(new Predicate<ProdMeasType>(aMeasureType.IsEqual)) == null)
			{
				throw new Exception("PlutoProduct.SetResolution: unknown measurement type '" + aMeasureType +
					"'.");
			}

			// check resolution
			if (!GetPossibleResolutions(aMeasureType).Contains(aResolution))
			{
				throw new Exception("PlutoProduct.SetResolution: resolution of " + aResolution.ToString() + "bit is not possible with the measurement '" +
					aMeasureType + "'.");
			}

			// set resolution
			PlutoProdMeasureID lMeasIDEnum = ((PlutoProdMeasType)aMeasureType).ID;
			// All IDs of one quantity are given the same value, so setting Celsius to 12 also sets
			// Fahrenheit and temperature ticks to 12. Humidity and temperature keep separate
			// values even though the sensor has one bit, because MeasureInternal rewrites that bit
			// for each measurement from the value cached for the ID being measured. Each key is
			// added or replaced, so an empty cache also works.
			switch (lMeasIDEnum)
			{
				case PlutoProdMeasureID.HumiMeasPercentRH:
				case PlutoProdMeasureID.HumiMeasTick:
					if (_CurrentResolutions.ContainsKey(PlutoProdMeasureID.HumiMeasPercentRH))
					{
						_CurrentResolutions[PlutoProdMeasureID.HumiMeasPercentRH] = aResolution;
					}
					else
					{
						_CurrentResolutions.Add(PlutoProdMeasureID.HumiMeasPercentRH, aResolution);
					}
					if (_CurrentResolutions.ContainsKey(PlutoProdMeasureID.HumiMeasTick))
					{
						_CurrentResolutions[PlutoProdMeasureID.HumiMeasTick] = aResolution;
					}
					else
					{
						_CurrentResolutions.Add(PlutoProdMeasureID.HumiMeasTick, aResolution);
					}
					break;
				case PlutoProdMeasureID.TempMeasCelsius:
				case PlutoProdMeasureID.TempMeasFahrenheit:
				case PlutoProdMeasureID.TempMeasTick:
					if (_CurrentResolutions.ContainsKey(PlutoProdMeasureID.TempMeasCelsius))
					{
						_CurrentResolutions[PlutoProdMeasureID.TempMeasCelsius] = aResolution;
					}
					else
					{
						_CurrentResolutions.Add(PlutoProdMeasureID.TempMeasCelsius, aResolution);
					}
					if (_CurrentResolutions.ContainsKey(PlutoProdMeasureID.TempMeasFahrenheit))
					{
						_CurrentResolutions[PlutoProdMeasureID.TempMeasFahrenheit] = aResolution;
					}
					else
					{
						_CurrentResolutions.Add(PlutoProdMeasureID.TempMeasFahrenheit, aResolution);
					}
					if (_CurrentResolutions.ContainsKey(PlutoProdMeasureID.TempMeasTick))
					{
						_CurrentResolutions[PlutoProdMeasureID.TempMeasTick] = aResolution;
					}
					else
					{
						_CurrentResolutions.Add(PlutoProdMeasureID.TempMeasTick, aResolution);
					}
					break;
				default:
					throw new Exception("PlutoProduct.SetResolution: Unknown PlutoProdMeasID enum value.");
			}
			return lRetVal;
		}

		/// <summary>
		/// Always reports serial 0 with NoError, without any sensor access.
		/// </summary>
		public override AppLayerError.Type GetProductSerial(out UInt64 aSerial)
		{
			aSerial = 0;
			return AppLayerError.Type.NoError;
		}

		/// <summary>
		/// Returns a fixed article code string without reading the sensor.
		/// </summary>
		public override AppLayerError.Type GetProductArticleCode(out string aArticleCode)
		{
			aArticleCode = "SHT1x/7x";
			return AppLayerError.Type.NoError;
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Runs the acquisition loop until MeasureThreadStopRequested is set. Setup caches the
		/// MeasureInfo of each enabled channel and backs up the sensor registers. Each cycle then
		/// measures every enabled channel, files the samples under one counter and one timestamp,
		/// and batches them in lMeasEventData. A copy is sent once MeasureDataEventIntervalMinMs
		/// has passed.
		/// </summary>
		protected override void MeasureThread(object aMeasureThreadData)
		{
			try
			{
				// init measurement channels
				Stopwatch lSw1s = new Stopwatch();
				bool lErrorFlag = false;
				AppLayerError.Type lRetVal = AppLayerError.Type.NoError;
				MeasValue lMeasValue = new MeasValTick(0);
				DateTime lStartTime;
				UInt64 lMeasCounter = 0;
				Dictionary<int, MeasSample> lSamples = new Dictionary<int, MeasSample>();
				MeasureInfo lMeasureInfo;
				List<int> lEnabledChannels = GetListOfEnabledMeasureChannels();
				MeasEventData lMeasEventData = new MeasEventData(lEnabledChannels);
				lMeasEventData.TimeStampFormat = this.TimeStampFormat;
				DateTimePrecise lTimePrecise = new DateTimePrecise(10);
				Stopwatch lSwEvent = new Stopwatch();
				lSwEvent.Start();

				// init measure info of channels here for performance reasons,
				// also init resolutions of channels
				foreach (int lChannel in lEnabledChannels)
				{
					// getting measurement info caused an error
					lRetVal = this.GetMeasureInfo(lChannel, out lMeasureInfo);
					// A channel whose info cannot be fetched is skipped and lErrorFlag is set,
					// which aborts the thread after setup, before the loop starts.
					if (lRetVal != AppLayerError.Type.NoError)
					{
						lErrorFlag = true;
						continue;
					}

					// set measurement info to meas event data
					lMeasureInfo.ProdMeasType = (PlutoProdMeasType)_MeasurementChannel[lChannel];
					lMeasEventData.SetMeasureChannelInfo(lChannel, lMeasureInfo);
				}

				// start loop timer
				lSw1s.Start();

				// For the Absolute format the start is DateTime tick 0, so Now − start is the
				// current time and timestamps are clock values. Otherwise they count from this
				// moment: 2.5 s into the run gives 00:00:02.5 on 1 January of year 1.
				if (this.TimeStampFormat == TimeInfoFormat.Absolute)
				{
					lStartTime = new DateTime(0);
				}
				else
				{
					lStartTime = lTimePrecise.Now;
				}

				// backup registers of the sensor
				lRetVal = ((PlutoSensor)(this.Sensor)).BackupRegisters();
				// Registers are backed up before any measurement changes the status register;
				// RestoreRegisters is called after measurement errors and again in the finally
				// block.
				if (lRetVal != AppLayerError.Type.NoError)
				{
					lErrorFlag = true;
				}

				// Stop and consume measure thread on errors.
				if (lErrorFlag == true)
				{
					// The stop is flagged and the stop event is sent before throwing, and DoEvents
					// lets pending UI messages run. The throw then lands in this method's catch
					// block, which shows the message.
					MeasureThreadStopRequested = true;
					SendAfterMeasureThreadStopedEvent();

					// process all events
					Application.DoEvents();

					// Throw where there are no AppLayerEXception handlers (this catch block),
					// stop measure thread and show message.
					throw new Exception("Could not initialize the sensor devices.");
				}

				// do until stop
				PlutoProdMeasureID lMeasId;
				bool lErrorFlagResolution = false;
				while (MeasureThreadStopRequested == false)
				{
					// get a time stamp
					TimeSpan lTimeSpan = lTimePrecise.Now - lStartTime;
					// The elapsed ticks become one DateTime, so a single timestamp covers every
					// channel of the cycle.
					DateTime lTimeStamp = new DateTime(lTimeSpan.Ticks);

					// do one measurement
					for (int lCh = 0; lCh < _MeasurementChannel.Length; lCh++)
					{
						// A disabled (null) channel is skipped and gets no sample in this cycle.
						if (_MeasurementChannel[lCh] != null)
						{
							lMeasId = ((PlutoProdMeasType)_MeasurementChannel[lCh]).ID;

							// Errors do not stop the loop. The sample is stored with its error
							// code and a clone of the value, which is the zero default after a
							// failure.
							lRetVal = this.MeasureInternal(lMeasId, out lMeasValue);

							// add measured value to list
							lSamples.Add(lCh, new MeasSample(lRetVal, (MeasValue)lMeasValue.Clone()));

							// if an error occured during the last block of measure functions
							// restore the registers of the sensor
							if ((lRetVal != AppLayerError.Type.NoError) ||
								(lErrorFlagResolution == true))
							{
								// Reached after a failed measurement, or while an earlier restore
								// failed. lErrorFlagResolution stays true until a RestoreRegisters
								// call succeeds, so the restore is retried at the next channel
								// that is measured.
								lErrorFlagResolution = false;

								// restore registers
								lRetVal = ((PlutoSensor)(this.Sensor)).RestoreRegisters();
								if (lRetVal != AppLayerError.Type.NoError)
								{
									lErrorFlagResolution = true;
								}
								else
								{
									lErrorFlagResolution = false;
								}
							}
						}
					}

					// send the measured data to the event handler
					lMeasEventData.Add(lMeasCounter, lTimeStamp, lSamples);
					// Cleared so that the next cycle can add the same channel keys again;
					// lMeasCounter numbers the cycles from 0.
					lSamples.Clear();
					lMeasCounter++;

					// has the event interval elapsed
					if (lSwEvent.ElapsedMilliseconds >= MeasureDataEventIntervalMinMs)
					{
						// send the collected entries
						if (lMeasEventData.NoOfEntries > 0)
						{
							// A clone is sent because lMeasEventData is cleared right after and
							// goes on collecting. For example, a 1000 ms loop with a 3000 ms
							// minimum interval batches about three cycles per event.
							this.SendNewMeasureDataEvent((MeasEventData)lMeasEventData.Clone());
							lMeasEventData.Clear();
						}

						// restart stop watch
						lSwEvent.Reset();
						lSwEvent.Start();
					}

					// do it measurement rate times in seconds
					while ((lSw1s.ElapsedMilliseconds < MeasureThreadLoopDelayMs) &&
						(MeasureThreadStopRequested == false))
					{
						// delay 1ms to let Windows messages fall through
						System.Threading.Thread.Sleep(1);
					}

					// restart the measure rate timer
					lSw1s.Reset();
					// The timer restarts only after the wait, so measurement time counts toward
					// the period. With a MeasureThreadLoopDelayMs of 1000 and channels that take
					// 300 ms, the loop waits about 700 ms in 1 ms sleeps. The stop flag is checked
					// every millisecond, so a stop request does not wait for the full period.
					lSw1s.Start();

				} // do until stop loop
			}
			catch (Exception lExc)
			{
				// Any exception, including the setup abort above, ends the thread with a message
				// box. The finally block then restores the registers and clears
				// _MeasureThreadRunning on every exit path.
				MessageBox.Show("Error: " + lExc.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				// restore registers
				((PlutoSensor)(this.Sensor)).RestoreRegisters();

				// set flag to signalize that the measure thread has stopped
				_MeasureThreadRunning = false;
			}
		}

		/// <summary>
		/// A null argument passes without a check; otherwise the runtime type must be
		/// MeasureThreadData or a subclass, or an exception is thrown.
		/// </summary>
		protected override void CheckMeasurtThreadData(MeasureThreadData aMeasureThreadData)
		{
			if (aMeasureThreadData != null)
			{
				Type lType = (Type)aMeasureThreadData.GetType();
				if (!lType.IsSubclassOf(typeof(MeasureThreadData)) &&
					(lType != typeof(MeasureThreadData)))  // measure thread data must be of a type based on MeasureThreadData
				{
					throw new Exception("PlutoProduct.CheckMeasurtThreadData: The measure thread data must be a MeasureThreadData object.");
				}
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Writes the resolution bit for aMeasId first, then reads ticks from the sensor and
		/// converts them. Each later step is skipped once one returns an error, which leaves the
		/// value at its zero default and returns that first error code. aMeasId must be in the
		/// cache, because WriteResolutionToSensor and the conversions use the dictionary indexer,
		/// which throws KeyNotFoundException for a missing key.
		/// </summary>
		protected AppLayerError.Type MeasureInternal(PlutoProdMeasureID aMeasId, out MeasValue aMeasValue)
		{
			AppLayerError.Type lRetVal;
			UInt16 lHumiMeasTick = 0x01;
			UInt16 lTempMeasTick = 0x01;

			// write resolution to sensor
			lRetVal = this.WriteResolutionToSensor(aMeasId);

			// do measurement
			int lTempRes;
			switch (aMeasId)
			{
				case PlutoProdMeasureID.HumiMeasPercentRH:
					int lHumiRes = _CurrentResolutions[aMeasId];
					// The compensating temperature is converted at the resolution tied to the RH
					// resolution on the shared bit (RH 8 → T 12, RH 12 → T 14), not from the
					// cached temperature entries.
					lTempRes = this.RhResToTRes(_CurrentResolutions[aMeasId]);

					aMeasValue = new MeasValLin(0.0f);
					if (lRetVal == AppLayerError.Type.NoError)
					{
						// Humidity and temperature are read back to back; the temperature tick
						// feeds the compensation term in HumiTickToRh.
						lRetVal = ((PlutoSensor)(this.Sensor)).Measure(PlutoSensor.PlutoMeasureID.HumiMeas, out lHumiMeasTick);
					}
					if (lRetVal == AppLayerError.Type.NoError)
					{
						lRetVal = ((PlutoSensor)(this.Sensor)).Measure(PlutoSensor.PlutoMeasureID.TempMeas, out lTempMeasTick);
					}
					if (lRetVal == AppLayerError.Type.NoError)
					{
						((MeasValLin)aMeasValue).Value = this.HumiTickToRh(lHumiMeasTick, lTempMeasTick, lHumiRes, lTempRes);
					}
					break;
				case PlutoProdMeasureID.HumiMeasTick:
					aMeasValue = new MeasValTick(0);
					if (lRetVal == AppLayerError.Type.NoError)
					{
						lRetVal = ((PlutoSensor)(this.Sensor)).Measure(PlutoSensor.PlutoMeasureID.HumiMeas, out lHumiMeasTick);
					}
					if (lRetVal == AppLayerError.Type.NoError)
					{
						((MeasValTick)aMeasValue).Value = lHumiMeasTick;
					}
					break;
				case PlutoProdMeasureID.TempMeasCelsius:
					lTempRes = _CurrentResolutions[aMeasId];

					aMeasValue = new MeasValLin(0.0f);
					if (lRetVal == AppLayerError.Type.NoError)
					{
						lRetVal = ((PlutoSensor)(this.Sensor)).Measure(PlutoSensor.PlutoMeasureID.TempMeas, out lTempMeasTick);
					}
					if (lRetVal == AppLayerError.Type.NoError)
					{
						((MeasValLin)aMeasValue).Value = this.TempTickToTCelsius(lTempMeasTick, lTempRes);
					}
					break;
				case PlutoProdMeasureID.TempMeasFahrenheit:
					lTempRes = _CurrentResolutions[aMeasId];

					aMeasValue = new MeasValLin(0.0f);
					if (lRetVal == AppLayerError.Type.NoError)
					{
						lRetVal = ((PlutoSensor)(this.Sensor)).Measure(PlutoSensor.PlutoMeasureID.TempMeas, out lTempMeasTick);
					}
					if (lRetVal == AppLayerError.Type.NoError)
					{
						((MeasValLin)aMeasValue).Value = this.TempTickToTFahrenheit(lTempMeasTick, lTempRes);
					}
					break;
				case PlutoProdMeasureID.TempMeasTick:
					aMeasValue = new MeasValTick(0);
					if (lRetVal == AppLayerError.Type.NoError)
					{
						lRetVal = ((PlutoSensor)(this.Sensor)).Measure(PlutoSensor.PlutoMeasureID.TempMeas, out lTempMeasTick);
					}
					if (lRetVal == AppLayerError.Type.NoError)
					{
						((MeasValTick)aMeasValue).Value = lTempMeasTick;
					}
					break;
				default:
					throw new Exception("PlutoProduct.MeasureInternal: unknown PlutoProdMeasurdID enum value.");
			}
			return lRetVal;
		}

		/// <summary>
		/// Rebuilds _CurrentResolutions from bit 0 of the status register. The cache is cleared
		/// first, so a failed read with aInitWithDefaultsIfComError false leaves it empty, and
		/// later GetResolution calls or measurements throw. With true, the RH 12 and T 14 defaults
		/// are used. The read error is returned either way.
		/// </summary>
		protected AppLayerError.Type ReadResolutionsFromSensor(bool aInitWithDefaultsIfComError)
		{
			AppLayerError.Type lRetVal;
			byte lRegVal;
			byte lResBits = 0;
			_CurrentResolutions.Clear();

			// read resolutions from sensor
			lRetVal = ((PlutoSensor)(this.Sensor)).ReadRegister(PlutoSensor.PlutoRegID.StatusReg, out lRegVal);

			// interprete register value and set resolutions
			if (lRetVal == AppLayerError.Type.NoError)
			{
				// For example, a register value of 0x07 masks to 1, giving RH 8 bit and T 12 bit;
				// 0x06 masks to 0, giving RH 12 bit and T 14 bit.
				lResBits = (byte)(lRegVal & 0x01);
				switch (lResBits)
				{
					case 0:
						// RH  = 12 bit
						// T   = 14 bit
						_CurrentResolutions.Add(PlutoProdMeasureID.HumiMeasPercentRH, 12);
						_CurrentResolutions.Add(PlutoProdMeasureID.HumiMeasTick, 12);
						_CurrentResolutions.Add(PlutoProdMeasureID.TempMeasCelsius, 14);
						_CurrentResolutions.Add(PlutoProdMeasureID.TempMeasFahrenheit, 14);
						_CurrentResolutions.Add(PlutoProdMeasureID.TempMeasTick, 14);
						break;
					case 1:
						// RH  = 8 bit
						// T   = 12 bit
						_CurrentResolutions.Add(PlutoProdMeasureID.HumiMeasPercentRH, 8);
						_CurrentResolutions.Add(PlutoProdMeasureID.HumiMeasTick, 8);
						_CurrentResolutions.Add(PlutoProdMeasureID.TempMeasCelsius, 12);
						_CurrentResolutions.Add(PlutoProdMeasureID.TempMeasFahrenheit, 12);
						_CurrentResolutions.Add(PlutoProdMeasureID.TempMeasTick, 12);
						break;
					default:
						throw new Exception("PlutopProduct.ReadResolutionsFromSensor: unknown resolution.");
				}
			}
			else if (aInitWithDefaultsIfComError == true)
			{
				// init resolutions with defaults
				// RH  = 12 bit
				// T   = 14 bit
				_CurrentResolutions.Add(PlutoProdMeasureID.HumiMeasPercentRH, 12);
				_CurrentResolutions.Add(PlutoProdMeasureID.HumiMeasTick, 12);
				_CurrentResolutions.Add(PlutoProdMeasureID.TempMeasCelsius, 14);
				_CurrentResolutions.Add(PlutoProdMeasureID.TempMeasFahrenheit, 14);
				_CurrentResolutions.Add(PlutoProdMeasureID.TempMeasTick, 14);
			}

			return lRetVal;
		}

		/// <summary>
		/// Reads, modifies and writes the status register, changing only bit 0 and keeping every
		/// other bit as read. For example, 0x06 with Celsius cached at 12 bit becomes (0x06 &amp;
		/// 0xFE) | 0x01 = 0x07; with humidity at 12 bit it stays 0x06. If the read fails, nothing
		/// is written and the read error is returned.
		/// </summary>
		protected AppLayerError.Type WriteResolutionToSensor(PlutoProdMeasureID aMeasId)
		{
			AppLayerError.Type lRetVal;
			byte lRegVal;

			// read register
			lRetVal = ((PlutoSensor)(this.Sensor)).ReadRegister(PlutoSensor.PlutoRegID.StatusReg, out lRegVal);

			if (lRetVal == AppLayerError.Type.NoError)
			{
				// prepare zero'd resolution field
				lRegVal &= 0xFE;

				// set resolution bit
				switch (aMeasId)
				{
					case PlutoProdMeasureID.TempMeasCelsius:
					case PlutoProdMeasureID.TempMeasFahrenheit:
					case PlutoProdMeasureID.TempMeasTick:
						if (_CurrentResolutions[aMeasId] == 14)
						{
							// OR with 0x00 leaves bit 0 cleared, which selects the higher
							// resolution of each pair.
							lRegVal |= 0x00;
						}
						else if (_CurrentResolutions[aMeasId] == 12)
						{
							lRegVal |= 0x01;
						}
						else
						{
							throw new Exception("PlutoProduct.WriteResolutionsToSensor: illegal resolution in _CurrentRewolutions.");
						}
						break;
					case PlutoProdMeasureID.HumiMeasPercentRH:
					case PlutoProdMeasureID.HumiMeasTick:
						if (_CurrentResolutions[aMeasId] == 12)
						{
							lRegVal |= 0x00;
						}
						else if (_CurrentResolutions[aMeasId] == 8)
						{
							lRegVal |= 0x01;
						}
						else
						{
							throw new Exception("PlutoProduct.WriteResolutionsToSensor: illegal resolution in _CurrentRewolutions.");
						}
						break;
					default:
						throw new Exception("PlutoProduct.WriteResolutionsToSensor: unknown PlutoProdMeasurdID enum value.");
				}

				// write register
				lRetVal = ((PlutoSensor)(this.Sensor)).WriteRegister(PlutoSensor.PlutoRegID.StatusReg, lRegVal);
			}

			return lRetVal;
		}

		/// <summary>
		/// Maps between the two resolutions tied to the same status bit, RH 8 → T 12 and RH 12 → T
		/// 14; any other value throws.
		/// </summary>
		protected int RhResToTRes(int aRhRes)
		{
			int aTRes;
			switch (aRhRes)
			{
				case 8:
					aTRes = 12;
					break;
				case 12:
					aTRes = 14;
					break;
				default:
					throw new Exception("PlutoProduct.RhResToTRes: illegal RH resolution (" + aRhRes.ToString() + " bit).");
			}
			return aTRes;
		}

		/// <summary>
		/// Does the inverse of RhResToTRes: T 12 → RH 8 and T 14 → RH 12; any other value throws.
		/// </summary>
		protected int TResToRhRes(int aTRes)
		{
			int aRhRes;
			switch (aTRes)
			{
				case 12:
					aRhRes = 8;
					break;
				case 14:
					aRhRes = 12;
					break;
				default:
					throw new Exception("PlutoProduct.TResToRhRes: illegal T resolution (" + aTRes.ToString() + " bit).");
			}
			return aRhRes;
		}

		/// <summary>
		/// Adds a temperature compensation term, which is zero at 25 °C, to a quadratic conversion
		/// of the tick. The temperature comes from TempTickToTCelsius, so aTempRes must be 12 or 14
		/// or that call throws.
		/// </summary>
		protected float HumiTickToRh(UInt16 aHumiTick, UInt16 aTempTick, int aHumiRes, int aTempRes)
		{
			float aHumi;

			// Worked example at 25 °C: 12-bit tick 1000 gives −2.0468 + 36.7 − 1.5955 ≈ 33.06 %RH,
			// and 8-bit tick 100 gives −2.0468 + 58.72 − 4.0845 ≈ 52.59 %RH.
			if (aHumiRes == 12)
			{
				// convert humi ticks to relative humidity according to equation (4) (page 14)
				// of the sensor's specification
				aHumi =
					(float)((this.TempTickToTCelsius(aTempTick, aTempRes) - 25.0) * (0.01 + 8.0 * 0.00001 * aHumiTick) +
					(-2.0468 + 0.0367 * aHumiTick - 1.5955 * 0.000001 * aHumiTick * aHumiTick));
			}
			else if (aHumiRes == 8)
			{
				// convert humi ticks to relative humidity according to equation (2) (page 14 with
				// the actualisations of page 7 of the actualisations document) of the sensor's
				// specification
				aHumi =
					(float)((this.TempTickToTCelsius(aTempTick, aTempRes) - 25.0) * (0.01 + 128.0 * 0.00001 * aHumiTick) +
					(-2.0468 + 0.5872 * aHumiTick - 0.00040845 * aHumiTick * aHumiTick));
			}
			else
			{
				throw new Exception("PlutoProduct.HumiTickToRh: illegal humidity resolution.");
			}

			return aHumi;
		}

		/// <summary>
		/// Linear conversion: −39.66 plus 0.01 per tick at 14 bit, or 0.04 per tick at 12 bit. So
		/// tick 6466 at 14 bit gives 25.0 °C and tick 1617 at 12 bit gives 25.02 °C.
		/// </summary>
		protected float TempTickToTCelsius(UInt16 aTempTick, int aTempRes)
		{
			float aTemp;

			if (aTempRes == 14)
			{
				aTemp = (float)(-39.66 + 0.01 * aTempTick);
			}
			else if (aTempRes == 12)
			{
				aTemp = (float)(-39.66 + 0.04 * aTempTick);
			}
			else
			{
				throw new Exception("PlutoProduct.TempTickToTCelsius: illegal temperature resolution.");
			}

			return aTemp;
		}

		protected float TempTickToTFahrenheit(UInt16 aTempTick, int aTempRes)
		{
			// Converts the Celsius result, for example 25.0 × 1.8 + 32 = 77.0 °F; an invalid
			// resolution throws inside TempTickToTCelsius.
			return (float)((this.TempTickToTCelsius(aTempTick, aTempRes) * 1.8) + 32);
		}

		#endregion

		#region Non public members

		/// <summary>
		/// Cached resolution in bits for each product measure ID. The temperature IDs share one
		/// value and the humidity IDs another, kept equal by SetResolution and
		/// ReadResolutionsFromSensor. The sensor's status bit is set from this cache only just
		/// before each measurement.
		/// </summary>
		private Dictionary<PlutoProdMeasureID, int> _CurrentResolutions = new Dictionary<PlutoProdMeasureID, int>();

		#endregion
	}
}
