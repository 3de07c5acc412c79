using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using Xunit;

namespace SensorViewer.Tests
{
    // Job A1 of 009 and the CSV log of G5, through 009's own classes.
    public class CoreTests
    {
        // An I2C link that acknowledges every frame and answers every read with 0x63 0x79, which
        // an STSC1 temperature reading turns into 23.00 °C.
        private class TemperatureLink : IComHwI2c
        {
            public void OpenConnection() { }
            public void CloseConnection() { }
            public AppLayerError.Type TransmitFrame(ComProtocolConfigI2c aConfig, ComData aData) { return AppLayerError.Type.NoError; }
            public AppLayerError.Type ReceiveFrame(ComProtocolConfigI2c aConfig, int aCount, out ComData aData)
            {
                aData = new ComData();
                for (int i = 0; i < aCount; i++) aData.Data.Add(i % 2 == 0 ? (byte)0x63 : (byte)0x79);
                return AppLayerError.Type.NoError;
            }
        }

        // A1: a hardware config of the wrong type is refused with LoadSystem's own message, and no
        // system counts as loaded.
        [Fact]
        public void A1_LoadSystemRefusesConfigOfWrongType()
        {
            var manager = new AppLayerManager();
            var ex = Assert.Throws<Exception>(() => manager.LoadSystem(AppComHwType.IoWarrior, new ComHwConfigShdlc("COM1, 115200"),
                AppProductType.Sht3x, new ComProtocolConfigI2c(new CrcCalculatorTaifun(), false, 0x44, 1000)));
            Assert.Equal("AppLayerManager.LoadSystem: incompatible ComHwConfig type.", ex.Message);
            Assert.False(manager.SystemLoaded);
        }

        // G5: a logged run gives the header lines, the column line with the unit, and one row per
        // sample; in Relative mode the time counts from the first sample, not from year 1.
        [Fact]
        public void G5_DataLoggerWritesHeaderAndRelativeRows()
        {
            string path = Path.Combine(Path.GetTempPath(), "core-" + Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllText(path, "");
            var product = new Stsc1Product(new TemperatureLink(), new ComProtocolConfigI2c(new CrcCalculatorTaifun(), false, 0x70, 1000));
            product.Load();
            product.MeasureThreadLoopDelayMs = 20;
            product.TimeStampFormat = TimeInfoFormat.Relative;
            var logger = new DataLogger(product);
            logger.LogFileHeader = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("Sensor", "STSC1") };
            logger.OpenLogFile(path);
            logger.EnableLogging();
            product.RunMeasureThread(new MeasureThreadData());
            Thread.Sleep(500);
            product.StopMeasureThread();
            logger.DisableLogging();
            logger.CloseLogFile();
            string[] lines = File.ReadAllLines(path);
            File.Delete(path);

            string sep = "\"" + CultureInfo.CurrentCulture.TextInfo.ListSeparator + "\"";
            Assert.Equal("\"Sensor" + sep + "STSC1\"", lines[0]);
            Assert.Equal("\"Sample #" + sep + "Relative Time[s]" + sep + "Temperature [deg C]\"", lines[1]);
            Assert.True(lines.Length > 3);
            for (int i = 2; i < lines.Length; i++)
            {
                string[] fields = lines[i].Trim('"').Split(new[] { sep }, StringSplitOptions.None);
                Assert.Equal((i - 2).ToString(), fields[0]);
                Assert.InRange(double.Parse(fields[1], CultureInfo.CurrentCulture), 0.0, 5.0);
                Assert.Equal(23.0f.ToString("F2"), fields[2]);
            }
        }
    }
}
