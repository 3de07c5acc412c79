using System;

namespace SensorViewer
{
    /// <summary>
    /// Class to control the on chip ADC of the MUB based sensors, which are controlled by a ADS1100 ADC
    /// element.
    /// </summary>
    public class AdcAds1100 : Sensor
    {
        #region Interface
        /// <summary>
        /// The constructor only stores the transport; nothing is sent to the device until
        /// ConfigureAdc() or MeasureNormalized() is called.
        /// </summary>
        public AdcAds1100(IComHwI2c aComHw)
        {
            I2cComHw = aComHw;
        }

        public IComHwI2c I2cComHw { get; set; }

        //######################################################################
        /***********************************************************************
        *
        * ADC Configuration
        *
        ***********************************************************************/
        /// <summary>
        /// Settings used to determine what are the suitable conversion value settings, if they have any effect.
        /// 
        /// Enumeration order and binary values are chosen so that they can be or-ed together with the 
        /// configuration register to represent the current configuration (according to the ADS1100 
        /// datasheet).
        /// </summary>
        public enum DataRate { DR_128SPS = 0, DR_32SPS, DR_16SPS, DR_8SPS };

        public enum GainSetting { GS_1 = 0, GS_2 = 1, GS_4 = 2, GS_8 = 3 };   

        private GainSetting _GainSetting;
        private DataRate _DataRate = DataRate.DR_8SPS;

        /// <summary>
        /// Write to the ADC's configuration register.
        /// </summary>
        /// <param name="aDataRate"></param>
        /// <param name="aGainSetting"></param>
        public void ConfigureAdc(DataRate aDataRate, GainSetting aGainSetting)
        {
            /// Save new ADC settings for normalization when reading the measurement from the ADC.
            _DataRate = aDataRate;
            _GainSetting = aGainSetting;

            /// Generate the binary equalient data rate and gain setting,
            /// as this is the format of the ADS1100 configuration register.
            /// Generate I2C frame and send to ADS.
            ComData comData = new ComData();
            // The slave address is fixed at 0x48, and the frame carries no register pointer, so
            // the single byte written always lands in the configuration register.
            ComProtocolConfigI2c comProtConfigI2c = new ComProtocolConfigI2c(null, false, 0x48, 0);
            // The data rate goes into bits 3..2 and the gain into bits 1..0. For example, DR_16SPS
            // (2) with GS_4 (2) gives (2 << 2) | 2 = 0x0A.
            comData.Data.Add(Convert.ToByte((int)aDataRate << 2 | (int)aGainSetting));
            if (AppLayerError.Type.NoError != I2cComHw.TransmitFrame(comProtConfigI2c, comData))
            {
                throw new Exception("AdcAds1100.ConfigureAdc: error while writing to ADS1100 Coniguration Register.");
            }
        }

        //######################################################################
        /***********************************************************************
        *
        * ADC Normalized Measurement
        *
        ***********************************************************************/
        /// <summary>
        /// Read a single measurement in signed 16bit (2's complement) format and normalize
        /// it accoring to the data rate and gain setting, which must be set correct in the 
        /// configuration register (which has to be done in advance, see ConfigureAdc()).
        /// </summary>
        /// <returns>Normalized (from -1 to +1) measurement value.</returns>
        public float MeasureNormalized()
        {
            // The full-scale value is stored negative. With the negation in the return statement,
            // a raw reading of -32768 at 8 SPS and gain 1 maps to exactly +1.
            float maxMeasVal = 0;

            /// Setup normalization according to data rate.
            switch (_DataRate)
            {
                // This is the default rate, because _DataRate starts as DR_8SPS. Normalization
                // follows the last values passed to ConfigureAdc(), not what the chip actually
                // holds.
                case DataRate.DR_8SPS:
                    /// From datasheet: "The conversion result is a 16-bit signed binary number
                    /// with possible values ranging from -32768 to +32767."
                    maxMeasVal = -32768;
                    break;
                case DataRate.DR_16SPS:
                    /// From datasheet: "The conversion result is a 15-bit signed binary number
                    /// with possible values ranging between -16384 and +16383."
                    maxMeasVal = -16384;
                    break;
                case DataRate.DR_32SPS:
                    /// From datasheet: "The conversion result is a 14-bit signed binary number
                    /// with possible values ranging between -8192 and +8191."
                    maxMeasVal = -8192;
                    break;
                case DataRate.DR_128SPS:
                    /// From datasheet: "The conversion result is a 12-bit signed binary number
                    /// with possible values ranging between -2048 and +2047."
                    maxMeasVal = -2048;
                    break;
                default:
                    throw new Exception("AdcAds1100.MeasureNormalized: unknown data rate enum value.");
            }

            /// Setup normalization according to gain setting.
            float gainFactor = 1;
            switch (_GainSetting)
            {
                // _GainSetting defaults to GS_1 because it is an enum field left at zero, so a
                // measurement taken before ConfigureAdc() is scaled with gain 1.
                case GainSetting.GS_1:
                    gainFactor = 1;
                    break;
                case GainSetting.GS_2:
                    gainFactor = 2;
                    break;
                case GainSetting.GS_4:
                    gainFactor = 4;
                    break;
                case GainSetting.GS_8:
                    gainFactor = 8;
                    break;
                default:
                    throw new Exception("AdcAds1100.MeasureNormalized: unknown gain setting enum value.");
            }

            ComData comData;
            // A plain read of 2 bytes with no pointer returns the conversion result. The
            // configuration byte is not requested, so only Data[0] and Data[1] are used.
            ComProtocolConfigI2c comProtConfigI2c = new ComProtocolConfigI2c(null, false, 0x48, 0);

            /// Read data from measurement register.
            if (AppLayerError.Type.NoError != I2cComHw.ReceiveFrame(comProtConfigI2c, 2, out comData))
            {
                throw new Exception("AdcAds1100.MeasureNormalized: error while reading from ADS1100.");
            }
            /// The ADS data is in 2's complement signed 16bit format, so generate a signed 16bit value.
            float measurement = BitConverter.ToInt16(new byte[] { comData.Data[1], comData.Data[0] }, 0);

            /// return negative measurement normalized according to the gain and maximum possible measurement value.
            return -1 * measurement / (maxMeasVal * gainFactor);
        }

        #endregion
    }
}
