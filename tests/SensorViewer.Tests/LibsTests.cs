/*
 * Tests the shared libraries through their public calls: an INI config store with includes and
 * typed getters, Intel HEX parsing, a CRC and flow-unit conversion, two's-complement conversion,
 * array extension methods, argument checks, and a driver base class with digital I/O wrappers run
 * against test doubles. xUnit makes a new instance for each test and disposes it afterwards, so
 * each test gets its own temporary directory, which Write fills and Dispose removes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DeviceDriverRoles;
using Melmevan.Calc;
using Melmevan.ExtensionMethods;
using Melmevan.FileIO;
using Melmevan.Validation;
using Xunit;

namespace SensorViewer.Tests
{
    // Jobs A5-A9 of the base parts 001, 002, 004, 005, 006, then rules they rest on.
    public class LibsTests : IDisposable
    {
        /// <summary>
        /// The GUID in the name keeps this directory apart from those of every other test and run.
        /// </summary>
        private readonly DirectoryInfo _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "libs-" + Guid.NewGuid().ToString("N")));

        public void Dispose()
        {
            // The recursive flag also deletes the written files; without it Delete throws on a
            // non-empty directory.
            _dir.Delete(true);
        }

        /// <summary>
        /// Overwrites any file of the same name and returns its full path, which the HEX test hands
        /// straight to the parser.
        /// </summary>
        private string Write(string name, string text)
        {
            var path = Path.Combine(_dir.FullName, name);
            File.WriteAllText(path, text);
            return path;
        }

        // A5: an INI file with an include, read through typed getters.
        [Fact]
        public void A5_ConfigStoreReadsTypedValuesAndIncludes()
        {
            // The address is written in hex, so GetInt must give 64. The comma list must come back
            // as two strings with the space after the comma trimmed, and "on" must read as true.
            Write("main.ini", "[Includes]\nFile1 = extra.ini\n[Sensor]\nAddress = 0x40\nScale = 1.5\nHeater = on\nUnits = ml/min, l/h\n");
            Write("extra.ini", "[Timing]\nTimeout = 00:00:02\n");
            var store = new ConfigStore();
            // Only the main file is named here; the Timing section must still be reachable, so the
            // include is expected to be resolved in the same directory.
            store.Read(_dir, "main.ini");
            Assert.Equal(0x40, store.GetInt("Sensor", "Address"));
            Assert.Equal(1.5, store.GetDouble("Sensor", "Scale"));
            Assert.True(store.GetBool("Sensor", "Heater"));
            Assert.Equal(new[] { "ml/min", "l/h" }, store.GetStrings("Sensor", "Units"));
            Assert.Equal(TimeSpan.FromSeconds(2), store.GetTimeSpan("Timing", "Timeout"));
        }

        // Includes merge in numeric order (File2 before File10), so the later one wins.
        [Fact]
        public void ConfigStoreMergesIncludesInNumericOrder()
        {
            // File10 comes before File2 in the text, and "File10" sorts before "File2" as a
            // string. Only numeric order applies a.ini (2) before b.ini (10), which lets "b" win.
            Write("main.ini", "[Includes]\nFile10 = b.ini\nFile2 = a.ini\n");
            Write("a.ini", "[X]\nK = a\n");
            Write("b.ini", "[X]\nK = b\n");
            var store = new ConfigStore();
            store.Read(_dir, "main.ini");
            Assert.Equal("b", store.Get("X", "K"));
        }

        // ConfigStoreReader expands ${path|local} and collects errors instead of throwing.
        [Fact]
        public void ConfigStoreReaderExpandsPathsAndCollectsErrors()
        {
            var store = new ConfigStore();
            // The ${path|local} placeholder is expected to take the Path value "conf" from
            // [IniFiles] and turn it into an absolute path.
            store.Read(new StringReader("[IniFiles]\nPath = conf\n[Files]\nLut = ${path|local}/lut.ini\n[Sensor]\nAddress = forty\n"));
            var reader = new ConfigStoreReader(store);
            string lut;
            int address;
            Assert.True(reader.TryGetString("Files", "Lut", out lut));
            Assert.Equal(FilePath.GetAbsolutePath("conf") + "/lut.ini", lut);
            // "forty" is not an integer and the Missing section does not exist. Each failure adds
            // one error, while the successful string read adds none, which gives the count of 2.
            Assert.False(reader.TryGetInt("Sensor", "Address", out address));
            Assert.False(reader.TryGetInt("Missing", "Address", out address));
            Assert.Equal(2, reader.Errors.Count);
        }

        // Intel HEX: records by address; a line of the wrong length is refused.
        [Fact]
        public void IntelHexFileParserReadsRecordsAndRefusesBadLines()
        {
            // Record fields are byte count 04, address 0010, type 00 and data 01 02 03 04. Its
            // checksum E2 is the two's complement of 04+00+10+00+01+02+03+04 = 0x1E. ":00000001FF"
            // is the end-of-file record.
            var hex = IntelHexFileParser.FromFile(Write("fw.hex", ":0400100001020304E2\n:00000001FF\n"));
            Assert.Equal("01020304", hex.GetDataAtAddress(0x0010));
            // The same record with a trailing FF is two characters longer than a byte count of 4
            // allows.
            Assert.Throws<FormatException>(() => IntelHexFileParser.FromStream(new StringReader(":0400100001020304E2FF")));
        }

        // A6: CRC-16/CCITT check value, and a flow unit read from its binary code as 007 does.
        [Fact]
        public void A6_CalcCrcAndFlowUnitConversion()
        {
            Assert.Equal(0x29B1, new CRC_CCITT().ComputeCRC(Encoding.ASCII.GetBytes("123456789")));
            var unit = FlowUnit.Parse((ushort)0x135); // ml, s, standard conditions 20 °C
            Assert.Equal("ml", unit.VolumeUnit.ToString());
            // The expected factor is 60 × 1e-3 × 273.15/293.15 ≈ 0.05591, compared to 12 decimal
            // places.
            Assert.Equal(60 * 1e-3 * 273.15 / 293.15, unit.GetConversionFactor(), 12);
        }

        /// <summary>
        /// -128 and 127 are the two ends of the signed 8-bit range; -128 is stored as the pattern
        /// 0x80 = 128.
        /// </summary>
        [Theory]
        [InlineData(-128, 128u)]
        [InlineData(127, 127u)]
        public void TwosComplementRoundTripsAtTheEdges(int value, uint pattern)
        {
            Assert.Equal(pattern, TwosComplementConverter.ConvertToTwosComplement(value, 8));
            Assert.Equal(value, TwosComplementConverter.ConvertFromTwosComplement(pattern, 8));
        }

        [Fact]
        public void TwosComplementRefusesValuesOutsideTheWidth()
        {
            // 128 is above the signed maximum 127, and the pattern 256 needs a ninth bit.
            Assert.Throws<ArgumentOutOfRangeException>(() => TwosComplementConverter.ConvertToTwosComplement(128, 8));
            Assert.Throws<ArgumentOutOfRangeException>(() => TwosComplementConverter.ConvertFromTwosComplement(256, 8));
        }

        // A7: extension methods on arrays and sequences.
        [Fact]
        public void A7_ExtensionMethods()
        {
            var items = Enumerable.Range(1, 7).ToArray();
            // Seven items in threes leave one over: ChunksWithOverflow keeps it as a third chunk
            // of one, and Chunks drops it.
            Assert.Equal(new[] { 3, 3, 1 }, items.ChunksWithOverflow(3).Select(c => c.Count));
            Assert.Equal(new[] { 3, 3 }, items.Chunks(3).Select(c => c.Count));
            // The null is skipped, which leaves 1, 3, 5, 7. The median of that even count is the
            // mean of 3 and 5, which is 4.
            Assert.Equal(4.0, new int?[] { 7, null, 1, 3, 5 }.Median());
            // The start index 5 is zero-based, so the two elements taken are 6 and 7.
            Assert.Equal(new[] { 6, 7 }, items.ExtractSubArray(5, 2));
            Assert.Equal(new[] { false, true }, new[] { true, true }.LogicalAndArray(new[] { false, true }));
        }

        /// <summary>
        /// (6,2) would read index 7 past the last index 6, (7,0) starts at the length itself, and a
        /// negative length is an argument fault.
        /// </summary>
        [Theory]
        [InlineData(6, 2, typeof(IndexOutOfRangeException))]
        [InlineData(7, 0, typeof(IndexOutOfRangeException))]
        [InlineData(0, -1, typeof(ArgumentException))]
        public void ExtractSubArrayRefusesRangesOutsideTheArray(int start, int length, Type error)
        {
            Assert.Throws(error, () => Enumerable.Range(1, 7).ToArray().ExtractSubArray(start, length));
        }

        // A8: Ensure returns the value, Validate names the parameter, Affirm carries the message.
        [Fact]
        public void A8_ValidationEnsureValidateAffirm()
        {
            // The checked value is returned unchanged, so the check can sit inline in an
            // assignment.
            Assert.Equal("COM3", Ensure.EnsureIsNotNull("COM3", "port"));
            Assert.Equal("port", Assert.Throws<ArgumentNullException>(() => Validate.ValidateIsNotNull<string>(null, "port")).ParamName);
            Assert.Equal("no sensor", Assert.Throws<AffirmException>(() => Affirm.AffirmIsTrue(false, () => "no sensor")).Message);
        }

        // Null and empty strings map to different exceptions; a custom message replaces the default.
        [Theory]
        [InlineData(null, typeof(ArgumentNullException))]
        [InlineData("", typeof(ArgumentOutOfRangeException))]
        public void EnsureIsNotNullOrEmptyMapsTheFault(string value, Type error)
        {
            // The lambda wraps whatever text it is given, so only the "bad: " prefix is checked.
            var ex = Assert.Throws(error, () => Ensure.EnsureIsNotNullOrEmpty(value, "name", d => "bad: " + d));
            Assert.StartsWith("bad: ", ex.Message);
        }

        /// <summary>
        /// The connection and address strings reappear in every log line as "machine:COM3:64:
        /// message".
        /// </summary>
        private sealed class Driver : PhysicalLogBase
        {
            protected override string GetPhysicalConnection() { return "COM3"; }
            protected override string GetAddressInfo() { return "64"; }
            public override void Dispose() { }

            public void Fail(Exception error)
            {
                // State and error are set before logging because the test reads them back through
                // GetDriverState and GetError.
                CurDriverState = DevDriverState.Error;
                ErrorException = error;
                Log("failed");
                // The number 42 is logged with a fixed timestamp and a default source info. The
                // event is expected to carry it as the text "42" under the source name "Actions".
                PhysicalLog(42, new DateTime(2024, 1, 1), new ActionLogSourceInfo());
            }
        }

        // A9: the base role implementor keeps state and error and logs with the device ID.
        [Fact]
        public void A9_DriverBaseLogsStateAndError()
        {
            var driver = new Driver();
            var logs = new List<string>();
            var values = new List<PhysicalLogEventArgs>();
            driver.DevLogEvent += (s, e) => logs.Add(e.LogMessage);
            driver.PhysicalLogEvent += (s, e) => values.Add(e);
            var error = new TimeoutException();
            driver.Fail(error);
            Assert.Equal(new[] { Environment.MachineName + ":COM3:64: failed" }, logs);
            Assert.Equal(DevDriverState.Error, driver.GetDriverState());
            Assert.Same(error, driver.GetError());
            Assert.Equal("42", values.Single().Value);
            Assert.Equal("Actions", values.Single().SourceInfo.SourceName);
        }

        private sealed class Ports : IDigitalIOPorts
        {
            /// <summary>
            /// Each call is recorded as short text, so the test can compare the order of calls as
            /// one joined string.
            /// </summary>
            public readonly List<string> Calls = new List<string>();
            /// <summary>
            /// Every ReadIOPort returns this field, whatever port is asked for.
            /// </summary>
            public long Level;
            public void CreateOutputPort(short firstBit, short lastBit) { Calls.Add("out" + firstBit); }
            public void CreateInputPort(short firstBit, short lastBit) { Calls.Add("in" + firstBit); }
            public void WriteIOPort(short port, long val) { Calls.Add(port + "=" + val); }
            public long ReadIOPort(short port) { return Level; }
            public string GetDeviceID() { return "ports"; }
            public DevDriverState GetDriverState() { return DevDriverState.None; }
            public Exception GetError() { return null; }
            /// <summary>
            /// The accessors discard handlers, so this double never raises log events.
            /// </summary>
            public event DevLogEventDelegate DevLogEvent { add { } remove { } }
        }

        // The valve writes according to its polarity; the switch reads any non-zero level as High.
        [Theory]
        [InlineData(true, "out3 3=1 3=0")]
        [InlineData(false, "out3 3=0 3=1")]
        public void DigitalIOPortValveFollowsPolarity(bool activeHigh, string calls)
        {
            var ports = new Ports();
            // The valve on bit 3 is expected to create its output port once, at construction,
            // before any write.
            var valve = new DigitalIOPortValve(ports, 3, activeHigh);
            valve.Open();
            valve.Close();
            // Active high writes 1 to open and 0 to close; active low writes the reverse.
            Assert.Equal(calls, string.Join(" ", ports.Calls));
        }

        [Fact]
        public void DigitalIOPortSwitchReadsNonZeroAsHigh()
        {
            // 4 is neither 0 nor 1, which shows that any non-zero level counts as High.
            var ports = new Ports { Level = 4 };
            var input = new DigitalIOPortSwitch(ports, 2);
            Assert.Equal(ePinState.High, input.Input);
            ports.Level = 0;
            Assert.Equal(ePinState.Low, input.Input);
            // The input port was read twice but created only once, so reads do not create it
            // again.
            Assert.Equal("in2", ports.Calls.Single());
        }
    }
}
