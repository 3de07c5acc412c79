/*
 * Drives a CO2 sensor module over an I2C interface by sending short command frames through the
 * injected IComHwI2c and decoding the replies. Each read method transmits a two-byte command, then
 * receives a fixed-length reply and returns the first status that is not NoError, leaving its out
 * values at zero or empty on failure. The write methods transmit once and return that status. No
 * method here calls OpenConnection or CloseConnection.
 */
using System;
using System.Linq;
using System.Text;

namespace SensorViewer
{
    public class ZimbaCO2Sensor : Sensor
    {
       
        /// <summary>
        /// Stores both references without checks, so a null aComHw shows up as a
        /// NullReferenceException at the first command rather than here.
        /// </summary>
        public ZimbaCO2Sensor(IComHwI2c aComHw, ComProtocolConfigI2c aComProtocolConfig)
        {
            this.I2cComHw = aComHw;
            this.ComProtocolConfig = aComProtocolConfig;
        }

        /// <summary>
        /// Sends a two-byte command, then requests a 32-byte reply and turns all of it into the
        /// string; on a transmit or receive error it returns at once with aArticleCode still empty.
        /// </summary>
        public AppLayerError.Type ReadArticleCode(out string aArticleCode)
        {
            AppLayerError.Type err = AppLayerError.Type.NoError;
            ComData xTransmitData = new ComData();
            ComData xReceiveData = new ComData();
            aArticleCode = "";

            xTransmitData.Data.Add(0xD0);
            xTransmitData.Data.Add(0x25);
            err = I2cComHw.TransmitFrame(ComProtocolConfig, xTransmitData);
            if (err != AppLayerError.Type.NoError)
            {
                return err;
            }
            err = I2cComHw.ReceiveFrame(ComProtocolConfig, 32, out xReceiveData);
            if (err != AppLayerError.Type.NoError)
            {
                return err;
            }
            // Encoding.ASCII maps every received byte to one character, so zero padding stays in
            // the string as '\0' characters and any byte above 0x7F becomes '?'.
            aArticleCode = Encoding.ASCII.GetString(xReceiveData.Data.ToArray());
            return err;
        }

        /// <summary>
        /// Follows the same sequence and decoding as ReadArticleCode and differs only in the second
        /// command byte.
        /// </summary>
        public AppLayerError.Type ReadSerialNumber(out string aSerialNumber)
        {
            AppLayerError.Type err = AppLayerError.Type.NoError;
            ComData xTransmitData = new ComData();
            ComData xReceiveData = new ComData();
            aSerialNumber = "";

            xTransmitData.Data.Add(0xD0);
            xTransmitData.Data.Add(0x33);
            err = I2cComHw.TransmitFrame(ComProtocolConfig, xTransmitData);
            if (err != AppLayerError.Type.NoError)
            {
                return err;
            }
            err = I2cComHw.ReceiveFrame(ComProtocolConfig, 32, out xReceiveData);
            if (err != AppLayerError.Type.NoError)
            {
                return err;
            }

            aSerialNumber = Encoding.ASCII.GetString(xReceiveData.Data.ToArray());
            return err;
        }

        /// <summary>
        /// Requests 8 bytes but reads only the first three: byte 0 is the major number, byte 1 the
        /// minor number and byte 2 the debug flag, so a reply starting 03 01 00 yields 3, 1, false.
        /// </summary>
        public AppLayerError.Type ReadFwVersion(out int aFwMajor, out int aFwMinor, out bool aDebugState)
        {
            AppLayerError.Type err = AppLayerError.Type.NoError;
            ComData xTransmitData = new ComData();
            ComData xReceiveData = new ComData();
            aFwMajor = 0;
            aFwMinor = 0;
            aDebugState = false;

            xTransmitData.Data.Add(0xD1);
            xTransmitData.Data.Add(0x00);
            err = I2cComHw.TransmitFrame(ComProtocolConfig, xTransmitData);
            if (err != AppLayerError.Type.NoError)
            {
                return err;
            }
            err = I2cComHw.ReceiveFrame(ComProtocolConfig, 8, out xReceiveData);
            if (err != AppLayerError.Type.NoError)
            {
                return err;
            }
            aFwMajor = xReceiveData.Data[0];
            aFwMinor = xReceiveData.Data[1];
            // Any nonzero flag byte counts as debug, not only 1.
            if (xReceiveData.Data[2] == 0) { aDebugState = false; }
            else { aDebugState = true; }

            return err;
        }

        /// <summary>
        /// Writes a four-byte frame and reads no reply, so the transmit status is the whole result.
        /// </summary>
        public AppLayerError.Type StartContinuousMeasure()
        {
            ComData xTransmitData = new ComData();

            xTransmitData.Data.Add((byte)0x00);
            xTransmitData.Data.Add((byte)0x10);
            xTransmitData.Data.Add((byte)0x01);
            xTransmitData.Data.Add((byte)0x00);
            return I2cComHw.TransmitFrame(ComProtocolConfig, xTransmitData);
        }

