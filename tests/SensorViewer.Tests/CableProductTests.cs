using System;
using System.Collections.Generic;
using System.Threading;
using Xunit;

namespace SensorViewer.Tests
{
    // Job G3 through AppLayerManager over the SHDLC stand-ins: the cable at address 0 with the sensor
    // chosen by SHDLC_SIM_SENSOR, the gas-meter board at address 1.
    public class CableProductTests
    {
        // Each product loads and its measurement thread delivers its first measurement in the range
        // the simulated sensor gives: 10 ml/min liquid, 12 sl/min gas, 25 Pa; the SF06 and SDP
        // products report raw ticks (user scale factor 1: 500 per ml/min, 60 per Pa).
        [Theory]
        [InlineData(AppProductType.LiquidFlowSensor_SF04, "sf04", 0, 8.0, 12.0)]
        [InlineData(AppProductType.LiquidFlowSensor_SF06, "sf06", 0, 4000.0, 6000.0)]
        [InlineData(AppProductType.DP_Sensors_SDP3x_SDP8x, "sdp3x", 0, 1200.0, 1800.0)]
        [InlineData(AppProductType.GasmeterReferenceDesign, "sf06", 1, 9.0, 15.0)]
        [InlineData(AppProductType.Atlas, "sf05", 0, 9.0, 15.0)]
        [InlineData(AppProductType.Titan, "sf04", 0, 8.0, 12.0)]
        public void G3_ProductLoadsAndMeasures(AppProductType aProduct, string aSensor, int aAddress, double aMin, double aMax)
        {
            Environment.SetEnvironmentVariable("SHDLC_SIM_SENSOR", aSensor);
            Environment.SetEnvironmentVariable("SHDLC_SIM_BUS", null);
            var manager = new AppLayerManager();
            try
            {
                manager.LoadSystem(AppComHwType.SensorCable, new ComHwConfigShdlc("COM7, 115200"), aProduct, new ComProtocolConfigShdlc(aAddress));
                SensorProduct product = manager.SensorProduct;
                product.SelectMeasurement(0, product.GetPossibleMeasurements()[0]);
                var values = new List<double>();
                product._NewMeasureDataEvent += (sender, data) =>
                {
                    lock (values)
                        for (int i = 0; i < data.NoOfEntries; i++)
                            values.Add(data.GetMeasureSample(i, 0).GetDoubleValue());
                };
                product.RunMeasureThread(new MeasureThreadData());
                Thread.Sleep(1500);
                product.StopMeasureThread();

                Assert.NotEmpty(values);
                Assert.All(values, v => Assert.InRange(v, aMin, aMax));
            }
            finally
            {
                manager.ShutDownSystem();
            }
        }

        // In Relative mode the gas meter's time stamps come from the board's volume counter (100 us
        // units): consecutive samples lie whole measure intervals apart.
        [Fact]
        public void G3_GasMeterRelativeTimeFollowsTheMeasureInterval()
        {
            Environment.SetEnvironmentVariable("SHDLC_SIM_SENSOR", "sf06");
            Environment.SetEnvironmentVariable("SHDLC_SIM_BUS", null);
            var manager = new AppLayerManager();
            try
            {
                manager.LoadSystem(AppComHwType.SensorCable, new ComHwConfigShdlc("COM7, 115200"),
                    AppProductType.GasmeterReferenceDesign, new ComProtocolConfigShdlc(1));
                var product = (ShdlcGasMeterRefDesignProduct)manager.SensorProduct;
                product.QuickMeasureIntervalMs = 200;
                product.TimeStampFormat = TimeInfoFormat.Relative;
                product.SelectMeasurement(0, product.GetPossibleMeasurements()[0]);
                var stamps = new List<DateTime>();
                product._NewMeasureDataEvent += (sender, data) =>
                {
                    lock (stamps)
                        for (int i = 0; i < data.NoOfEntries; i++)
                            stamps.Add(data.GetTimeStamp(i));
                };
                product.RunMeasureThread(new MeasureThreadData());
                Thread.Sleep(1200);
                product.StopMeasureThread();

                Assert.True(stamps.Count >= 3);
                for (int i = 1; i < stamps.Count; i++)
                    Assert.InRange((stamps[i] - stamps[i - 1]).TotalSeconds, 0.199, 0.601);
            }
            finally
            {
                manager.ShutDownSystem();
            }
        }

        // A port where no device answers: LoadSystem fails with the driver's reason, nothing counts
        // as loaded, and the port is closed again.
        [Fact]
        public void G3_PortWithoutDeviceIsReported()
        {
            Environment.SetEnvironmentVariable("SHDLC_SIM_BUS", "none");
            var manager = new AppLayerManager();
            try
            {
                var ex = Assert.ThrowsAny<Exception>(() => manager.LoadSystem(AppComHwType.SensorCable,
                    new ComHwConfigShdlc("COM7, 115200"), AppProductType.LiquidFlowSensor_SF06, new ComProtocolConfigShdlc(0)));
                Assert.Contains("No response", ex.Message);
                Assert.False(manager.SystemLoaded);
            }
            finally
            {
                manager.ShutDownSystem();
                Environment.SetEnvironmentVariable("SHDLC_SIM_BUS", null);
            }
        }
    }
}
