/*
 * A liquid flow sensor with the SF04 (Titan) chip, connected to the sensor cable. Load creates the
 * cable device; the measurement thread runs the cable's continuous measurement and spreads the
 * values of each buffer read evenly over the time since the previous read, like the other cable
 * products. Linearized flow is (ticks - offset) / scale factor of the active calibration field,
 * linearized temperature comes in steps of 0.1 degrees as on the I2C Titan products.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Melmevan.SHDLC;
using Melmevan.SHDLC.SensorCable;

namespace SensorViewer
{
    [System.ComponentModel.Description("Liquid Flow Sensor (SF04 chip), connected to sensor cable")]
    public class ScLiquiFlowSensorProduct : SensorProductSensorCable
    {
        #region Instance variables

        /// <summary>
        /// Created in Load() and set to null in ShutDown().
        /// </summary>
        protected SensorCableTitan mDevice;
        /// <summary>
        /// Scale factor and offset of the active calibration field, read when a measurement is
        /// configured.
        /// </summary>
        private float mScaleFactor = 1;
        private float mOffset = 0;
        /// <summary>
        /// Set by products that report the linearized temperature in Kelvin instead of Celsius.
        /// </summary>
        protected bool mTemperatureInKelvin = false;
        #endregion

        #region Constructors

        public ScLiquiFlowSensorProduct(IComHwShdlc aComHw, ComProtocolConfigShdlc aComProtocolConfig)
            : base(aComHw, aComProtocolConfig)
        {
        }
        #endregion

        #region SensorProduct functions

        public override void Load()
        {
            mDevice = new SensorCableTitan(ShdlcComHardware.GetShdlcConnection(), ShdlcComProtocolConfig.DeviceAddress);

            // Stops a measurement still running on the cable, for example from an earlier session.
            UInt16 lInterval;
            if (mDevice.IsContinuousMeasurementEnabled(out lInterval))
            {
                mDevice.StopContinuousMeasurement();
            }

            _PossibleMeasurements.Clear();
            _PossibleMeasurements.Add(new ScLiquiFlowProdMeasType(ScLiquiFlowProdMeasureID.FlowMeasLin));
            _PossibleMeasurements.Add(new ScLiquiFlowProdMeasType(ScLiquiFlowProdMeasureID.FlowMeasTickRaw));
            _PossibleMeasurements.Add(new ScLiquiFlowProdMeasType(ScLiquiFlowProdMeasureID.TempMeasLinCelsius));
            _PossibleMeasurements.Add(new ScLiquiFlowProdMeasType(ScLiquiFlowProdMeasureID.TempMeasTickRaw));
            _MeasurementChannel = new ProdMeasType[1];
            _MeasurementChannel[0] = new ScLiquiFlowProdMeasType(ScLiquiFlowProdMeasureID.FlowMeasLin);
        }


        public override void ShutDown()
        {
            if (MeasureThreadRunning)
            {
                StopMeasureThread();
            }

            mDevice?.Dispose();   // null when Load failed before the device was built
            mDevice = null;
        }


        /// <summary>
        /// Tells which quantity a measurement reads and whether it is linearized.
        /// </summary>
        protected virtual void GetMeasurementKind(ProdMeasType aMeasurement, out MeasureType aMeasureType, out bool aLinearized)
        {
            switch (((ScLiquiFlowProdMeasType)aMeasurement).ID)
            {
                case ScLiquiFlowProdMeasureID.FlowMeasLin: aMeasureType = MeasureType.Flow; aLinearized = true; break;
                case ScLiquiFlowProdMeasureID.FlowMeasTickRaw: aMeasureType = MeasureType.Flow; aLinearized = false; break;
                case ScLiquiFlowProdMeasureID.TempMeasLinCelsius: aMeasureType = MeasureType.Temperature; aLinearized = true; break;
                case ScLiquiFlowProdMeasureID.TempMeasTickRaw: aMeasureType = MeasureType.Temperature; aLinearized = false; break;
                default: throw new Exception("ScLiquiFlowSensorProduct.GetMeasurementKind: unknown ScLiquiFlowProdMeasureID enum.");
            }
        }


        public override AppLayerError.Type GetMeasureInfo(int aChannel, out MeasureInfo aMeasureInfo)
        {
            if ((aChannel < 0) || (aChannel >= _MeasurementChannel.Length))
            {
                throw new Exception("ScLiquiFlowSensorProduct.GetMeasureInfo: channel number is out of range.");
            }
            if (_MeasurementChannel[aChannel] == null)
            {
                throw new Exception("ScLiquiFlowSensorProduct.GetMeasureInfo: the measurement channel is not enabled.");
            }
            return GetMeasureInfo(_MeasurementChannel[aChannel], out aMeasureInfo);
        }


        public override AppLayerError.Type GetMeasureInfo(ProdMeasType aMeasurement, out MeasureInfo aMeasureInfo)
        {
            if (_PossibleMeasurements.Find(aMeasurement.IsEqual) == null)
            {
                throw new Exception("ScLiquiFlowSensorProduct.GetMeasureInfo: unknown measurement '" + aMeasurement + "'.");
            }
            MeasureType lType;
            bool lLinearized;
            GetMeasurementKind(aMeasurement, out lType, out lLinearized);

            if (!lLinearized)
            {
                aMeasureInfo = new MeasureInfoTick();
                aMeasureInfo.ProdMeasType = aMeasurement;
                ((MeasureInfoTick)aMeasureInfo).MinVal = (int)UInt16.MinValue;
                ((MeasureInfoTick)aMeasureInfo).MaxVal = (int)UInt16.MaxValue;
                aMeasureInfo.UnitCode = new UnitCode(Prefix.PrefixEnum.one, Unit.UnitEnum.tick, TimeBase.TimeBaseEnum.none);
            }
            else if (lType == MeasureType.Flow)
            {
                // The signed 16-bit range mapped through the offset and scale factor of the
                // active calibration field, in the flow unit stored there.
                float lScaleFactor = mDevice.ScaleFactor;
                float lOffset = mDevice.Offset;
                aMeasureInfo = new MeasureInfoLin();
                aMeasureInfo.ProdMeasType = aMeasurement;
                ((MeasureInfoLin)aMeasureInfo).MinVal = (Int16.MinValue - lOffset) / lScaleFactor;
                ((MeasureInfoLin)aMeasureInfo).MaxVal = (Int16.MaxValue - lOffset) / lScaleFactor;
                aMeasureInfo.UnitCode = new UnitCode(mDevice.FlowUnitCode);
            }
            else
            {
                aMeasureInfo = new MeasureInfoLin();
                aMeasureInfo.ProdMeasType = aMeasurement;
                ((MeasureInfoLin)aMeasureInfo).MinVal = mTemperatureInKelvin ? 253.15f : -20.0f;
                ((MeasureInfoLin)aMeasureInfo).MaxVal = mTemperatureInKelvin ? 353.15f : 80.0f;
                aMeasureInfo.UnitCode = new UnitCode(Prefix.PrefixEnum.one, mTemperatureInKelvin ? Unit.UnitEnum.degreeK : Unit.UnitEnum.degreeC, TimeBase.TimeBaseEnum.none);
            }
            return AppLayerError.Type.NoError;
        }


        /// <summary>
        /// A single measurement of the channel, in the same form as the measurement thread gives.
        /// </summary>
        public override AppLayerError.Type Measure(int aChannel, out MeasValue aMeasValue)
        {
            if ((aChannel < 0) || (aChannel >= _MeasurementChannel.Length))
            {
                throw new Exception("ScLiquiFlowSensorProduct.Measure: the measure channel number (" + aChannel.ToString() + ") is out of range.");
            }
            if (_MeasurementChannel[aChannel] == null)
            {
                throw new Exception("ScLiquiFlowSensorProduct.Measure: the measure channel #" + aChannel.ToString() + " is disabled.");
            }
            ConfigureMeasurement(_MeasurementChannel[aChannel]);
            mDevice.StartSingleMeasurement();
            aMeasValue = ToMeasValue(_MeasurementChannel[aChannel], mDevice.GetSingleMeasurementUnsigned(1000));
            return AppLayerError.Type.NoError;
        }


        /// <summary>
        /// Flow has 9 to 16 bit, temperature 6 to 13 bit, as on the I2C Titan products.
        /// </summary>
        public override List<int> GetPossibleResolutions(ProdMeasType aMeasureType)
        {
            if (_PossibleMeasurements.Find(aMeasureType.IsEqual) == null)
            {
                throw new Exception("ScLiquiFlowSensorProduct.GetPossibleResolutions: unknown measurement type '" + aMeasureType + "'.");
            }
            MeasureType lType;
            bool lLinearized;
            GetMeasurementKind(aMeasureType, out lType, out lLinearized);
            int lLowest = (lType == MeasureType.Flow) ? 9 : 6;
            List<int> lResolutions = new List<int>();
            for (int lResolution = lLowest; lResolution <= lLowest + 7; lResolution++)
            {
                lResolutions.Add(lResolution);
            }
            return lResolutions;
        }


        /// <summary>
        /// The cable keeps one resolution in bit for the sensor.
        /// </summary>
        public override AppLayerError.Type GetResolution(ProdMeasType aMeasureType, out int aResolution)
        {
            aResolution = mDevice.Resolution;
            return AppLayerError.Type.NoError;
        }


        public override AppLayerError.Type SetResolution(ProdMeasType aMeasureType, int aResolution)
        {
            if (!GetPossibleResolutions(aMeasureType).Contains(aResolution))
            {
                throw new Exception("ScLiquiFlowSensorProduct.SetResolution: resolution of " + aResolution.ToString() + "bit is not possible with the measurement '" + aMeasureType + "'.");
            }
            mDevice.Resolution = (byte)aResolution;
            return AppLayerError.Type.NoError;
        }


        public override AppLayerError.Type GetProductSerial(out ulong aSerial)
        {
            aSerial = mDevice.SensorSerialNumber;
            return AppLayerError.Type.NoError;
        }


        public override AppLayerError.Type GetProductArticleCode(out String aArticleCode)
        {
            aArticleCode = mDevice.SensorItemNumber;
            return AppLayerError.Type.NoError;
        }

        #endregion

        #region Product specific functions

        /// <summary>
        /// Shows an error in a message box, as the measurement threads of the products do.
        /// </summary>
        public static void ShowErrorMessage(Exception aException)
        {
            MessageBox.Show("Error: " + aException.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }


        public String GetSensorCableVersion()
        {
            DeviceVersion lVersion = mDevice.Version;
            if (lVersion.FwDebugState == true)
                return lVersion.FwMajor.ToString() + "." + lVersion.FwMinor.ToString() + " (Debug State)";
            else
                return lVersion.FwMajor.ToString() + "." + lVersion.FwMinor.ToString();
        }


        public int GetSensorI2cAddress()
        {
            return mDevice.SensorAddress;
        }


        /// <summary>
        /// Scale factor for the measurement on channel 0: the flow scale factor of the active
        /// calibration field for linearized flow, 10 for linearized temperature (0.1 degree steps)
        /// and 1 for raw ticks.
        /// </summary>
        public int GetScaleFactor()
        {
            MeasureType lType;
            bool lLinearized;
            GetMeasurementKind(_MeasurementChannel[0], out lType, out lLinearized);
            if (!lLinearized)
                return 1;
            if (lType == MeasureType.Temperature)
                return 10;
            return mDevice.ScaleFactor;
        }


        public int GetActiveCalibrationField()
        {
            return mDevice.CalibField;
        }


        public void SetActiveCalibrationField(int aCalibrationField)
        {
            mDevice.CalibField = (byte)aCalibrationField;
        }


        /// <summary>
        /// The chip has five calibration fields, 0 to 4.
        /// </summary>
        public int[] GetAvailableCalibrationFields()
        {
            return new int[] { 0, 1, 2, 3, 4 };
        }


        /// <summary>
        /// Soft reset of the sensor, so it starts again with the default registers from its
        /// EEPROM.
        /// </summary>
        public void ResetSensor()
        {
            mDevice.SensorSoftReset();
        }


        /// <summary>
        /// Flow resolution from the default advanced user register (bits 9 to 11 count from 9
        /// bit). Raw and linearized flow share this field.
        /// </summary>
        public int GetDefaultResolution(bool aLinearized)
        {
            return ((mDevice.ReadDefaultRegister(TitanRegister.AdvUserRegister) & 0x0E00) >> 9) + 9;
        }


        /// <summary>
        /// Sensor cable object
        /// </summary>
        public SensorCableTitan SensorCable
        {
            get
            {
                return mDevice;
            }
        }
        #endregion

        #region Measure thread

        protected override void MeasureThread(object aMeasureThreadData)
        {
            RunContinuousMeasurement(mDevice, ConfigureMeasurement, ToMeasValue);
        }
        #endregion

        // --- Private functions ---

        /// <summary>
        /// Stops a running measurement and sets the cable up for the given one; also reads the
        /// scale factor and offset the conversion needs.
        /// </summary>
        private void ConfigureMeasurement(ProdMeasType aMeasurement)
        {
            MeasureType lType;
            bool lLinearized;
            GetMeasurementKind(aMeasurement, out lType, out lLinearized);

            UInt16 lInterval;
            if (mDevice.IsContinuousMeasurementEnabled(out lInterval))
            {
                mDevice.StopContinuousMeasurement();
            }
            mDevice.ClearBuffer();
            mDevice.MeasurementType = lType;
            mDevice.Linearization = lLinearized;
            if (lLinearized && lType == MeasureType.Flow)
            {
                mScaleFactor = mDevice.ScaleFactor;
                mOffset = mDevice.Offset;
            }
        }


        /// <summary>
        /// Raw values are ticks; linearized values are signed 16-bit numbers.
        /// </summary>
        private MeasValue ToMeasValue(ProdMeasType aMeasurement, UInt16 aRawValue)
        {
            MeasureType lType;
            bool lLinearized;
            GetMeasurementKind(aMeasurement, out lType, out lLinearized);
            if (!lLinearized)
            {
                return new MeasValTick(aRawValue);
            }
            if (lType == MeasureType.Flow)
            {
                return new MeasValLin(((Int16)aRawValue - mOffset) / mScaleFactor);
            }
            return new MeasValLin((Int16)aRawValue / 10.0f + (mTemperatureInKelvin ? 273.15f : 0f));
        }
    }
}
