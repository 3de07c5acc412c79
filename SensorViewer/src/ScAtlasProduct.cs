/*
 * A mass flow sensor with the SF05 (Atlas) chip, connected to the sensor cable. Load creates the
 * cable device; the measurement thread runs the cable's continuous measurement and spreads the
 * values of each buffer read evenly over the time since the previous read, like the other cable
 * products. Linearized flow is (ticks - offset) / scale factor, with unsigned ticks as on the I2C
 * Atlas product.
 */
using System;
using System.Collections.Generic;
using Melmevan.SHDLC.SensorCable;

namespace SensorViewer
{
    [System.ComponentModel.Description("Atlas chip, connected to sensor cable")]
    public class ScAtlasProduct : SensorProductSensorCable
    {
        #region Instance variables

        /// <summary>
        /// Created in Load() and set to null in ShutDown().
        /// </summary>
        private SensorCableAtlas mDevice;
        /// <summary>
        /// Flow scale factor and offset, read when a measurement is configured.
        /// </summary>
        private float mScaleFactor = 1;
        /// <summary>
        /// The defaults 1 and 0 make ToMeasValue return the tick count unchanged, for example 40000
        /// stays 40000.0, until ConfigureMeasurement reads the device's real values for linearized
        /// flow.
        /// </summary>
        private float mOffset = 0;
        #endregion

        #region Constructors

        public ScAtlasProduct(IComHwShdlc aComHw, ComProtocolConfigShdlc aComProtocolConfig)
            : base(aComHw, aComProtocolConfig)
        {
        }
        #endregion

        #region SensorProduct functions

        public override void Load()
        {
            // Every other member uses mDevice, so Load must run before any of them; after ShutDown
            // they would throw NullReferenceException.
            mDevice = new SensorCableAtlas(ShdlcComHardware.GetShdlcConnection(), ShdlcComProtocolConfig.DeviceAddress);

            UInt16 lInterval;
            // The interval from this call is not used; only the enabled state decides whether the
            // cable's continuous measurement is stopped.
            if (mDevice.IsContinuousMeasurementEnabled(out lInterval))
            {
                mDevice.StopContinuousMeasurement();
            }

            // The list is cleared first, so a repeated Load does not add duplicate entries; the
            // channel array is also rebuilt, with channel 0 starting on linearized flow.
            _PossibleMeasurements.Clear();
            _PossibleMeasurements.Add(new AtlasProdMeasType(AtlasProdMeasureID.FlowMeasLin));
            _PossibleMeasurements.Add(new AtlasProdMeasType(AtlasProdMeasureID.FlowMeasRaw));
            _PossibleMeasurements.Add(new AtlasProdMeasType(AtlasProdMeasureID.TempMeasRaw));
            _MeasurementChannel = new ProdMeasType[1];
            _MeasurementChannel[0] = new AtlasProdMeasType(AtlasProdMeasureID.FlowMeasLin);
        }


        public override void ShutDown()
        {
            // The measure thread is stopped before the device is disposed, because the thread
            // reads through mDevice.
            if (MeasureThreadRunning)
            {
                StopMeasureThread();
            }

            mDevice?.Dispose();   // null when Load failed before the device was built
            mDevice = null;
        }


        public override AppLayerError.Type GetMeasureInfo(int aChannel, out MeasureInfo aMeasureInfo)
        {
            if ((aChannel < 0) || (aChannel >= _MeasurementChannel.Length))
            {
                throw new Exception("ScAtlasProduct.GetMeasureInfo: channel number is out of range.");
            }
            if (_MeasurementChannel[aChannel] == null)
            {
                throw new Exception("ScAtlasProduct.GetMeasureInfo: the measurement channel is not enabled.");
            }
            return GetMeasureInfo(_MeasurementChannel[aChannel], out aMeasureInfo);
        }


        public override AppLayerError.Type GetMeasureInfo(ProdMeasType aMeasurement, out MeasureInfo aMeasureInfo)
        {
            // IsEqual compares by value, so any equal instance passes; a type that is not in the
            // list throws here before the cast below.
            if (_PossibleMeasurements.Find(aMeasurement.IsEqual) == null)
            {
                throw new Exception("ScAtlasProduct.GetMeasureInfo: unknown measurement '" + aMeasurement + "'.");
            }

            if (((AtlasProdMeasType)aMeasurement).ID == AtlasProdMeasureID.FlowMeasLin)
            {
                // The unsigned 16-bit range mapped through offset and scale factor, as on the I2C
                // Atlas product.
                float lScaleFactor = mDevice.ScaleFactor;
                // Scale factor and offset are read from the device on each call, not taken from
                // the cached fields; for example, an offset of 32768 and a scale factor of 140
                // give bounds of about -234.06 and 234.05.
                float lOffset = mDevice.Offset;
                aMeasureInfo = new MeasureInfoLin();
                aMeasureInfo.ProdMeasType = aMeasurement;
                ((MeasureInfoLin)aMeasureInfo).MinVal = (0f - lOffset) / lScaleFactor;
                ((MeasureInfoLin)aMeasureInfo).MaxVal = (65535f - lOffset) / lScaleFactor;
                aMeasureInfo.UnitCode = new UnitCode(mDevice.FlowUnitCode);
            }
            else
            {
                // Raw flow and raw temperature both report as unsigned ticks over the full 16-bit
                // range.
                aMeasureInfo = new MeasureInfoTick();
                aMeasureInfo.ProdMeasType = aMeasurement;
                ((MeasureInfoTick)aMeasureInfo).MinVal = 0;
                ((MeasureInfoTick)aMeasureInfo).MaxVal = 65535;
                aMeasureInfo.UnitCode = new UnitCode(Prefix.PrefixEnum.one, Unit.UnitEnum.tick, TimeBase.TimeBaseEnum.none);
            }
            return AppLayerError.Type.NoError;
        }


