using System;
using System.Collections.Generic;
using System.Threading;
using Xunit;

namespace SensorViewer.Tests
{
    // G2/A1: each product over the USB stick (stubs/iowkit plays the stick and the sensor that
    // IOWKIT_SENSOR names) loads with its protocol settings and measures once and in its thread.
    public class StickProductTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test and disposes it afterwards, so clearing the
        /// variable here keeps one test's sensor choice from leaking into the next.
        /// </summary>
        public void Dispose()
        {
            Environment.SetEnvironmentVariable("IOWKIT_SENSOR", null);
        }

        /// <summary>
        /// The two numbers bound, inclusively, both the single measurement and every threaded
        /// sample, in the unit noted beside a row.
        /// </summary>
        [Theory]
        [InlineData("Sht1x7x", 18, 28)]
        [InlineData("Sht2x", 18, 28)]
        [InlineData("Sht3x", 18, 28)]
        [InlineData("Shtc1", 18, 28)]
        [InlineData("Sts21", 18, 28)]
        [InlineData("Stsc1", 18, 28)]
        [InlineData("Sts3x", 18, 28)]
        [InlineData("LiquidFlowSensor_SF04", 30, 70)]   // ul/min
        [InlineData("Atlas", 5, 15)]                     // slm
        [InlineData("Sfm4100Series", 3, 7)]              // slm
        [InlineData("Sdp600Series", 5, 15)]              // Pa
        [InlineData("AdcAds1100", 0.5, 1.2)]             // V
        [InlineData("CO2SensorModule", 300, 600)]        // ppm
        [InlineData("Ariel", 15, 35)]                    // Pa
        public void ProductLoadsAndMeasuresOverTheStick(string aSensor, double aLow, double aHigh)
        {
            Environment.SetEnvironmentVariable("IOWKIT_SENSOR", aSensor);
            var manager = new AppLayerManager();
            IComHw stick = null;
            SensorProduct product;
            // Ariel bypasses LoadSystem, so the test opens the I2C stick itself and must close it;
            // stick stays null on the other path, and finally uses that to pick the shutdown.
            if (aSensor == "Ariel")
            {
                stick = new ComHwIoWarrior(new ComHwConfigIoWarrior(ComHwConfigIoWarrior.IoWarriorInterfaceType.I2C));
                stick.OpenConnection();
                product = new ArielProduct((IComHwI2c)stick, new ComProtocolConfigI2c(new CrcCalculatorAriel(), true, 0x40, 1000));
                product.Load();
            }
            else
            {
                var type = (AppProductType)Enum.Parse(typeof(AppProductType), aSensor);
                manager.LoadSystem(AppComHwType.IoWarrior, SensorViewerGUI.MainForm.GetStickComHwConfig(type), type, SensorViewerGUI.MainForm.GetStickComProtocolConfig(type));
                product = manager.SensorProduct;
            }
            try
            {
                MeasValue value;
                Assert.Equal(AppLayerError.Type.NoError, product.Measure(0, out value));
                Assert.InRange(value.GetDoubleValue(), aLow, aHigh);

                var samples = new List<MeasSample>();
                // An event can carry several entries, and each entry's sample is copied under the
                // lock because the polling loop below reads the same list.
                product._NewMeasureDataEvent += (sender, data) =>
                {
                    lock (samples)
                        for (int i = 0; i < data.NoOfEntries; i++)
                            samples.Add(data.GetMeasureSample(i, 0));
                };
                product.MeasureThreadLoopDelayMs = 100;
                product.RunMeasureThread(new MeasureThreadData());
                // Waits at most 100 × 50 ms = 5 s and leaves as soon as the first sample arrives.
                for (int i = 0; i < 100 && samples.Count == 0; i++)
                    Thread.Sleep(50);
                product.StopMeasureThread();
                Assert.NotEmpty(samples);
                foreach (var sample in samples)
                {
                    Assert.Equal(AppLayerError.Type.NoError, sample.Error);
                    Assert.InRange(sample.GetDoubleValue(), aLow, aHigh);
                }
            }
            finally
            {
                // A null stick means the manager loaded the system and owns the connection;
                // otherwise the product is shut down before its stick is closed.
                if (stick == null)
                {
                    manager.ShutDownSystem();
                }
                else
                {
                    product.ShutDown();
                    stick.CloseConnection();
                }
            }
        }

        // A Stop that comes while Run still lets the GUI prepare keeps the thread from starting.
        [Fact]
        public void StopWhileRunStartsKeepsTheThreadStopped()
        {
            Environment.SetEnvironmentVariable("IOWKIT_SENSOR", "Sht3x");
            var manager = new AppLayerManager();
            manager.LoadSystem(AppComHwType.IoWarrior, SensorViewerGUI.MainForm.GetStickComHwConfig(AppProductType.Sht3x), AppProductType.Sht3x, SensorViewerGUI.MainForm.GetStickComProtocolConfig(AppProductType.Sht3x));
            try
            {
                // Stopping from this event happens before the thread begins, so after the 200 ms
                // wait the thread must not be running.
                manager.SensorProduct._BeforeMeasureThreadStartedEvent += sender => manager.SensorProduct.StopMeasureThread();
                manager.SensorProduct.RunMeasureThread(new MeasureThreadData());
                Thread.Sleep(200);
                Assert.False(manager.SensorProduct.MeasureThreadRunning);
            }
            finally
            {
                manager.ShutDownSystem();
            }
        }

        [Fact]
        public void LoadingWithoutStickSaysSo()
        {
            Environment.SetEnvironmentVariable("IOWKIT_SENSOR", "NoStick");
            var ex = Assert.Throws<Exception>(() => new AppLayerManager().LoadSystem(AppComHwType.IoWarrior,
                SensorViewerGUI.MainForm.GetStickComHwConfig(AppProductType.Sht3x), AppProductType.Sht3x, SensorViewerGUI.MainForm.GetStickComProtocolConfig(AppProductType.Sht3x)));
            Assert.Contains("Could not connect to USB stick", ex.Message);
        }
    }
}
