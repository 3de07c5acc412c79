using System;
using System.Linq;
using System.Threading;
using Melmevan.SHDLC;
using Melmevan.SHDLC.GasmeterRefDesign;
using Melmevan.SHDLC.SensorCable;
using Xunit;

namespace SensorViewer.Tests
{
    // Jobs A2-A4 through 008, 007 and 003 over the SHDLC stand-ins: the sensor cable at address 0
    // (sensor chosen by SHDLC_SIM_SENSOR), the gas-meter board at address 1.
    public class ShdlcTests
    {
        private static ShdlcConnection OpenPort(string aPort, string aSensor)
        {
            Environment.SetEnvironmentVariable("SHDLC_SIM_SENSOR", aSensor);
            Environment.SetEnvironmentVariable("SHDLC_SIM_BUS", null);
            var connection = new ShdlcConnection();
            connection.Open(aPort + ", 115200");
            return connection;
        }

        // A2: the scan lists the devices that answer, and their identity reads back.
        [Fact]
        public void A2_ScanFindsCableAndGasMeterAndReadsTheirIdentity()
        {
            var connection = OpenPort("COM21", "sf06");
            try
            {
                var found = connection.ScanForDevices(0, 3, 50, false);
                Assert.Equal(new byte[] { 0, 1 }, found.Select(d => d.DeviceAddress));

                var cable = new ShdlcDevice(connection, 0);
                Assert.Equal(ProductType.SensorCableHwV2, cable.ProductType);
                Assert.Equal(found[0].SerialNumber, cable.SerialNumber);
                Assert.True(cable.IsFirmwareOnDeviceNewerThan(1, 5));
                // nobody answers at address 2
                Assert.Throws<ShdlcException>(() => new ShdlcDevice(connection, 2).SerialNumber);
            }
            finally
            {
                connection.ClosePort();
            }
        }

        // A3: a continuous measurement fills the cable's buffer with rows of three channels.
        [Fact]
        public void A3_ErisContinuousMeasurementFillsTheInterlacedBuffer()
        {
            var connection = OpenPort("COM22", "sf06");
            try
            {
                var eris = new SensorCableEris(connection, 0);
                eris.SensorAddress = eris.ScanI2cAddress(I2cScanMode.Range8To119)[0];
                eris.StartContMeasurementWithCommand(10, 0);
                Thread.Sleep(200);
                uint lost;
                ushort remaining, channels;
                short[] values = eris.GetInterlacedBufferSigned(out lost, out remaining, out channels);
                eris.StopContinuousMeasurement();

                Assert.Equal(3, channels);
                Assert.True(values.Length >= 3 * 5 && values.Length % 3 == 0);
                double flow = Enumerable.Range(0, values.Length / 3).Average(row => values[3 * row]) / eris.ScaleFactor;
                Assert.InRange(flow, 5.0, 15.0);   // ml/min
            }
            finally
            {
                connection.ClosePort();
            }
        }

        // A4: the volume advances once per measure interval by the flow's integral, and a
        // recognition runs at once when the cycle is set to 0.
        [Fact]
        public void A4_GasMeterVolumeAdvancesAndRecognitionRuns()
        {
            var connection = OpenPort("COM23", "sf06");
            try
            {
                var meter = new GasmeterDevice(connection, 1);
                meter.MeasureInterval = 100;
                Assert.Equal(100u, meter.MeasureInterval);

                ulong t1, t2;
                double v1, v2;
                meter.ReadVolume(out t1, out v1);
                Thread.Sleep(350);
                meter.ReadVolume(out t2, out v2);
                Assert.True(t2 > t1 && (t2 - t1) % 1000 == 0);          // 100 us units, one step per interval
                double slm = (v2 - v1) * 1000.0 / ((t2 - t1) / 600000.0);
                Assert.InRange(slm, 8.0, 16.0);

                ulong r1, r2;
                float k, cf, cff;
                byte lut;
                bool valid;
                meter.ReadGasRecognitionSignals(out r1, out k, out cf, out cff, out lut, out valid);
                meter.GasRecognitionCycle = 0;
                meter.ReadGasRecognitionSignals(out r2, out k, out cf, out cff, out lut, out valid);
                Assert.True(r2 > r1 && valid);
                Assert.Equal(GasmeterDevice.GasType.H_Gases, meter.CurrentGasType);
            }
            finally
            {
                connection.ClosePort();
            }
        }
    }
}
