using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DeviceDriverRoles;
using Melmevan.Calc;
using Melmevan.Validation;
using Xunit;

namespace SensorViewer.Tests
{
    // Issue 10: the slips in the base parts, each through the part's own call.
    public class SlipTests
    {
        // 1. Quadratic uniform LUT (header 0x602F: quadratic, 4 intervals, unsigned, factor 1):
        // at a node of a later interval the value is that node's.
        [Theory]
        [InlineData(24574, 160)]   // midpoint of the 2nd interval
        public void QuadraticUniformLutUsesTheIntervalOfX(int x, int expected)
        {
            var lut = new OneDimensionalUniformLut(0x602F, new[] { 0, 100, 200, 300, 400 }, new[] { 40, 160, 260, 330 });
            Assert.Equal(expected, lut.Evaluate(x));
        }

        // 2. Above the grid the last window extrapolates.
        [Theory]
        [InlineData(1u, new double[] { 0, 10, 20 }, new double[] { 0, 10, 100 }, 25.0, 145.0)]
        [InlineData(2u, new double[] { 0, 10, 20, 30 }, new double[] { 0, 0, 0, 100 }, 40.0, 300.0)]
        public void LookupTableAboveGridUsesLastWindow(uint order, double[] grid, double[] nodes, double x, double expected)
        {
            Assert.Equal(expected, new OneDimensionalLut<double>(grid, nodes, order).Evaluate(x), 6);
        }

        // 3. Range checks on types whose CompareTo returns the difference.
        [Theory]
        [InlineData("IncInc", 1, 10, 5, false)]
        [InlineData("IncExc", 0, 20, 10, false)]
        [InlineData("ExcInc", 0, 20, 10, false)]
        [InlineData("ExcExc", 0, 5, 10, true)]
        public void RangeChecksOnShortTypes(string kind, int lower, int value, int upper, bool inRange)
        {
            short l = (short)lower, v = (short)value, u = (short)upper;
            Func<short> check;
            switch (kind)
            {
                case "IncInc": check = () => Ensure.EnsureInRangeIncludeLowerIncludeUpper(l, v, u); break;
                case "IncExc": check = () => Ensure.EnsureInRangeIncludeLowerExcludeUpper(l, v, u); break;
                case "ExcInc": check = () => Ensure.EnsureInRangeExcludeLowerIncludeUpper(l, v, u); break;
                default: check = () => Ensure.EnsureInRangeExcludeLowerExcludeUpper(l, v, u); break;
            }
            if (inRange) Assert.Equal(v, check());
            else Assert.Throws<ArgumentOutOfRangeException>(() => check());
        }

        // 4. int[] get/put with more lines than the range spans (the whole memory).
        [Theory]
        [InlineData(4, 7, 0xB, 0x3, new byte[] { 0x36 })]
        [InlineData(4, 11, 0xAB, 0xC3, new byte[] { 0x36, 0x5C })]
        public void MemoryAreaRangeUsesOnlyTheSpannedLines(int start, int end, int read, int write, byte[] written)
        {
            var memory = new byte[] { 0xB6, 0x5A, 0xFF, 0x00 };
            var range = new MemoryAreaRange();
            Assert.Equal(read, range.GetValueFromMemory(memory, start, end));
            Assert.Equal(written, range.PutValueIntoMemory(memory, write, start, end));
        }

        // The documented 32-bit width: the top bit of a line is read and kept like any other.
        [Fact]
        public void MemoryAreaRangeOnThirtyTwoBitLines()
        {
            var range = new MemoryAreaRange { MemoryWidth = 32 };
            Assert.Equal(15, range.GetValueFromLine(unchecked((int)0xF0000000), 28, 31));
            Assert.Equal(0x7FFFFFF5, range.PutValueIntoLine(0x7FFFFFF0, 5, 0, 3));
        }

        // 5. GCD/LCM with no prime factors (1) and with 0; factoring 0 ends too.
        [Theory]
        [InlineData(1, 1, 1, 1)]
        [InlineData(0, 6, 6, 0)]
        [InlineData(12, 18, 6, 36)]
        public void PrimeFactorsGcdAndLcm(int a, int b, int gcd, int lcm)
        {
            int gotGcd = -1, gotLcm = -1;
            Assert.True(Task.Run(() => { gotGcd = PrimeFactors.GCD(a, b); gotLcm = PrimeFactors.LCM(a, b); }).Wait(5000));
            Assert.True(Task.Run(() => PrimeFactors.GetPrimeFactors(a, new PrimeFactors()).Count()).Wait(5000));
            Assert.Equal(gcd, gotGcd);
            Assert.Equal(lcm, gotLcm);
        }

        // A second instance replays the cached primes and goes on above them, each prime once.
        [Fact]
        public void PrimeFactorsSecondInstanceEnumeratesEachPrimeOnce()
        {
            Assert.Equal(new[] { 2, 3, 5 }, new PrimeFactors().Take(3));
            Assert.Equal(new[] { 2, 3, 5, 7, 11, 13 }, new PrimeFactors().Take(6));
        }

        // 6. ProberCommunicationException keeps its message and inner exception.
        [Theory]
        [InlineData(1)]
        [InlineData(3)]
        public void ProberCommunicationExceptionKeepsMessageAndInner(int ctor)
        {
            var inner = new IOException("port closed");
            var ex = ctor == 1 ? new ProberCommunicationException("no answer")
                   : new ProberCommunicationException("no answer", DeviceDriverLogSeverity.Error, inner);
            Assert.Equal("no answer", ex.Message);
            Assert.Same(ctor == 3 ? inner : null, ex.InnerException);
        }
    }
}
