/*
 * Produces lazy sequences from a start to an end value, both inclusive, for each numeric type and
 * for DateTime. Every stepped method chooses the direction by comparing from and to, so a signed
 * step's sign is ignored, and a zero step becomes 1. The byte, sbyte, char and 16-bit versions
 * reuse the Int32 generator and cast each value back. The two-argument overloads pass a step of 1.
 * The ascending Int32 and Int64 loops, and both directions of UInt32 and UInt64, stop before an
 * increment could wrap.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Melmevan.Calc
{
	public static class Range
	{
		/// <summary>
		/// Int32 yields only values between from and to, so each cast back to the narrow type is
		/// exact; SByte(-3, 3, 2) yields -3, -1, 1, 3.
		/// </summary>
		public static IEnumerable<sbyte> SByte(sbyte from, sbyte to, int step)
		{
			return Int32(from, to, step).Select(i => (sbyte)i);
		}

		public static IEnumerable<byte> Byte(byte from, byte to, int step)
		{
			return Int32(from, to, step).Select(i => (byte)i);
		}

		/// <summary>
		/// Works on character codes, so Char('a', 'e', 2) yields a, c, e.
		/// </summary>
		public static IEnumerable<char> Char(char from, char to, int step)
		{
			return Int32(from, to, step).Select(i => (char)i);
		}

		public static IEnumerable<short> Int16(short from, short to, int step)
		{
			return Int32(from, to, step).Select(i => (short) i);
		}

        public static IEnumerable<ushort> UInt16(ushort from, ushort to, int step)
        {
            return Int32(from, to, step).Select(i => (ushort)i);
        }

        public static IEnumerable<int> Int32(int from, int to, int step)
        {
            // A zero step would never advance, so it becomes 1, and the sign is then forced to
            // match the direction: Int32(10, 1, 3) and Int32(10, 1, -3) both yield 10, 7, 4, 1.
            if (step == 0)
                step = 1;
            if (from <= to)
            {
                if (step < 0)
                    step = -step;
                // If "to" is within one step of int.MaxValue, "i += step" would wrap to a negative
                // value that still satisfies "i <= to". The loop therefore stops when the remaining
                // gap is smaller than one step.
                for (var i = from; i <= to; i += step)
                {
                    yield return i;
                    // The gap is taken as long because to - i can exceed int range, for example
                    // with to = int.MaxValue and i = int.MinValue; Int32(int.MaxValue - 1,
                    // int.MaxValue, 5) yields one value and stops, since the gap of 1 is under 5.
                    if ((long)to - i < step)
                        break;
                }
            }
            else
            {
                if (step > 0)
                    step = -step;
                for (var i = from; i >= to; i += step)
                    yield return i;
            }
        }

        /// <summary>
        /// The unsigned step carries no direction, so descending ranges subtract it instead of
        /// negating it.
        /// </summary>
        public static IEnumerable<uint> UInt32(uint from, uint to, uint step)
        {
            if (step == 0)
                step = 1;
            if (from <= to)
            {
                // Near uint.MaxValue the increment would wrap to a small value, so the loop stops
                // when the remaining gap is smaller than one step.
                for (var i = from; i <= to; i += step)
                {
                    yield return i;
                    if (to - i < step)
                        break;
                }
            }
            else
            {
                for (var i = from; i >= to; i -= step)
                {
                    yield return i;
                    // Stops before i -= step can wrap below zero to a huge value that still
                    // satisfies i >= to; UInt32(10, 0, 3) yields 10, 7, 4, 1 and stops because 1 -
                    // 0 is under 3.
                    if (i - to < step)
                        break;
                }
            }
        }

        public static IEnumerable<long> Int64(long from, long to, long step)
        {
            if (step == 0)
                step = 1;
            if (from <= to)
            {
                if (step < 0)
                    step = -step;
                // The guard compares i with to - step instead of forming to - i; Int64(0, 10, 4)
                // yields 0, 4, 8 and stops because 8 is above 6.
                for (var i = from; i <= to; i += step)
                {
                    yield return i;
                    // Stops before "i += step" can wrap past long.MaxValue, as in Int32.
                    if (i > to - step)
                        break;
                }
            }
            else
            {
                if (step > 0)
                    step = -step;
                for (var i = from; i >= to; i += step)
                    yield return i;
            }
        }

        public static IEnumerable<ulong> UInt64(ulong from, ulong to, ulong step)
        {
            if (step == 0)
                step = 1;
            if (from <= to)
            {
                for (var i = from; i <= to; i += step)
                {
                    yield return i;
                    // Stops before "i += step" can wrap past ulong.MaxValue, as in UInt32.
                    if (to - i < step)
                        break;
                }
            }
            else
            {
                // As in UInt32, the guard stops before the subtraction could wrap below zero.
                for (var i = from; i >= to; i -= step)
                {
                    yield return i;
                    if (i - to < step)
                        break;
                }
            }
        }

        public static IEnumerable<float> Single(float from, float to, float step)
        {
            if (step == 0)
                step = 1;
            if (from <= to)
            {
                if (step < 0)
                    step = -step;
                for (var i = from; i <= to; i += step)
                    yield return i;
            }
            else
            {
                if (step > 0)
                    step = -step;
                for (var i = from; i >= to; i += step)
                    yield return i;
            }
        }

        public static IEnumerable<double> Double(double from, double to, double step)
        {
            if (step == 0)
                step = 1;
            if (from <= to)
            {
                if (step < 0)
                    step = -step;
                // Values come from repeated addition, so rounding builds up: Double(0, 1, 0.1)
                // yields eleven items, the last 0.9999999999999999 rather than 1.
                for (var i = from; i <= to; i += step)
                    yield return i;
            }
            else
            {
                if (step > 0)
                    step = -step;
                for (var i = from; i >= to; i += step)
                    yield return i;
            }
        }

        public static IEnumerable<decimal> Decimal(decimal from, decimal to, decimal step)
        {
            if (step == 0)
                step = 1.0M;
            if (from <= to)
            {
                if (step < 0)
                    step = -step;
                // Decimal adds steps such as 0.1M exactly, so Decimal(0, 1, 0.1M) ends exactly at
                // 1.0.
                for (var i = from; i <= to; i += step)
                    yield return i;
            }
            else
            {
                if (step > 0)
                    step = -step;
                for (var i = from; i >= to; i += step)
                    yield return i;
            }
        }

        public static IEnumerable<DateTime> DateTime(DateTime from, DateTime to, double step)
        {
            if (step == 0)
                step = 1;
            if (from <= to)
            {
                if (step < 0)
                    step = -step;
                // The step counts days and may be fractional, so 0.25 advances six hours; AddDays
                // throws ArgumentOutOfRangeException rather than wrapping when the result passes
                // the DateTime range.
                for (var i = from; i <= to; i = i.AddDays(step))
                    yield return i;
            }
            else
            {
                if (step > 0)
                    step = -step;
                for (var i = from; i >= to; i = i.AddDays(step))
                    yield return i;
            }
        }

        /// <summary>
        /// A step of 1 here means one unit for numbers and one day for DateTime.
        /// </summary>
        public static IEnumerable<sbyte> SByte(sbyte from, sbyte to)
        {
		    return SByte(from, to, 1);
        }

        public static IEnumerable<byte> Byte(byte from, byte to)
        {
		    return Byte(from, to, 1);
        }

        public static IEnumerable<char> Char(char from, char to)
        {
		    return Char(from, to, 1);
        }

        public static IEnumerable<short> Int16(short from, short to)
        {
		    return Int16(from, to, 1);
        }

        public static IEnumerable<ushort> UInt16(ushort from, ushort to)
        {
		    return UInt16(from, to, 1);
        }

        public static IEnumerable<int> Int32(int from, int to)
        {
		    return Int32(from, to, 1);
        }

        public static IEnumerable<uint> UInt32(uint from, uint to)
        {
		    return UInt32(from, to, 1U);
        }

        public static IEnumerable<long> Int64(long from, long to)
        {
		    return Int64(from, to, 1L);
        }

        public static IEnumerable<ulong> UInt64(ulong from, ulong to)
        {
		    return UInt64(from, to, 1UL);
        }

        public static IEnumerable<float> Single(float from, float to)
        {
		    return Single(from, to, 1.0f);
        }

        public static IEnumerable<double> Double(double from, double to)
        {
            return Double(from, to, 1.0);
        }

        public static IEnumerable<decimal> Decimal(decimal from, decimal to)
        {
            return Decimal(from, to, 1.0M);
        }

        public static IEnumerable<DateTime> DateTime(DateTime from, DateTime to)
        {
            return DateTime(from, to, 1);
        }
	}
}