        public override AppLayerError.Type Measure(int aChannel, out MeasValue aMeasValue)
        {
            if ((aChannel < 0) || (aChannel >= _MeasurementChannel.Length))
            {
                throw new Exception("ScAtlasProduct.Measure: the measure channel number (" + aChannel.ToString() + ") is out of range.");
            }
            if (_MeasurementChannel[aChannel] == null)
            {
                throw new Exception("ScAtlasProduct.Measure: the measure channel #" + aChannel.ToString() + " is disabled.");
            }
            // The channel is configured before each single reading, so the cached scale factor and
            // offset match the measurement that ToMeasValue converts.
            ConfigureMeasurement(_MeasurementChannel[aChannel]);
            mDevice.StartSingleMeasurement();
            aMeasValue = ToMeasValue(_MeasurementChannel[aChannel], mDevice.GetSingleMeasurementUnsigned(1000));
            return AppLayerError.Type.NoError;
        }


        /// <summary>
        /// Linearized flow has 12 or 14 bit, raw flow and temperature a fixed 11 bit, as on the
        /// I2C Atlas product.
        /// </summary>
        public override List<int> GetPossibleResolutions(ProdMeasType aMeasureType)
        {
            if (_PossibleMeasurements.Find(aMeasureType.IsEqual) == null)
            {
                throw new Exception("ScAtlasProduct.GetPossibleResolutions: unknown measurement type '" + aMeasureType + "'.");
            }
            // Only linearized flow offers a choice between 12 and 14 bit; the other types have the
            // single value 11.
            if (((AtlasProdMeasType)aMeasureType).ID == AtlasProdMeasureID.FlowMeasLin)
                return new List<int> { 12, 14 };
            return new List<int> { 11 };
        }


        public override AppLayerError.Type GetResolution(ProdMeasType aMeasureType, out int aResolution)
        {
            // This method does not check the type against the possible list; raw types always
            // report 11 without asking the device.
            if (((AtlasProdMeasType)aMeasureType).ID == AtlasProdMeasureID.FlowMeasLin)
                aResolution = mDevice.Resolution;
            else
                aResolution = 11;
            return AppLayerError.Type.NoError;
        }


        public override AppLayerError.Type SetResolution(ProdMeasType aMeasureType, int aResolution)
        {
            if (!GetPossibleResolutions(aMeasureType).Contains(aResolution))
            {
                throw new Exception("ScAtlasProduct.SetResolution: resolution of " + aResolution.ToString() + "bit is not possible with the measurement '" + aMeasureType + "'.");
            }
            // For raw types, 11 passes the check and nothing is written. The byte cast is
            // lossless, because only 12 or 14 reach this line.
            if (((AtlasProdMeasType)aMeasureType).ID == AtlasProdMeasureID.FlowMeasLin)
                mDevice.Resolution = (byte)aResolution;
            return AppLayerError.Type.NoError;
        }


        public override AppLayerError.Type GetProductSerial(out ulong aSerial)
        {
            // Serial and article code both come from the cable device, so Load must have run.
            aSerial = mDevice.SensorSerialNumber;
            return AppLayerError.Type.NoError;
        }


        public override AppLayerError.Type GetProductArticleCode(out String aArticleCode)
        {
            aArticleCode = mDevice.SensorItemNumber;
            return AppLayerError.Type.NoError;
        }
        #endregion

        #region Measure thread

        protected override void MeasureThread(object aMeasureThreadData)
        {
            // The base loop receives ConfigureMeasurement and ToMeasValue as callbacks; they share
            // mScaleFactor and mOffset, so values are converted with the factors read at
            // configuration time.
            RunContinuousMeasurement(mDevice, ConfigureMeasurement, ToMeasValue);
        }
        #endregion

        // --- Private functions ---

        /// <summary>
        /// Stops a running measurement and sets the cable up for the given one.
        /// </summary>
        private void ConfigureMeasurement(ProdMeasType aMeasurement)
        {
            AtlasProdMeasureID lId = ((AtlasProdMeasType)aMeasurement).ID;

            UInt16 lInterval;
            if (mDevice.IsContinuousMeasurementEnabled(out lInterval))
            {
                mDevice.StopContinuousMeasurement();
            }
            // The buffer is emptied after stopping and before the type changes, so the next read
            // starts from an empty buffer.
            mDevice.ClearBuffer();
            // Both flow types use the Flow type, and only linearized flow has linearization
            // switched on.
            mDevice.MeasurementType = (lId == AtlasProdMeasureID.TempMeasRaw) ? MeasureType.Temperature : MeasureType.Flow;
            mDevice.Linearization = (lId == AtlasProdMeasureID.FlowMeasLin);
            if (lId == AtlasProdMeasureID.FlowMeasLin)
            {
                // Only linearized flow refreshes the factors; the other types keep the older
                // values, which ToMeasValue does not use for them.
                mScaleFactor = mDevice.ScaleFactor;
                mOffset = mDevice.Offset;
            }
        }


        private MeasValue ToMeasValue(ProdMeasType aMeasurement, UInt16 aRawValue)
        {
            if (((AtlasProdMeasType)aMeasurement).ID == AtlasProdMeasureID.FlowMeasLin)
            {
                // The tick count is unsigned, so it is never read as negative: a raw value of
                // 40000 with offset 32768 and scale factor 140 gives 7232 / 140, about 51.66.
                return new MeasValLin((aRawValue - mOffset) / mScaleFactor);
            }
            return new MeasValTick(aRawValue);
        }
    }
}