        /// <summary>
        /// On any error the count stays 0, which the caller can tell apart from a real zero only by
        /// the returned code.
        /// </summary>
        public AppLayerError.Type DataReady(out int aNbrOfValidMeasuredValues)
        {
            AppLayerError.Type err = AppLayerError.Type.NoError;
            ComData xTransmitData = new ComData();
            ComData xReceiveData = new ComData();
            aNbrOfValidMeasuredValues = 0;

            xTransmitData.Data.Add(0x02);
            xTransmitData.Data.Add(0x02);
            err = I2cComHw.TransmitFrame(ComProtocolConfig, xTransmitData);
            if (err != AppLayerError.Type.NoError)
            {
                return err;
            }
            err = I2cComHw.ReceiveFrame(ComProtocolConfig, 2, out xReceiveData);
            if (err != AppLayerError.Type.NoError)
            {
                return err;
            }
            // The two reply bytes form a big-endian 16-bit count, so 0x01 0x2C gives 256 + 44 =
            // 300; the result always lies between 0 and 65535.
            aNbrOfValidMeasuredValues = (xReceiveData.Data[0] << 8) | xReceiveData.Data[1];
            return err;
        }

        /// <summary>
        /// Reads one 24-byte reply holding six 4-byte floats; all six outputs are zeroed first, so
        /// an error return leaves every one at 0.
        /// </summary>
        public AppLayerError.Type ReadMeasuredValue(out float aPressurePa, out float aTempC, out float aRelHumi, out float aCO2ConcentrationPpm,
                                                     out float aPeakCo2, out float aPeakRef)
        {
            AppLayerError.Type err = AppLayerError.Type.NoError;
            ComData xTransmitData = new ComData();
            ComData xReceiveData = new ComData();
            aPressurePa = 0.0f;
            aTempC = 0.0f;
            aRelHumi = 0.0f;
            aCO2ConcentrationPpm = 0.0f;
            aPeakCo2 = 0.0f;
            aPeakRef = 0.0f;

            xTransmitData.Data.Add(0x03);
            xTransmitData.Data.Add(0x00);
            err = I2cComHw.TransmitFrame(ComProtocolConfig, xTransmitData);
            if (err != AppLayerError.Type.NoError)
            {
                return err;
            }
            err = I2cComHw.ReceiveFrame(ComProtocolConfig, 24, out xReceiveData);
            if (err != AppLayerError.Type.NoError)
            {
                return err;
            }

            // Each float arrives most significant byte first, so its four bytes are reversed
            // before BitConverter.ToSingle, which gives the right value where
            // BitConverter.IsLittleEndian is true: 43 C8 00 00 becomes 400.0. The reply order is
            // CO2, temperature, humidity, pressure, peak CO2 and peak reference.
            byte[] floatData = new byte[] { xReceiveData.Data[3], xReceiveData.Data[2], xReceiveData.Data[1], xReceiveData.Data[0] };
            aCO2ConcentrationPpm = BitConverter.ToSingle(floatData, 0);
            floatData = new byte[] { xReceiveData.Data[7], xReceiveData.Data[6], xReceiveData.Data[5], xReceiveData.Data[4] };
            aTempC = BitConverter.ToSingle(floatData, 0);
            floatData = new byte[] { xReceiveData.Data[11], xReceiveData.Data[10], xReceiveData.Data[9], xReceiveData.Data[8] };
            aRelHumi = BitConverter.ToSingle(floatData, 0);
            floatData = new byte[] { xReceiveData.Data[15], xReceiveData.Data[14], xReceiveData.Data[13], xReceiveData.Data[12] };
            aPressurePa = BitConverter.ToSingle(floatData, 0);
            floatData = new byte[] { xReceiveData.Data[19], xReceiveData.Data[18], xReceiveData.Data[17], xReceiveData.Data[16] };
            aPeakCo2 = BitConverter.ToSingle(floatData, 0);
            floatData = new byte[] { xReceiveData.Data[23], xReceiveData.Data[22], xReceiveData.Data[21], xReceiveData.Data[20] };
            aPeakRef = BitConverter.ToSingle(floatData, 0);

            return err;
        }

        /// <summary>
        /// Sends a fixed two-byte command followed by the 16-bit value high byte first, so 300 goes
        /// out as 01 2C; no reply is read.
        /// </summary>
        public AppLayerError.Type SetSamplingTime(ushort xSamplingTimeS)
        {
            ComData xTransmitData = new ComData();

            xTransmitData.Data.Add((byte)0x46);
            xTransmitData.Data.Add((byte)0x00);
            xTransmitData.Data.Add((byte)((xSamplingTimeS & 0xFF00) >> 8));
            xTransmitData.Data.Add((byte)(xSamplingTimeS & 0x00FF));
            return I2cComHw.TransmitFrame(ComProtocolConfig, xTransmitData);
        }


        /// <summary>
        /// Public setters let the hardware or config be swapped between calls, and each command
        /// reads both properties when it runs.
        /// </summary>
        public IComHwI2c I2cComHw {get; set;}
        public ComProtocolConfigI2c ComProtocolConfig { get; set; }
    }
}
