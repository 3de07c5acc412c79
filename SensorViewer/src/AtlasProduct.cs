/*
 * Adapts an Atlas sensor reached over I2C to the product measurement interface used by the viewer.
 * Load creates the AtlasSensor, the list of measurement types it accepts and the channel table, so
 * it must run before any other member. A single Measure call and the background MeasureThread run
 * the same four steps: configure the sensor, read its calibration values, send a measure command,
 * then poll and convert the result. The calibration values read in the second step are cached in
 * fields and used by the fourth, and the moving-average buffers persist across readouts until a
 * flow configuration resets them. Sensor registers are backed up before measuring and restored
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

namespace SensorViewer
{
  [Description("Atlas Product (Common)")]
  public class AtlasProduct : SensorProductI2c
  {
    #region Members

    /// <summary>
    /// Flow scale factor and offset cached by MeasureGetInfoFromSensor; MeasureGetMeasurand
    /// converts a raw flow reading as (raw - offset) / scale. The defaults of 1 and 0 leave a
    /// reading unchanged until the sensor has been read.
    /// </summary>
    private int _CurrentScaleFactorFlow = 1;
    private int _CurrentOffsetFlow = 0;
    /// <summary>
    /// Mirrors bit 0x0002 of UserReg1 as last read by MeasureGetInfoFromSensor. The default and
    /// moving-average flow modes use it to choose a scaled MeasValLin or a tick MeasValTick result.
    /// </summary>
    private bool _CurrentFlowLinOn = true;

    /// <summary>
    /// Temperature scale factor and offset, cached and applied the same way as the flow pair, but
    /// only for the linear temperature modes.
    /// </summary>
    private int _CurrentScaleFactorTemp = 1;
    private int _CurrentOffsetTemp = 0;

    /// <summary>
    /// Ring buffer for the 16-sample moving average: _MovingAverage16Ptr is the next slot to write
    /// and _MovingAverage16Size counts the filled slots, up to 16. MeasureConfigure zeroes both
    /// counters for the flow modes.
    /// </summary>
    private float[] _MovingAverage16Data = new float[16];
    private int _MovingAverage16Ptr = 0;
    private int _MovingAverage16Size = 0;

    /// <summary>
    /// Ring buffer for the 8-sample moving average, kept exactly like the 16-sample one and reset
    /// by the same flow configuration.
    /// </summary>
    private float[] _MovingAverage8Data = new float[8];
    private int _MovingAverage8Ptr = 0;
    private int _MovingAverage8Size = 0;

    #endregion

    #region Construction/Destruction

    /// <summary>
    /// Only passes the I2C hardware and protocol configuration to the base class; no sensor exists
    /// until Load runs.
    /// </summary>
    public AtlasProduct(IComHwI2c aComHw, ComProtocolConfigI2c aComProtocolConfig)
      : base(aComHw, aComProtocolConfig)
    {
    }

    #endregion

    #region Methods

    /// <summary>
    /// Builds the sensor object from the base class I2C settings, then fills the accepted
    /// measurement list and the channel table. GetMeasureInfo, GetPossibleResolutions,
    /// GetResolution and SetResolution throw for any measurement type not found in this list.
    /// </summary>
    public override void Load()
    {
      _Sensor = new AtlasSensor(this.I2cComHardware, this.I2cComProtocolConfig);

      // Five measurement types are registered here; their order is kept in the list.
      _PossibleMeasurements.Add(new AtlasProdMeasType(AtlasProdMeasureID.FlowMeasLin));
      _PossibleMeasurements.Add(new AtlasProdMeasType(AtlasProdMeasureID.FlowMeasDefaultMA8));
      _PossibleMeasurements.Add(new AtlasProdMeasType(AtlasProdMeasureID.FlowMeasDefaultMA16));
      _PossibleMeasurements.Add(new AtlasProdMeasType(AtlasProdMeasureID.FlowMeasRaw));
      _PossibleMeasurements.Add(new AtlasProdMeasType(AtlasProdMeasureID.TempMeasRaw));

      // The product has two channels. Channel 0 starts as the 16-sample moving-average flow
      // measurement, and channel 1 is null, which Measure and GetMeasureInfo treat as disabled.
      _MeasurementChannel = new ProdMeasType[2];
      _MeasurementChannel[0] = new AtlasProdMeasType(AtlasProdMeasureID.FlowMeasDefaultMA16);
      _MeasurementChannel[1] = null;
    }

    /// <summary>
    /// Stops the measure thread before dropping the sensor reference, because the thread reads
    /// this.Sensor on every pass and restores its registers on exit.
    /// </summary>
    public override void ShutDown()
    {
      if (this.MeasureThreadRunning)
      {
        this.StopMeasureThread();
      }

      // After this, every member that casts _Sensor to AtlasSensor fails until Load runs again.
      _Sensor = null;
    }

    /// <summary>
    /// Pass-throughs to the AtlasSensor created in Load. They need Load to have run, and _Sensor
    /// must still be an AtlasSensor.
    /// </summary>
    public List<KeyValuePair<AtlasSensor.AtlasRegID, RegInfo>> GetAllAccessibleRegisters()
    {
      return ((AtlasSensor)_Sensor).GetAllAccessibleRegisters();
    }

    public List<KeyValuePair<AtlasSensor.AtlasRegID, RegInfo>> GetAccessibleRegisters(RegInfo.AccRight aRequiredAccRight)
    {
      return ((AtlasSensor)_Sensor).GetAccessibleRegisters(aRequiredAccRight);
    }

    /// <summary>
    /// Returns the sensor's error code unchanged; aValue is whatever the sensor call writes.
    /// </summary>
    public AppLayerError.Type ReadRegister(AtlasSensor.AtlasRegID aRegister, out ushort aValue)
    {
      return ((AtlasSensor)_Sensor).ReadRegister(aRegister, out aValue);
    }

    public AppLayerError.Type WriteRegister(AtlasSensor.AtlasRegID aRegister, ushort aValue)
    {
      return ((AtlasSensor)_Sensor).WriteRegister(aRegister, aValue);
    }

    /// <summary>
    /// Runs one measurement on a channel outside the measure thread. Out-of-range and disabled
    /// channels throw; sensor failures return as error codes.
    /// </summary>
    public override AppLayerError.Type Measure(int aChannel, out MeasValue aMeasValue)
    {
      AppLayerError.Type err = AppLayerError.Type.NoError;
      // aMeasValue stays null when backup, configure, info or command fails. Once
      // MeasureGetMeasurand runs it is always set, even if polling fails.
      aMeasValue = null;

      if (aChannel < 0 || aChannel >= _MeasurementChannel.Length)
      {
        throw new Exception("AtlasProduct.Measure: the measure channel number (" + aChannel.ToString() + ") is out of range.");
      }

      if (_MeasurementChannel[aChannel] == null)
      {
        throw new Exception("AtlasProduct.Measure: the measure channel #" + aChannel.ToString() + " is disabled.");
      }

      // backup some registers of the sensor.
      err = ((AtlasSensor)this.Sensor).BackupRegisters();
      // Restoring is tied to whether the backup succeeded, not to the final error, so a failed
      // measurement still restores the registers it changed.
      bool backupDone = err == AppLayerError.Type.NoError;

      // Translates the channel's ProdMeasType into the sensor-level measurement ID that drives
      // every following step.
      AtlasProdMeasureID measure_id = this.MeasChNbrToAtlasProdMeasId(aChannel);

      // do measurement configuration.
      if (err == AppLayerError.Type.NoError)
      {
        err = this.MeasureConfigure(measure_id);
      }

      // get sensor informations needed to calculate the measurand.
      if (err == AppLayerError.Type.NoError)
      {
        err = this.MeasureGetInfoFromSensor(measure_id);
      }

      // send the measure command.
      if (err == AppLayerError.Type.NoError)
      {
        err = this.MeasureSendMeasureCommand(measure_id);
      }

      // read result from sensor.
      if (err == AppLayerError.Type.NoError)
      {
        // Each step runs only while err is still NoError, so the returned code is that of the
        // first step that failed.
        err = this.MeasureGetMeasurand(measure_id, out aMeasValue);
      }

      // restore the backuped registers.
      if (backupDone)
      {
        ((AtlasSensor)this.Sensor).RestoreRegisters();
      }

      // The restore result is ignored; only the measurement's own error is reported.
      return err;
    }

    /// <summary>
    /// Checks the channel the same way Measure does, then delegates to the ProdMeasType overload
    /// with that channel's measurement type.
    /// </summary>
    public override AppLayerError.Type GetMeasureInfo(int aChannel, out MeasureInfo aMeasureInfo)
    {
      if (aChannel < 0 || aChannel >= _MeasurementChannel.Length)
      {
        throw new Exception("AtlasProduct.GetMeasureInfo: channel number is out of range.");
      }

      if (_MeasurementChannel[aChannel] == null)
      {
        throw new Exception("AtlasProduct.GetMeasureInfo: the measurement channel is not enabled.");
      }

      return this.GetMeasureInfo(_MeasurementChannel[aChannel], out aMeasureInfo);
    }

    /// <summary>
    /// Describes the value range and unit a measurement type produces. The raw and temperature
    /// ranges are fixed, while the flow ranges are computed from the sensor's current scale factor
    /// and offset.
    /// </summary>
    public override AppLayerError.Type GetMeasureInfo(ProdMeasType aMeasurement, out MeasureInfo aMeasureInfo)
    {
      // The lookup uses ProdMeasType.IsEqual, so the instance passed in need not be the same
      // object as the one stored by Load.
      if (_PossibleMeasurements.Find(aMeasurement.IsEqual) == null)
      {
        throw new Exception("AtlasProduct.GetMeasureInfo: unknown measurement '" + aMeasurement + "'.");
      }

      AppLayerError.Type err = AppLayerError.Type.NoError;
      ushort scale_factor = 1;
      ushort offset = 0;
      UnitCode unit_code = new UnitCode();

      // The cast assumes every accepted type is an AtlasProdMeasType, which holds for the list
      // Load builds.
      switch (((AtlasProdMeasType)aMeasurement).ID)
      {
        case AtlasProdMeasureID.FlowMeasRaw:
          aMeasureInfo = new MeasureInfoTick();
          aMeasureInfo.ProdMeasType = aMeasurement;
          ((MeasureInfoTick)aMeasureInfo).MinVal = 0;
          ((MeasureInfoTick)aMeasureInfo).MaxVal = 65535;
          aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
          aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.tick;
          aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
          break;

        // All four flow modes share one range, because averaging and linearization do not widen
        // the span the sensor's 16-bit reading can map to.
        case AtlasProdMeasureID.FlowMeasDefaultMA16:
        case AtlasProdMeasureID.FlowMeasDefaultMA8:
        case AtlasProdMeasureID.FlowMeasDefault:
        case AtlasProdMeasureID.FlowMeasLin:
          aMeasureInfo = new MeasureInfoLin();
          aMeasureInfo.ProdMeasType = aMeasurement;

          // Three sensor reads run in a chain; if any fails, the info object is still returned but
          // keeps its default unit and range, and the error code reports the failure.
          if (err == AppLayerError.Type.NoError)
          {
            err = ((AtlasSensor)this.Sensor).GetScaleFactorFlow(out scale_factor);
          }

          if (err == AppLayerError.Type.NoError)
          {
            err = ((AtlasSensor)this.Sensor).GetOffsetFlow(out offset);
          }

          if (err == AppLayerError.Type.NoError)
          {
            err = ((AtlasSensor)this.Sensor).GetFlowUnit(out unit_code);
          }

          if (err == AppLayerError.Type.NoError)
          {
            // The range comes from mapping raw 0 and raw 65535 through (raw - offset) / scale. For
            // example, offset 32768 and scale 120 give MaxVal = 32767 / 120 ≈ 273.06 and MinVal =
            // -32768 / 120 ≈ -273.07.
            aMeasureInfo.UnitCode = unit_code;
            ((MeasureInfoLin)aMeasureInfo).MaxVal = (65535f - Convert.ToSingle(offset)) / Convert.ToSingle(scale_factor);
            ((MeasureInfoLin)aMeasureInfo).MinVal = (0f - Convert.ToSingle(offset)) / Convert.ToSingle(scale_factor);
          }
          break;

        // Fixed Celsius span of -40 to 140; the Fahrenheit case below uses -40 to 284, which is
        // the same span converted with F = C * 1.8 + 32.
        case AtlasProdMeasureID.TempMeasLinC:
          aMeasureInfo = new MeasureInfoLin();
          aMeasureInfo.ProdMeasType = aMeasurement;
          ((MeasureInfoLin)aMeasureInfo).MinVal = -40;
          ((MeasureInfoLin)aMeasureInfo).MaxVal = 140;
          aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
          aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.degreeC;
          aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
          break;

        case AtlasProdMeasureID.TempMeasLinF:
          aMeasureInfo = new MeasureInfoLin();
          aMeasureInfo.ProdMeasType = aMeasurement;
          ((MeasureInfoLin)aMeasureInfo).MinVal = -40;
          ((MeasureInfoLin)aMeasureInfo).MaxVal = 284;
          aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
          aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.degreeF;
          aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
          break;

        case AtlasProdMeasureID.TempMeasRaw:
          aMeasureInfo = new MeasureInfoTick();
          aMeasureInfo.ProdMeasType = aMeasurement;
          ((MeasureInfoTick)aMeasureInfo).MinVal = 0;
          ((MeasureInfoTick)aMeasureInfo).MaxVal = 65535;
          aMeasureInfo.UnitCode.Prefix.Val = Prefix.PrefixEnum.one;
          aMeasureInfo.UnitCode.Unit.Val = Unit.UnitEnum.tick;
          aMeasureInfo.UnitCode.TimeBase.Val = TimeBase.TimeBaseEnum.none;
          break;

        default:
          throw new Exception("AtlasProduct.GetMeasureInfo: unknown AtlasProdMeasureID enum.");
      }

      return err;
    }

    /// <summary>
    /// Lists the bit resolutions SetResolution accepts: flow modes offer 12 or 14, and every other
    /// mode offers only 11.
    /// </summary>
    public override List<int> GetPossibleResolutions(ProdMeasType aMeasureType)
    {
      if (_PossibleMeasurements.Find(aMeasureType.IsEqual) == null)
      {
        throw new Exception("AtlasProduct.GetPossibleResolutions: unknown measurement type '" + aMeasureType + "'.");
      }

      List<int> lst = new List<int>(1);

      AtlasProdMeasureID atlas_meas_id = ((AtlasProdMeasType)aMeasureType).ID;
      switch (atlas_meas_id)
      {
        case AtlasProdMeasureID.FlowMeasDefaultMA16:
        case AtlasProdMeasureID.FlowMeasDefaultMA8:
        case AtlasProdMeasureID.FlowMeasDefault:
        case AtlasProdMeasureID.FlowMeasLin:
          lst.Add(12);
          lst.Add(14);
          break;
        case AtlasProdMeasureID.FlowMeasRaw:
        case AtlasProdMeasureID.TempMeasLinC:
        case AtlasProdMeasureID.TempMeasLinF:
        case AtlasProdMeasureID.TempMeasRaw:
          lst.Add(11);
          break;
        default:
          throw new Exception("AtlasProduct.GetPossibleResolutions: unknown AtlasProdMeasureID enum value.");
      }

      return lst;
    }

    /// <summary>
    /// Flow modes report the resolution currently held by the sensor object; the raw and
    /// temperature modes always report 11 without touching the sensor.
    /// </summary>
    public override AppLayerError.Type GetResolution(ProdMeasType aMeasureType, out int aResolution)
    {
      AppLayerError.Type err = AppLayerError.Type.NoError;

      if (_PossibleMeasurements.Find(aMeasureType.IsEqual) == null)
      {
        throw new Exception("AtlasProduct.GetResolution: unknown measurement type '" + aMeasureType + "'.");
      }

      AtlasProdMeasureID atlas_meas_id = ((AtlasProdMeasType)aMeasureType).ID;
      switch (atlas_meas_id)
      {
        case AtlasProdMeasureID.FlowMeasDefaultMA16:
        case AtlasProdMeasureID.FlowMeasDefaultMA8:
        case AtlasProdMeasureID.FlowMeasDefault:
        case AtlasProdMeasureID.FlowMeasLin:
          aResolution = ((AtlasSensor)this.Sensor).Resolution;
          break;
        case AtlasProdMeasureID.FlowMeasRaw:
        case AtlasProdMeasureID.TempMeasLinC:
        case AtlasProdMeasureID.TempMeasLinF:
        case AtlasProdMeasureID.TempMeasRaw:
          aResolution = 11;
          break;
        default:
          throw new Exception("AtlasProduct.GetResolution: unknown AtlasProdMeasType enum value.");
      }

      return err;
    }

    /// <summary>
    /// Validates against GetPossibleResolutions first, so an unsupported value throws before
    /// anything changes.
    /// </summary>
    public override AppLayerError.Type SetResolution(ProdMeasType aMeasureType, int aResolution)
    {
      AppLayerError.Type err = AppLayerError.Type.NoError;

      if (_PossibleMeasurements.Find(aMeasureType.IsEqual) == null)
      {
        throw new Exception("AtlasProduct.SetResolution: unknown measurement type '" + aMeasureType + "'.");
      }

      if (!this.GetPossibleResolutions(aMeasureType).Contains(aResolution))
      {
        throw new Exception("AtlasProduct.SetResolution: resolution of " + aResolution.ToString() + "bit is not possible with the measurement '" + aMeasureType + "'.");
      }

      AtlasProdMeasureID atlas_meas_id = ((AtlasProdMeasType)aMeasureType).ID;
      switch (atlas_meas_id)
      {
        case AtlasProdMeasureID.FlowMeasDefaultMA16:
        case AtlasProdMeasureID.FlowMeasDefaultMA8:
        case AtlasProdMeasureID.FlowMeasDefault:
        case AtlasProdMeasureID.FlowMeasLin:
          ((AtlasSensor)this.Sensor).Resolution = aResolution;
          break;
        case AtlasProdMeasureID.FlowMeasRaw:
        case AtlasProdMeasureID.TempMeasLinC:
        case AtlasProdMeasureID.TempMeasLinF:
        case AtlasProdMeasureID.TempMeasRaw:
          // For non-flow modes the only accepted value is 11, which is already what GetResolution
          // reports, so nothing is written.
          break;
        default:
          throw new Exception("AtlasProduct.SetResolution: unknown AtlasProdMeasureID enum value.");
      }

      return err;
    }

    /// <summary>
    /// The serial comes from the sensor; the article code below is a fixed text and needs no sensor
    /// access.
    /// </summary>
    public override AppLayerError.Type GetProductSerial(out ulong aSerial)
    {
      return ((AtlasSensor)this.Sensor).GetProductSerial(out aSerial);
    }

    public override AppLayerError.Type GetProductArticleCode(out string aArticleCode)
    {
      aArticleCode = "Art. No not available.";
      return AppLayerError.Type.NoError;
    }

    /// <summary>
    /// The out parameter gets a default first because C# requires assignment; the sensor call then
    /// writes its own value and supplies the error code. The other three getters follow the same
    /// pattern.
    /// </summary>
    public AppLayerError.Type GetScaleFactorFlow(out ushort aScaleFactor)
    {
      aScaleFactor = 1;
      return ((AtlasSensor)this.Sensor).GetScaleFactorFlow(out aScaleFactor);
    }

    public AppLayerError.Type GetOffsetFlow(out ushort aOffset)
    {
      aOffset = 0;
      return ((AtlasSensor)this.Sensor).GetOffsetFlow(out aOffset);
    }

    public AppLayerError.Type GetScaleFactorTemp(out ushort aScaleFactor)
    {
      aScaleFactor = 1;
      return ((AtlasSensor)this.Sensor).GetScaleFactorTemp(out aScaleFactor);
    }

    public AppLayerError.Type GetOffsetTemp(out ushort aOffset)
    {
      aOffset = 0;
      return ((AtlasSensor)this.Sensor).GetOffsetTemp(out aOffset);
    }

    /// <summary>
    /// Background loop that samples every enabled channel on each pass, batches the samples into
    /// MeasEventData, and raises NewMeasureDataEvent at most once per
    /// MeasureDataEventIntervalMinMs. Setup failures and exceptions are shown in a message box, and
    /// the finally block always restores the registers and clears the running flag.
    /// </summary>
    protected override void MeasureThread(object aMeasureThreadData)
    {
      try
      {
        Stopwatch delay_timer = new Stopwatch();
        bool exit_thread = false;
        AppLayerError.Type err = AppLayerError.Type.NoError;
        // True only during the first pass, so the full configure, info and command sequence runs
        // once for every channel at start.
        bool is_initialized = true;
        // Set after a failed or restore-pending sample, so the next channel sample reconfigures
        // the sensor and re-reads its calibration.
        bool config_changes = false;
        // Stays true while a register restore fails, so every following sample keeps retrying the
        // restore.
        bool cont_meas = false;
        MeasValue meas_value = new MeasValLin(0f);
        // With one enabled flow channel in FlowMeasLin, later passes skip configuration; when two
        // channels use different modes, each channel sees a changed mode and reconfigures on every
        // pass.
        AtlasProdMeasureID last_meas_mode = AtlasProdMeasureID.FlowMeasLin;
        ulong msg_nbr = 0;
        DateTime time_stamp;
        // Reused for each pass and cleared after handing its entries to measure_event_data, so
        // each channel key is added once per pass.
        Dictionary<int, MeasSample> measurands = new Dictionary<int, MeasSample>();

        // generate list of enabled measurement ch
        List<int> list_of_enabled_ch = this.GetListOfEnabledMeasureChannels();

        // create measure event object.
        MeasEventData measure_event_data = new MeasEventData(list_of_enabled_ch);
        measure_event_data.TimeStampFormat = this.TimeStampFormat;

        // create date/time precise object.
        DateTimePrecise date_time_precise = new DateTimePrecise(10);

        Stopwatch measure_event_interval_delay = new Stopwatch();
        measure_event_interval_delay.Start();
        DateTime MeasureStart;

        // get informations about the measurement channels.
        MeasureInfo meas_info;
        // A failed info read does not stop the loop at once; it marks the thread for exit, so
        // every channel is attempted before the setup is abandoned.
        foreach (int ch in list_of_enabled_ch)
        {
          err = this.GetMeasureInfo(ch, out meas_info);
          if (err != AppLayerError.Type.NoError)
          {
            exit_thread = true;
          }
          else
          {
            // The event info carries a clone of the channel's measurement type instead of the
            // entry held in _MeasurementChannel.
            meas_info.ProdMeasType = (ProdMeasType)_MeasurementChannel[ch].Clone();
            measure_event_data.SetMeasureChannelInfo(ch, meas_info);
          }
        }

        // The loop delay timer starts here, so the first pass's wait also counts the setup time.
        delay_timer.Start();

        // get date/time
        if (this.TimeStampFormat == TimeInfoFormat.Absolute)
        {
          // A zero-tick start makes the stamp in the loop an absolute time; the relative branch
          // uses the current time as the origin.
          MeasureStart = new DateTime(0);
        }
        else
        {
          MeasureStart = date_time_precise.Now;
        }

        // backup the registers of the sensor.
        if (((AtlasSensor)this.Sensor).BackupRegisters() != AppLayerError.Type.NoError)
        {
          exit_thread = true;
        }

        // On setup failure the stop flag and stopped event are raised before throwing, so
        // listeners learn the thread ended; the throw then lands in the catch below, and the
        // finally still runs.
        if (exit_thread)
        {
          this.MeasureThreadStopRequested = true;
          this.SendAfterMeasureThreadStopedEvent();
          Application.DoEvents();

          throw new Exception("Could not initialize the sensor devices.");
        }

        // this is the main measure thread loop.
        while (!this.MeasureThreadStopRequested)
        {
          #region Preparation.

          // In Absolute mode MeasureStart is tick 0, so the stamp is the absolute time. In
          // Relative mode it is the time elapsed since the loop started.
          time_stamp = new DateTime((date_time_precise.Now - MeasureStart).Ticks);

          #endregion

          #region First Step: Measure all enabled measurands

          // Channels are sampled in index order, and disabled (null) entries are skipped without
          // adding a sample.
          for (int i = 0; i < _MeasurementChannel.Length; i++)
          {
            if (_MeasurementChannel[i] != null)
            {
              // The configure and command steps run only on the first pass, after a failure, or
              // when this channel's mode differs from the one last used. Otherwise only the
              // readout is repeated. When configuration is skipped, err still holds the previous
              // sample's code, which is NoError because a failure would have set config_changes.
              AtlasProdMeasureID cur_meas_mode = this.MeasChNbrToAtlasProdMeasId(i);

              // check if sensor is in the correct measure mode and if the settings have been sent to the sensor.
              if (is_initialized | config_changes | cur_meas_mode != last_meas_mode)
              {
                // do measurement configuration.
                err = this.MeasureConfigure(cur_meas_mode);
              }

              // get sensor informations needed to calculate the measurand.
              if (err == AppLayerError.Type.NoError)
              {
                // Calibration is re-read only on the first pass or after a failure, not on a mode
                // change, so the cached scale and offset persist between modes.
                if (is_initialized | config_changes)
                {
                  err = this.MeasureGetInfoFromSensor(cur_meas_mode);
                }
              }

              // send the measure command.
              if (err == AppLayerError.Type.NoError)
              {
                if (is_initialized | config_changes | cur_meas_mode != last_meas_mode)
                {
                  err = this.MeasureSendMeasureCommand(cur_meas_mode);
                }
              }

              // read result from sensor.
              if (err == AppLayerError.Type.NoError)
              {
                // Always attempted when no earlier step failed, even when configuration and
                // command were skipped.
                err = this.MeasureGetMeasurand(cur_meas_mode, out meas_value);
              }

              // save the current measure mode for the next loop cycle.
              last_meas_mode = cur_meas_mode;

              // The sample pairs the error code with a clone of meas_value. If an earlier step
              // failed, meas_value still holds the previous readout, so only the error code shows
              // whether the value is fresh.
              measurands.Add(i, new MeasSample(err, (MeasValue)meas_value.Clone()));

              // After a failure, or while an earlier restore is still pending, the backed-up
              // registers are restored and the next sample is forced through a full
              // reconfiguration.
              if (err != AppLayerError.Type.NoError | cont_meas)
              {
                // restore the backuped registers.
                if (((AtlasSensor)this.Sensor).RestoreRegisters() != AppLayerError.Type.NoError)
                {
                  cont_meas = true;
                }
                else
                {
                  cont_meas = false;
                }

                config_changes = true;
              }
              else
              {
                config_changes = false;
              }
            }
          }

          // All channel samples from one pass share one message number and one time stamp.
          measure_event_data.Add(msg_nbr, time_stamp, measurands);
          measurands.Clear();
          msg_nbr++;

          // check if the current measurands shall be sent to the event receivers.
          if (measure_event_interval_delay.ElapsedMilliseconds >= MeasureDataEventIntervalMinMs)
          {
            // Interval elapsed: a clone is sent, so the batch can be cleared and refilled while
            // receivers still hold the copy. An empty batch is not sent, but the interval still
            // restarts.
            if (measure_event_data.NoOfEntries > 0)
            {
              // send a copy of the current measurands via the NewMeasureDataEvent.
              this.SendNewMeasureDataEvent((MeasEventData)measure_event_data.Clone());

              // delete the measurands for the next cycle.
              measure_event_data.Clear();
            }

            // reset the measurands events interval delay timer.
            measure_event_interval_delay.Reset();
            measure_event_interval_delay.Start();
          }

          // Clearing the flag here means later passes rely on config_changes and mode changes to
          // decide when to reconfigure.
          if (is_initialized == true)
          {
            is_initialized = false;
          }

          #endregion

          #region Second Step: Do the measure loop delay.

          // Implement the loop delay.
          while (delay_timer.ElapsedMilliseconds < this.MeasureThreadLoopDelayMs && this.MeasureThreadStopRequested == false)
          {
            // The delay is a 1 ms sleep poll, so a stop request ends the wait within about a
            // millisecond instead of after the full MeasureThreadLoopDelayMs.
            System.Threading.Thread.Sleep(1);
          }

          // restart the loop delay timer.
          delay_timer.Reset();
          // The timer restarts only after the wait, so measurement time counts toward the next
          // loop delay and the pass period stays near MeasureThreadLoopDelayMs whenever measuring
          // is faster than that.
          delay_timer.Start();

          #endregion
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show("Error: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
      }
      finally
      {
        // restore the registers of the sensor.
        ((AtlasSensor)this.Sensor).RestoreRegisters();
        // Cleared on every exit path, including the setup failure, so MeasureThreadRunning reports
        // false after the thread ends.
        _MeasureThreadRunning = false;
      }
    }

    /// <summary>
    /// A null argument is accepted; any other object must be a MeasureThreadData or a subclass of
    /// it, or an exception is thrown.
    /// </summary>
    protected override void CheckMeasurtThreadData(MeasureThreadData aMeasureThreadData)
    {
      // aMeasureThreadData value can be null.
      if (aMeasureThreadData != null)
      {
        // check wath type of object is in aMeasureThreadData parameter.
        Type passed_obj_type = aMeasureThreadData.GetType();
        if (!passed_obj_type.IsSubclassOf(typeof(MeasureThreadData)) &&
            passed_obj_type != typeof(MeasureThreadData))
        {
          throw new Exception("AtlasProduct.CheckMeasurtThreadData: The measure thread data must be a MeasureThreadData object.");
        }
      }
    }

    /// <summary>
    /// Puts the sensor into the state a measurement mode needs. It always selects single readouts
    /// first, then applies the mode's settings. Every write runs only while the previous one
    /// succeeded, and an unknown mode throws.
    /// </summary>
    private AppLayerError.Type MeasureConfigure(AtlasProdMeasureID aMeasId)
    {
      AppLayerError.Type err = AppLayerError.Type.NoError;
      // Placeholder value; the flow branch replaces it with the sensor's current resolution before
      // the reset.
      int resolution = 14;

      // make single measurements.
      if (err == AppLayerError.Type.NoError)
      {
        // Every mode starts from single-readout operation.
        err = ((AtlasSensor)this.Sensor).MultipleMeasReadout(false);
      }

      switch (aMeasId)
      {
        case AtlasProdMeasureID.FlowMeasDefaultMA16:
        case AtlasProdMeasureID.FlowMeasDefaultMA8:
        case AtlasProdMeasureID.FlowMeasDefault:
        case AtlasProdMeasureID.FlowMeasLin:
          // reset the buffer.
          _MovingAverage8Ptr = 0;
          // Clearing pointer and size empties both averages, so values from an earlier
          // configuration never mix into the new readings.
          _MovingAverage8Size = 0;
          _MovingAverage16Ptr = 0;
          _MovingAverage16Size = 0;

          if (err == AppLayerError.Type.NoError)
          {
            // The resolution is captured before SoftReset and written back afterwards, which
            // carries the selected resolution across the reset.
            resolution = ((AtlasSensor)this.Sensor).Resolution;
          }

          // reset the sensor.
          if (err == AppLayerError.Type.NoError)
          {
            err = ((AtlasSensor)this.Sensor).SoftReset();
          }

          // set the resolution
          if (err == AppLayerError.Type.NoError)
          {
            ((AtlasSensor)this.Sensor).Resolution = resolution;
          }
          break;

        case AtlasProdMeasureID.FlowMeasRaw:
          // disable the linearization.
          if (err == AppLayerError.Type.NoError)
          {
            // Raw flow writes 0 to both UserReg1 and UserReg2. Raw temperature writes 0 only to
            // UserReg1, and both linear temperature modes write 1 to it.
            err = ((AtlasSensor)this.Sensor).WriteRegister(AtlasSensor.AtlasRegID.UserReg1, 0);
          }

          // disable the moving average filter.
          if (err == AppLayerError.Type.NoError)
          {
            err = ((AtlasSensor)this.Sensor).WriteRegister(AtlasSensor.AtlasRegID.UserReg2, 0);
          }
          break;

        case AtlasProdMeasureID.TempMeasLinC:
          // disable the linearization.
          if (err == AppLayerError.Type.NoError)
          {
            err = ((AtlasSensor)this.Sensor).WriteRegister(AtlasSensor.AtlasRegID.UserReg1, 1);
          }
          break;

        case AtlasProdMeasureID.TempMeasLinF:
          // disable the linearization.
          if (err == AppLayerError.Type.NoError)
          {
            err = ((AtlasSensor)this.Sensor).WriteRegister(AtlasSensor.AtlasRegID.UserReg1, 1);
          }
          break;

        case AtlasProdMeasureID.TempMeasRaw:
          // disable the linearization.
          if (err == AppLayerError.Type.NoError)
          {
            err = ((AtlasSensor)this.Sensor).WriteRegister(AtlasSensor.AtlasRegID.UserReg1, 0);
          }
          break;

        default:
          throw new Exception("AtlasProduct.MeasureConfigure: unknown AtlasProdMeasureID.");
      }

      return err;
    }

    /// <summary>
    /// Caches the linearization flag and the flow and temperature scale and offset for the linear
    /// and averaging modes. The raw modes need no calibration and read nothing.
    /// </summary>
    private AppLayerError.Type MeasureGetInfoFromSensor(AtlasProdMeasureID aMeasId)
    {
      AppLayerError.Type err = AppLayerError.Type.NoError;
      ushort read_value = 1;
      ushort offset = 0;
      ushort user_reg1 = 0;

      switch (aMeasId)
      {
        case AtlasProdMeasureID.TempMeasLinC:
        case AtlasProdMeasureID.TempMeasLinF:
        case AtlasProdMeasureID.FlowMeasDefaultMA16:
        case AtlasProdMeasureID.FlowMeasDefaultMA8:
        case AtlasProdMeasureID.FlowMeasDefault:
        case AtlasProdMeasureID.FlowMeasLin:
          // check if linearisation and offset is enabled.
          if (err == AppLayerError.Type.NoError)
          {
            // All four values are read in sequence; a failure keeps the previously cached values
            // for every field not yet updated.
            err = ((AtlasSensor)this.Sensor).ReadRegister(AtlasSensor.AtlasRegID.UserReg1, out user_reg1);
          }
          if (err == AppLayerError.Type.NoError)
          {
            // check if the flow digital linearization enable bit is 0.
            if ((user_reg1 & 0x0002) == 0)
            {
              // The flag depends only on bit 0x0002 of UserReg1; the register's other bits are
              // ignored.
              _CurrentFlowLinOn = false;
            }
            else
            {
              _CurrentFlowLinOn = true;
            }
          }

          // read some register values.
          if (err == AppLayerError.Type.NoError)
          {
            err = ((AtlasSensor)this.Sensor).GetScaleFactorFlow(out read_value);
          }

          if (err == AppLayerError.Type.NoError)
          {
            // Both the flow and temperature pairs are read for every linear mode, so switching
            // between flow and temperature needs no extra read.
            _CurrentScaleFactorFlow = Convert.ToInt32(read_value);
          }

          if (err == AppLayerError.Type.NoError)
          {
            err = ((AtlasSensor)this.Sensor).GetOffsetFlow(out offset);
          }

          if (err == AppLayerError.Type.NoError)
          {
            _CurrentOffsetFlow = Convert.ToInt32(offset);
          }

          // read some register values.
          if (err == AppLayerError.Type.NoError)
          {
            err = ((AtlasSensor)this.Sensor).GetScaleFactorTemp(out read_value);
          }

          if (err == AppLayerError.Type.NoError)
          {
            _CurrentScaleFactorTemp = Convert.ToInt32(read_value);
          }

          if (err == AppLayerError.Type.NoError)
          {
            err = ((AtlasSensor)this.Sensor).GetOffsetTemp(out offset);
          }

          if (err == AppLayerError.Type.NoError)
          {
            _CurrentOffsetTemp = Convert.ToInt32(offset);
          }
          break;

        // Raw readouts bypass scaling, so nothing needs to be cached for them.
        case AtlasProdMeasureID.FlowMeasRaw:
          break;

        case AtlasProdMeasureID.TempMeasRaw:
          break;

        default:
          throw new Exception("AtlasProduct.MeasureGetInfoFromSensor: MeasureGetInfoFromSensor() function does not support the requested measurement.");
      }

      return err;
    }

    /// <summary>
    /// Maps the product modes onto the sensor's two commands: all flow modes, raw included, send
    /// FlowMeas, and all temperature modes send TempMeas.
    /// </summary>
    private AppLayerError.Type MeasureSendMeasureCommand(AtlasProdMeasureID aMeasId)
    {
      AppLayerError.Type err = AppLayerError.Type.NoError;
      switch (aMeasId)
      {
        case AtlasProdMeasureID.FlowMeasDefaultMA16:
        case AtlasProdMeasureID.FlowMeasDefaultMA8:
        case AtlasProdMeasureID.FlowMeasDefault:
        case AtlasProdMeasureID.FlowMeasLin:
        case AtlasProdMeasureID.FlowMeasRaw:
          err = ((AtlasSensor)this.Sensor).SendMeasureCommand(AtlasSensor.AtlasMeasureID.FlowMeas);
          break;
        case AtlasProdMeasureID.TempMeasLinC:
        case AtlasProdMeasureID.TempMeasLinF:
        case AtlasProdMeasureID.TempMeasRaw:
          err = ((AtlasSensor)this.Sensor).SendMeasureCommand(AtlasSensor.AtlasMeasureID.TempMeas);
          break;
        default:
          throw new Exception("AtlasProduct.MeasureSendMeasureCommand: MeasureSendMeasureCommand() function does not support the requested measurement.");
      }

      return err;
    }

    /// <summary>
    /// Polls the sensor for the pending reading and converts it according to the mode, using the
    /// values cached by MeasureGetInfoFromSensor. The moving-average modes also advance their ring
    /// buffer.
    /// </summary>
    private AppLayerError.Type MeasureGetMeasurand(AtlasProdMeasureID aMeasId, out MeasValue aMeasValue)
    {
      AppLayerError.Type err = AppLayerError.Type.NoError;
      ushort read_value;

      // wait for the end of the measure.
      err = ((AtlasSensor)this.Sensor).PollForMeasurand(100, out read_value);

      // Example of linear flow: raw 33368, offset 32768 and scale 120 give (33368 - 32768) / 120 =
      // 5.0.
      if (err == AppLayerError.Type.NoError)
      {
        switch (aMeasId)
        {
          // With linearization on, the scaled value is averaged; with it off, raw ticks are
          // averaged and rounded. Math.Round rounds halves to even, so ticks 100 and 101 average
          // to 100.5 and give 100.
          case AtlasProdMeasureID.FlowMeasDefaultMA16:
            if (_CurrentFlowLinOn)
            {
              aMeasValue = new MeasValLin(0f);
              ((MeasValLin)aMeasValue).Value = CalcMovingAverage16((Convert.ToSingle(Convert.ToInt32(read_value) - _CurrentOffsetFlow)) / Convert.ToSingle(_CurrentScaleFactorFlow));
            }
            else
            {
              aMeasValue = new MeasValTick(0);
              ((MeasValTick)aMeasValue).Value = Convert.ToInt32(Math.Round(CalcMovingAverage16(Convert.ToSingle(read_value))));
            }
            break;

          case AtlasProdMeasureID.FlowMeasDefaultMA8:
            if (_CurrentFlowLinOn)
            {
              aMeasValue = new MeasValLin(0f);
              ((MeasValLin)aMeasValue).Value = CalcMovingAverage8((Convert.ToSingle(Convert.ToInt32(read_value) - _CurrentOffsetFlow)) / Convert.ToSingle(_CurrentScaleFactorFlow));
            }
            else
            {
              aMeasValue = new MeasValTick(0);
              ((MeasValTick)aMeasValue).Value = Convert.ToInt32(Math.Round(CalcMovingAverage8(Convert.ToSingle(read_value))));
            }
            break;

          case AtlasProdMeasureID.FlowMeasDefault:
            if (_CurrentFlowLinOn)
            {
              aMeasValue = new MeasValLin(0f);
              ((MeasValLin)aMeasValue).Value = (Convert.ToSingle(Convert.ToInt32(read_value) - _CurrentOffsetFlow)) / Convert.ToSingle(_CurrentScaleFactorFlow);
            }
            else
            {
              aMeasValue = new MeasValTick(0);
              ((MeasValTick)aMeasValue).Value = Convert.ToInt32(read_value);
            }
            break;

          // FlowMeasLin always scales, whatever the linearization flag says.
          case AtlasProdMeasureID.FlowMeasLin:
            aMeasValue = new MeasValLin(0f);
            ((MeasValLin)aMeasValue).Value = (Convert.ToSingle(Convert.ToInt32(read_value) - _CurrentOffsetFlow)) / Convert.ToSingle(_CurrentScaleFactorFlow);
            break;

          // Temperature scales with its own offset and factor. Fahrenheit converts afterwards, so
          // 25 °C becomes 25 * 1.8 + 32 = 77 °F.
          case AtlasProdMeasureID.TempMeasLinC:
          case AtlasProdMeasureID.TempMeasLinF:
            aMeasValue = new MeasValLin(0f);
            ((MeasValLin)aMeasValue).Value = (Convert.ToSingle(Convert.ToInt32(read_value) - _CurrentOffsetTemp)) / Convert.ToSingle(_CurrentScaleFactorTemp);
            if (aMeasId == AtlasProdMeasureID.TempMeasLinF)
            {
              ((MeasValLin)aMeasValue).Value = (((MeasValLin)aMeasValue).Value * 1.8f) + 32f;
            }
            break;

          // Raw modes return the 16-bit reading unchanged as ticks.
          case AtlasProdMeasureID.FlowMeasRaw:
          case AtlasProdMeasureID.TempMeasRaw:
            aMeasValue = new MeasValTick(0);
            ((MeasValTick)aMeasValue).Value = read_value;
            break;

          default:
            throw new Exception("AtlasProduct.MeasureGetMeasurand: MeasureGetMeasurand() function does not support the requested measurement.");
        }
      }
      else
      {
        // When polling fails, the output is still assigned a zero linear value so callers always
        // get an object, and the error code marks it invalid.
        aMeasValue = new MeasValLin(0f);
      }

      return err;
    }

    /// <summary>
    /// Throws for a disabled channel, because the null entry cannot be read for its ID; callers
    /// check for null first.
    /// </summary>
    private AtlasProdMeasureID MeasChNbrToAtlasProdMeasId(int aMeasChannelNbr)
    {
      return ((AtlasProdMeasType)_MeasurementChannel[aMeasChannelNbr]).ID;
    }

    /// <summary>
    /// Stores the input at the write pointer, wraps the pointer at 16, grows the count up to 16,
    /// and averages the first count slots. Slots fill from 0 after a reset, so before wrapping
    /// those are exactly the stored samples; after 17 inputs the newest has replaced the oldest,
    /// and all 16 slots are averaged.
    /// </summary>
    private float CalcMovingAverage16(float aInputValue)
    {
      float mv_av_value = 0f;
      _MovingAverage16Data[_MovingAverage16Ptr] = aInputValue;
      _MovingAverage16Ptr++;

      if (_MovingAverage16Ptr == _MovingAverage16Data.Length)
      {
        _MovingAverage16Ptr = 0;
      }

      if (_MovingAverage16Size < 16)
      {
        _MovingAverage16Size++;
      }

      for (int i = 0; i < _MovingAverage16Size; i++)
      {
        mv_av_value += _MovingAverage16Data[i];
      }

      // Size is at least 1 here because it was just incremented, so the division never divides by
      // zero.
      mv_av_value /= Convert.ToSingle(_MovingAverage16Size);

      return mv_av_value;
    }

    /// <summary>
    /// Same ring-buffer average as the 16-sample version, over 8 slots: the third input is averaged
    /// with the first two, and from the ninth input on the oldest value is replaced.
    /// </summary>
    private float CalcMovingAverage8(float aInputValue)
    {
      float mv_av_value = 0f;
      _MovingAverage8Data[_MovingAverage8Ptr] = aInputValue;
      _MovingAverage8Ptr++;

      if (_MovingAverage8Ptr == _MovingAverage8Data.Length)
      {
        _MovingAverage8Ptr = 0;
      }

      if (_MovingAverage8Size < 8)
      {
        _MovingAverage8Size++;
      }

      for (int i = 0; i < _MovingAverage8Size; i++)
      {
        mv_av_value += _MovingAverage8Data[i];
      }

      mv_av_value /= Convert.ToSingle(_MovingAverage8Size);

      return mv_av_value;
    }

    #endregion
  }
}
