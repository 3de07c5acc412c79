/*
 * Static helper classes for array reshaping and conversion, Base32 text encoding of integers, a
 * table-driven 16-bit CRC, MD5 hashing, humidity and dew point formulas, and mean and median
 * statistics. The classes do not call each other, apart from the CRC class using its base class to
 * build its table. The only shared state is the CRC lookup table, which the static constructor
 * builds once before any checksum is computed. ArrayHelper.ChangeType logs a failed element
 * conversion through SmartInspect before rethrowing. The humidity formulas take temperatures in
 * degrees Celsius and add 273.15 where an absolute temperature is needed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Gurock.SmartInspect;
using Melmevan.ExtensionMethods;

namespace Melmevan.Calc
{
    /// <summary>
    /// Stateless array utilities. Most methods allocate and return a new array, but the
    /// two-dimensional InitArray and the single-array paths of the logical combiners hand back the
    /// caller's own array.
    /// </summary>
    public class ArrayHelper
    {
        /// <summary>
        /// A length of 0 gives an empty array. Every slot receives the same aInitValue, so for a
        /// reference type every slot points at one shared object.
        /// </summary>
        public static T[] InitArray<T>(int aArrayLength, T aInitValue)
        {
            T[] numArray = new T[aArrayLength];
            int num = 0;
            while (num <= numArray.Length - 1)
            {
                numArray[num] = aInitValue;
                ++num;
            }
            return numArray;
        }

        /// <summary>
        /// Writes into the caller's array in place and returns that same instance, so the return
        /// value is only a convenience for chaining.
        /// </summary>
        public static T[,] InitArray<T>(T[,] aInputArray, T aInitValue)
        {
            for (int index1 = 0; index1 < aInputArray.GetLength(0); ++index1)
            {
                int index2 = 0;
                while (index2 < aInputArray.GetLength(1))
                {
                    aInputArray[index1, index2] = aInitValue;
                    ++index2;
                }
            }
            return aInputArray;
        }

        /// <summary>
        /// Folds all rows together with the LogicalAndArray extension from
        /// Melmevan.ExtensionMethods. An empty outer array returns null. With exactly one row, that
        /// row itself is returned uncopied. A row whose length differs from the first throws.
        /// </summary>
        public static bool[] LogicalAndArray(bool[][] aArrays)
        {
            bool[] flagArray = (bool[])null;
            if (aArrays.Length != 0)
            {
                int length = aArrays[0].Length;
                flagArray = aArrays[0];
                for (int index = 1; index < aArrays.Length; ++index)
                {
                    if (aArrays[index].Length != length)
                        throw new Exception("ArrayHelper_fw.LogicalAndArray: The received arrays do not have the same length.");
                    flagArray = flagArray.LogicalAndArray(aArrays[index]);
                }
            }
            return flagArray;
        }

        /// <summary>
        /// Same folding as LogicalAndArray, but each step goes through the two-array overload
        /// below, so two or more rows yield a new array. A single row is returned as is, and an
        /// empty outer array returns null.
        /// </summary>
        public static bool[] LogicalOrArray(bool[][] aArrays)
        {
            bool[] flagArray = (bool[])null;
            if (aArrays.Length != 0)
            {
                int length = aArrays[0].Length;
                flagArray = aArrays[0];
                for (int index = 1; index < aArrays.Length; ++index)
                {
                    if (aArrays[index].Length != length)
                        throw new Exception("ArrayHelper_fw.LogicalOrArray: The received arrays do not have the same length.");
                    flagArray = ArrayHelper.LogicalOrArray(flagArray, aArrays[index]);
                }
            }
            return flagArray;
        }

        /// <summary>
        /// Element-wise OR into a fresh array, for example {true,false} | {false,false} gives
        /// {true,false}. Arrays of unequal length throw before any element is combined.
        /// </summary>
        public static bool[] LogicalOrArray(bool[] aArrayA, bool[] aArrayB)
        {
            bool[] flagArray = new bool[aArrayA.Length];
            if (aArrayA.Length != aArrayB.Length)
                throw new ArgumentException(
                    "ArrayHelper_fw.LogicalAndArray(...): aArrayA and aArrayB are not of the same length!");
            for (int index = 0; index < aArrayA.Length; ++index)
                flagArray[index] = aArrayA[index] | aArrayB[index];
            return flagArray;
        }

        /// <summary>
        /// Pads a ragged jagged array into a rectangle as wide as its longest row. Null rows and
        /// missing trailing cells become default(T).
        /// </summary>
        public static T[,] JaggedArrayTo2DArray<T>(T[][] aJaggedArray) where T : struct
        {
            int[] xMaxLength = new int[1];
            // The one-element array lets the lambda read the maximum updated inside the loop.
            // Because Where is lazy, each row is compared with the longest row seen so far, so the
            // loop ends holding the greatest length among the non-null rows.
            foreach (T[] objArray in ((IEnumerable<T[]>)aJaggedArray).Where<T[]>(
                (Func<T[], bool>)(t => t != null && t.Length > xMaxLength[0])))
                xMaxLength[0] = objArray.Length;
            // Example: rows of lengths 2, null and 3 give a 3 by 3 result. The null row is all
            // zeros, and the first row is zero in its last column.
            T[,] objArray1 = new T[aJaggedArray.Length, xMaxLength[0]];
            for (int index1 = 0; index1 < objArray1.GetLength(0); ++index1)
            {
                for (int index2 = 0; index2 < objArray1.GetLength(1); ++index2)
                {
                    if (aJaggedArray[index1] != null)
                    {
                        if (index2 < aJaggedArray[index1].Length)
                            objArray1[index1, index2] = aJaggedArray[index1][index2];
                        else
                            objArray1[index1, index2] = default (T);
                    }
                    else
                        objArray1[index1, index2] = default (T);
                }
            }
            return objArray1;
        }

        /// <summary>
        /// Every row is newly allocated with the full column count, so the result never shares
        /// storage with the input.
        /// </summary>
        public static T[][] TwoDArrayToJaggedArray<T>(T[,] a2DArray) where T : struct
        {
            T[][] objArray = new T[a2DArray.GetLength(0)][];
            for (int i = 0; i < a2DArray.GetLength(0); ++i)
            {
                objArray[i] = new T[a2DArray.GetLength(1)];
                for (int j = 0; j < a2DArray.GetLength(1); ++j)
                    objArray[i][j] = a2DArray[i, j];
            }
            return objArray;
        }

        /// <summary>
        /// T must be the full jagged type, such as int[][], with one length per nesting level.
        /// CreateJaggedArray&lt;int[][]&gt;(2, 3) yields two rows of three zeros.
        /// </summary>
        public static T CreateJaggedArray<T>(params int[] aLengths)
        {
            return (T)ArrayHelper.InitializeJaggedArray(typeof (T).GetElementType(), 0, aLengths);
        }

        /// <summary>
        /// Creates the array for level index, then recurses into each slot while the element type
        /// is itself an array. The recursion stops at the innermost element type, whose
        /// GetElementType returns null. aLengths needs an entry for every level; extra entries are
        /// never read.
        /// </summary>
        public static object InitializeJaggedArray(Type type, int index, int[] aLengths)
        {
            var instance = Array.CreateInstance(type, aLengths[index]);
            Type elementType = type.GetElementType();
            if ((Type)null != elementType)
            {
                for (int i = 0; i < aLengths[index]; ++i)
                    instance.SetValue(ArrayHelper.InitializeJaggedArray(elementType, index + 1, aLengths), i);
            }
            return instance;
        }

        /// <summary>
        /// Formats each value followed by its index, so {5, 7} gives "5 [0], 7 [1]". An empty array
        /// gives an empty string.
        /// </summary>
        public static string ArrayValuesToString<T>(T[] aArray)
        {
            var stringBuilder = new StringBuilder();
            for (int index = 0; index < aArray.Length; ++index)
            {
                stringBuilder.Append((object)aArray[index]);
                stringBuilder.Append(" [");
                stringBuilder.Append(index.ToString());
                stringBuilder.Append("], ");
            }
            // Strips the trailing ", " left after the last element.
            if (stringBuilder.Length >= 2)
                stringBuilder.Remove(stringBuilder.Length - 2, 2);
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Widening conversion: each byte 0..255 becomes the same short value, and no element can
        /// fail.
        /// </summary>
        public static short[] ByteToShort(byte[] aArray)
        {
            short[] numArray = new short[aArray.Length];
            for (int index = 0; index < aArray.Length; ++index)
                numArray[index] = (short)aArray[index];
            return numArray;
        }

        /// <summary>
        /// Convert.ToByte throws OverflowException for values outside 0..255. That exception is
        /// wrapped as the inner exception of an ArgumentException, and conversion stops at the
        /// first such element.
        /// </summary>
        public static byte[] Short2Byte(short[] aData)
        {
            byte[] numArray = new byte[aData.Length];
            int index = 0;
            while (index < aData.Length)
            {
                try
                {
                    numArray[index] = Convert.ToByte(aData[index]);
                }
                catch (Exception ex)
                {
                    ArgumentException io_ExEx
                        = new ArgumentException("ElaraWrapper_fw.short2byte(): Error encountered duringData conversion.",
                            ex);
                    throw io_ExEx;
                }
                ++index;
            }
            return numArray;
        }

        /// <summary>
        /// Pairs bytes into ushorts using BitConverter, so the byte order follows the running
        /// system. On a little-endian machine {0x01, 0x02} becomes 0x0201. An odd-length input is
        /// padded with one zero byte, so {0x01} becomes 0x0001 on little-endian.
        /// </summary>
        public static ushort[] Byte2Ushort_ArrayOrderReflectingEndianessOfSystem(byte[] byteArray)
        {
            if ((byteArray.Length % 2) != 0)
            {
                byte[] singleByteArray = new byte[1];
                byteArray = byteArray.Concat(singleByteArray).ToArray();
            }

            // After padding, the length is always even, so this equals byteArray.Length / 2.
            int ushortArraySize = ((byteArray.Length + 2 - 1) / 2);
            var ushortArray = new ushort[ushortArraySize];

            int ushortArrayIndex = 0;
            try
            {
                for (int i = 0; i < byteArray.Length; i += 2)
                {
                    ushort ushortData = BitConverter.ToUInt16(byteArray, i);
                    ushortArray[ushortArrayIndex] = ushortData;
                    ++ushortArrayIndex;
                }
            }
            catch (Exception ex)
            {
                ArgumentException io_ExEx
                    = new ArgumentException(
                        "IntegrationTestHwSetup.Byte2Ushort(): Error encountered during Data conversion.", ex);
                throw io_ExEx;
            }
            return ushortArray;
        }

        /// <summary>
        /// Each ushort becomes two bytes in the system's byte order, so the output is twice the
        /// input length. For even-length data this reverses
        /// Byte2Ushort_ArrayOrderReflectingEndianessOfSystem.
        /// </summary>
        public static byte[] Ushort2Byte_ArrayOrderReflectingEndianessOfSystem(ushort[] ushortArray)
        {
            var byteCollection = new List<byte>();

            try
            {
                foreach (byte[] currentByteArray in ushortArray.Select(BitConverter.GetBytes))
                {
                    byteCollection.AddRange(currentByteArray);
                }

            }
            catch (Exception ex)
            {
                ArgumentException io_ExEx
                    = new ArgumentException(
                        "IntegrationTestHwSetup.Ushort2Byte(): Error encountered during Data conversion.", ex);
                throw io_ExEx;
            }
            return byteCollection.ToArray();
        }

        public static bool[] InvertBoolArray(bool[] aBoolArray)
        {
            bool[] flagArray = new bool[aBoolArray.Length];
            for (int index = 0; index < flagArray.Length; ++index)
                flagArray[index] = !aBoolArray[index];
            return flagArray;
        }

        /// <summary>
        /// Returns one value per row, taking default(T) for null rows and for rows too short to
        /// reach aColumnIndex.
        /// </summary>
        public static T[] ExtractColumnFromJaggedArray<T>(T[][] aJaggedArray, int aColumnIndex)
        {
            T[] objArray = new T[aJaggedArray.Length];
            for (int index = 0; index < aJaggedArray.Length; ++index)
            {
                if (aJaggedArray[index] != null)
                {
                    if (aJaggedArray[index].Length > aColumnIndex)
                        objArray[index] = aJaggedArray[index][aColumnIndex];
                    else
                        objArray[index] = default (T);
                }
                else
                    objArray[index] = default (T);
            }
            return objArray;
        }

        /// <summary>
        /// A row is marked true only when it is non-null and its first aReferenceArray.Length
        /// elements compare equal to the reference. Extra elements beyond the reference length are
        /// ignored, and an empty reference marks every non-null row true.
        /// </summary>
        public static bool[] CompareJaggedArrays2ReferenceArray<T>(T[] aReferenceArray, T[][] aJaggedArray)
            where T : IComparable
        {
            var flagArray = new bool[aJaggedArray.Length];
            flagArray.InitArray<bool>(false);
            for (int index1 = 0; index1 < aJaggedArray.Length; ++index1)
            {
                if (aJaggedArray[index1] != null)
                {
                    flagArray[index1] = true;
                    for (int index2 = 0; index2 < aReferenceArray.Length; ++index2)
                    {
                        // Once a row is too short, every later index is also past its end, so the
                        // flag stays false.
                        if (index2 >= aJaggedArray[index1].Length)
                            flagArray[index1] = false;
                        else
                            flagArray[index1] = flagArray[index1] &
                                                (aReferenceArray[index2].CompareTo((object)aJaggedArray[index1][index2]) ==
                                                 0);
                    }
                }
                else
                    flagArray[index1] = false;
            }
            return flagArray;
        }

        /// <summary>
        /// Converts element by element with Convert.ChangeType. A null input returns null, and an
        /// empty input returns an empty TOutput array.
        /// </summary>
        public static TOutput[] ChangeType<TOutput, TInput>(TInput[] aArray)
            where TInput : IConvertible
        {
            TOutput[] outputArray = (TOutput[])null;
            if ((object)aArray != null)
            {
                outputArray = new TOutput[aArray.Length];
                if (aArray.Length < 1)
                    return outputArray;
                Type conversionType = typeof(TOutput);
                TInput aInputElement = aArray[0];
                int aIndex = 0;
                try
                {
                    // aIndex is declared outside the loop so the catch block can report which
                    // element failed.
                    for (aIndex = 0; aIndex < aArray.Length; aIndex = checked(aIndex + 1))
                    {
                        aInputElement = aArray[aIndex];
                        outputArray[aIndex] = (TOutput)Convert.ChangeType((object)aInputElement, conversionType);
                    }
                }
                catch (Exception ex)
                {
                    string message = string.Format(
                        "ArrayHelper.ChangeType: Cannot convert {0} (element {1} in array) from {2} to {3}.",
                        (object)aInputElement, (object)aIndex, (object)typeof(TInput).Name,
                        (object)typeof(TOutput).Name);
                    // The message records the failing value, its index and both type names. The
                    // plain throw then rethrows the original exception with its stack trace
                    // intact.
                    SiAuto.Main.LogException(message, ex);
                    throw;
                }
            }
            return outputArray;
        }

        /// <summary>
        /// Applies the one-dimensional overload to each row, so null rows stay null and one failing
        /// element aborts the whole conversion.
        /// </summary>
        public static TOutput[][] ChangeType<TOutput, TInput>(TInput[][] aArray)
            where TInput : IConvertible
        {
            return aArray == null
                ? null
                : Array.ConvertAll<TInput[], TOutput[]>(aArray, new Converter<TInput[], TOutput[]>(
                    ChangeType<TOutput, TInput>));
        }

        [Obsolete("Use ChangeType instead.")]
        public static TOutput[][] ChangeTypeJagged<TOutput, TInput>(TInput[][] aArray)
            where TInput : IConvertible
        {
            return ArrayHelper.ChangeType<TOutput, TInput>(aArray);
        }

        /// <summary>
        /// The struct constraint means Array.Copy duplicates the element values themselves, so the
        /// copy changes independently of the source. A null input returns null.
        /// </summary>
        public static T[] ValueCopy<T>(T[] arrayToValueCopy) where T : struct
        {
            T[] objArray = (T[])null;
            if ((Array)arrayToValueCopy != null)
            {
                objArray = new T[arrayToValueCopy.Length];
                Array.Copy((Array)arrayToValueCopy, (Array)objArray, arrayToValueCopy.Length);
            }
            return objArray;
        }

        /// <summary>
        /// Copies each row separately, so the new array shares no row with the original; null rows
        /// stay null.
        /// </summary>
        public static T[][] ValueCopyJagged<T>(T[][] jaggedArrayToValueCopy) where T : struct
        {
            T[][] objArray = (T[][])null;
            if ((Array)jaggedArrayToValueCopy != null)
            {
                objArray = new T[jaggedArrayToValueCopy.Length][];
                for (int index = 0; index < jaggedArrayToValueCopy.Length; ++index)
                    objArray[index] = ArrayHelper.ValueCopy<T>(jaggedArrayToValueCopy[index]);
            }
            return objArray;
        }

        /// <summary>
        /// Always writes the high byte first, regardless of system endianness, so {0x1234} becomes
        /// {0x12, 0x34}. A null input returns null.
        /// </summary>
        public static byte[] ArrangeToByteArray(ushort[] aWords)
        {
            if (aWords != null)
            {
                var byteArray = new byte[aWords.Length * 2];
                for (int i = 0; i < aWords.Length; i++)
                {
                    byteArray[2*i] = (byte)(aWords[i] >> 8);
                    byteArray[2*i + 1] = (byte)aWords[i];
                }
                return byteArray;
            }
            return null;
        }

        /// <summary>
        /// Reverses ArrangeToByteArray by reading the first byte of each pair as the high byte. A
        /// trailing odd byte is dropped, so five bytes give two words; null returns null.
        /// </summary>
        public static ushort[] ArrangeToUShortArray(byte[] aBytes)
        {
            if (aBytes != null)
            {
                var shortArray = new ushort[aBytes.Length/2];
                for (int i = 0; i + 1 < aBytes.Length; i += 2)
                {
                    shortArray[i/2] = (ushort)(aBytes[i + 1] + (aBytes[i] << 8));
                }
                return shortArray;
            }
            return null;
        }
    }
}

namespace Melmevan.Calc
{
    /// <summary>
    /// Encodes unsigned integers as strings of 5-bit digits written least significant digit first.
    /// The decoders accept the same digit order back.
    /// </summary>
    public class Base32Helper
    {
        /// <summary>
        /// A character's index in this table is its digit value. The table's 32 entries cover every
        /// 5-bit value 0..31.
        /// </summary>
        private static readonly char[] _Base32Chars = new char[]
        {
            'A',
            'B',
            'C',
            'D',
            'E',
            'F',
            'G',
            'H',
            'J',
            'K',
            'L',
            'M',
            'N',
            'P',
            'Q',
            'R',
            'S',
            'T',
            'U',
            'V',
            'W',
            'X',
            'Y',
            'Z',
            '2',
            '3',
            '4',
            '5',
            '6',
            '7',
            '8',
            '9'
        };

        /// <summary>
        /// Adds each digit shifted by 5 bits times its position, so the first character is least
        /// significant. "BA" decodes to 1 and "AB" to 32.
        /// </summary>
        public static ulong Base32DecodeUInt(string aValue)
        {
            byte[] numArray = Base32Helper.Base32Decode(aValue);
            ushort num = 0;
            ulong num1 = 0UL;
            foreach (byte num2 in numArray)
            {
                num1 += (ulong)num2 << (int)num;
                num += (ushort)5;
            }
            return num1;
        }

        /// <summary>
        /// Maps each character to its table index with a linear, case-sensitive search. Any
        /// character not in the table throws, and an empty string yields an empty array.
        /// </summary>
        public static byte[] Base32Decode(string aValue)
        {
            int index = 0;
            byte[] numArray = new byte[aValue.Length];
            List<char> charList = new List<char>((IEnumerable<char>)Base32Helper._Base32Chars);
            foreach (char ch in aValue)
            {
                int num = charList.IndexOf(ch);
                if (num < 0)
                    throw new ArgumentOutOfRangeException(nameof(aValue),
                        "The string is not BASE32 encoded. The resulting value is to little");
                numArray[index++] = (byte)num;
            }
            return numArray;
        }

        /// <summary>
        /// Accepts values up to 65535 because Int16ToString encodes the unsigned bit pattern. The
        /// cast then restores negatives, so 65535 comes back as -1.
        /// </summary>
        public static short StringToInt16(string aValue)
        {
            ulong num = Base32Helper.Base32DecodeUInt(aValue);
            if (num > (ulong)ushort.MaxValue)
                throw new ArgumentOutOfRangeException(
                    string.Format("The decoded value is out of the range of a Int16 (Value: {0} - Decoded: {1})",
                        (object)aValue, (object)num));
            return (short)num;
        }

        /// <summary>
        /// Like StringToInt16, accepts the unsigned range so the output of Int32ToString
        /// round-trips, with values above int.MaxValue wrapping to negatives.
        /// </summary>
        public static int StringToInt32(string aValue)
        {
            ulong num = Base32Helper.Base32DecodeUInt(aValue);
            if (num > (ulong)uint.MaxValue)
                throw new ArgumentOutOfRangeException(
                    string.Format("The decoded value is out of the range of a Int16 (Value: {0} - Decoded: {1})",
                        (object)aValue, (object)num));
            return (int)num;
        }

        /// <summary>
        /// The cast reinterprets all 64 bits, so no range check is needed for values produced by
        /// Int64ToString.
        /// </summary>
        public static long StringToInt64(string aValue)
        {
            return (long)Base32Helper.Base32DecodeUInt(aValue);
        }

        /// <summary>
        /// Takes the low 5 bits aSize times, dropping any bits beyond aSize times 5. For example,
        /// 33 with size 2 gives digits {1, 1}, which is "BB".
        /// </summary>
        public static string Base32Encode(ulong aValue, ushort aSize)
        {
            byte[] aBytes = new byte[(int)aSize];
            for (ushort index = 0; (int)index < (int)aSize; ++index)
            {
                aBytes[(int)index] = (byte)(aValue & 31UL);
                aValue >>= 5;
            }
            return Base32Helper.Base32Encode(aBytes);
        }

        /// <summary>
        /// Each byte must be a digit from 0 to 31. A larger byte throws, so this overload accepts
        /// only digit arrays, not raw data.
        /// </summary>
        public static string Base32Encode(byte[] aBytes)
        {
            string str = string.Empty;
            foreach (byte num in aBytes)
            {
                if ((uint)num > 31U)
                    throw new ArgumentOutOfRangeException(nameof(aBytes),
                        string.Format("The Byte {0} is to big for BASE32 Encoding", (object)(byte)num));
                str += Base32Helper._Base32Chars[num];
            }
            return str;
        }

        /// <summary>
        /// Four digits hold 20 bits, enough for 16. Casting through ushort avoids sign extension,
        /// so -1 becomes 65535 and encodes as "999B", which StringToInt16 accepts.
        /// </summary>
        public static string Int16ToString(short aValue)
        {
            return Base32Helper.Base32Encode((ulong)(ushort)aValue, (ushort)4);
        }

        /// <summary>
        /// Seven digits hold 35 bits, enough for every 32-bit pattern once the value is cast
        /// through uint.
        /// </summary>
        public static string Int32ToString(int aValue)
        {
            return Base32Helper.Base32Encode((ulong)(uint)aValue, (ushort)7);
        }

        /// <summary>
        /// Thirteen digits hold 65 bits, so all 64 bits of a negative value are kept.
        /// </summary>
        public static string Int64ToString(long aValue)
        {
            return Base32Helper.Base32Encode((ulong)aValue, (ushort)13);
        }
    }
}

namespace Melmevan.Calc
{
    /// <summary>
    /// 16-bit CRC that reflects each input byte, runs a most-significant-bit-first table update,
    /// and reflects the final register. The register starts at zero and no final XOR is applied.
    /// </summary>
    public class CRC_16_IBM : CRC_Base
    {
        private const ushort _GeneratorPoly = 32773;
        private const ushort _InitRegValue = 0;
        private const ushort _XorOutValue = 0;
        /// <summary>
        /// 256 entries indexed by one byte. The static constructor fills them from the generator
        /// polynomial before any instance computes a checksum.
        /// </summary>
        private static readonly ushort[] _LookUpTable;

        static CRC_16_IBM()
        {
            CRC_16_IBM._LookUpTable = new ushort[256];
            CRC_Base.PrecomputeLookUpTable(CRC_16_IBM._LookUpTable, (ushort)32773);
        }

        /// <summary>
        /// For each reflected byte, the table index is the high byte of the register XORed with the
        /// data byte. The register is then shifted left 8 bits and XORed with the table entry.
        /// </summary>
        public ushort ComputeCRC(byte[] aData)
        {
            var xCurrentRegisterContent = new ushort[1];

            byte[] aByteList = ReflectPresentBytes(aData);
            // Select runs lazily inside the foreach, so each index is computed after the previous
            // byte's register update. The register lives in a one-element array so the lambda
            // observes that update.
            foreach (byte num in aByteList.Select(b => (byte)((int)xCurrentRegisterContent[0] >> 8 & (int)byte.MaxValue ^ b)))
            {
                xCurrentRegisterContent[0] = (ushort)((int)xCurrentRegisterContent[0] << 8);
                xCurrentRegisterContent[0] = (ushort)((int)xCurrentRegisterContent[0] ^ (int)CRC_16_IBM._LookUpTable[(int)num]);
            }
            // Reflecting the final register completes the mirrored bit order that started with
            // reflecting the input bytes.
            xCurrentRegisterContent[0] = this.ReflectUshort(xCurrentRegisterContent[0]);
            return xCurrentRegisterContent[0];
        }

        /// <summary>
        /// Moves bit k to bit 15 minus k, so 0x0001 becomes 0x8000 and 0x00F0 becomes 0x0F00.
        /// </summary>
        private ushort ReflectUshort(ushort xCurrentRegisterContent)
        {
            uint num = 0U;
            for (int index = 0; index < 16; ++index)
                num |= (uint)(ushort)(((int)xCurrentRegisterContent >> index << 15 & (int)ushort.MaxValue) >> index);
            return (ushort)((int)num & (int)ushort.MaxValue);
        }

        /// <summary>
        /// Reverses the bits of each byte into a new array, so 0x01 becomes 0x80 and the input list
        /// is unchanged.
        /// </summary>
        private byte[] ReflectPresentBytes(IReadOnlyList<byte> aByteList)
        {
            var numArray = new byte[aByteList.Count];
            for (int index1 = 0; index1 < aByteList.Count; ++index1)
            {
                ushort num = 0;
                for (int index2 = 0; index2 < 8; ++index2)
                    num |= (ushort)(((int)aByteList[index1] >> index2 << 15 & (int)ushort.MaxValue) >> index2);
                numArray[index1] = (byte)((int)num >> 8 & (int)byte.MaxValue);
            }
            return numArray;
        }
    }
}

namespace Melmevan.Calc
{
    /// <summary>
    /// Computes MD5 digests. Null or empty input returns a zero-filled 16-byte array instead of a
    /// hash.
    /// </summary>
    public class HashHelper
    {
        /// <summary>
        /// Encodes the string as ASCII before hashing, so characters outside ASCII are replaced
        /// rather than hashed as written.
        /// </summary>
        public static byte[] GetMD5(string aContent)
        {
            var bytes = new byte[16];
            if (!string.IsNullOrEmpty(aContent))
            {
                using (HashAlgorithm hashAlgorithm = new MD5CryptoServiceProvider())
                    bytes = hashAlgorithm.ComputeHash(Encoding.ASCII.GetBytes(aContent));
            }
            return bytes;
        }

        /// <summary>
        /// Rewinds the stream to position 0 before hashing to its end, which requires a seekable
        /// stream and leaves it positioned at the end.
        /// </summary>
        public static byte[] GetMD5(Stream aContent)
        {
            var bytes = new byte[16];
            if (aContent != null)
            {
                using (HashAlgorithm hashAlgorithm = new MD5CryptoServiceProvider())
                {
                    aContent.Position = 0L;
                    bytes = hashAlgorithm.ComputeHash(aContent);
                }
            }
            return bytes;
        }

        /// <summary>
        /// BitConverter.ToString gives uppercase hex pairs joined by dashes. Removing the dashes
        /// leaves 32 uppercase hex characters.
        /// </summary>
        public static string GetMD5Hex(string aContent)
        {
            return BitConverter.ToString(HashHelper.GetMD5(aContent)).Replace("-", "");
        }
    }
}

namespace Melmevan.Calc
{
  /// <summary>
  /// Relative humidity conversions and dew point formulas. Humidities are percentages, and
  /// temperatures are in degrees Celsius.
  /// </summary>
  public static class HumidityCalculator
  {
    private const double TEMP_ZERO = 273.15;

    /// <summary>
    /// Scales the humidity by f(origin) / f(target), where f(T) = 10^(-1838.675 / (T + 273.15 -
    /// 31.737)). f grows with temperature, so warming lowers the humidity and cooling raises it,
    /// with no cap at 100.
    /// </summary>
    public static double ConvertHumidity(double aOriginHumidity, double aOriginTemperature, double aTargetTemperature)
    {
      return aOriginHumidity * Math.Exp(-1838.675 * Math.Log(10.0) / (-31.737 + (aOriginTemperature + 273.15))) / Math.Exp(-1838.675 * Math.Log(10.0) / (-31.737 + (aTargetTemperature + 273.15)));
    }

    /// <summary>
    /// Solves the Magnus relation for temperature with a = 17.5043 and b = 241.2, where 4222.03716
    /// equals a times b. Humidity of 0 or less gives NaN, because the logarithm is undefined there.
    /// </summary>
    public static double CalculateDewpoint(double aRelHumidity, double aTemperature)
    {
      double num;
      if (aRelHumidity <= 0.0)
        num = double.NaN;
      else
        num = (241.2 * Math.Log(aRelHumidity / 100.0) + 4222.03716 * aTemperature / (241.2 + aTemperature)) / (17.5043 - Math.Log(aRelHumidity / 100.0) - 17.5043 * aTemperature / (241.2 + aTemperature));
      return num;
    }

    /// <summary>
    /// Multiplies saturation pressure over water, in hPa, by the relative fraction and divides by
    /// the absolute temperature. Humidity of 0 or less gives NaN.
    /// </summary>
    public static double CalculateAbsoluteHumidity(double aRelHumidity, double aTemperature)
    {
      double num;
      if (aRelHumidity <= 0.0)
        num = double.NaN;
      else
        num = 216.7 * (aRelHumidity / 100.0) * 6.112 * Math.Exp(17.62 * aTemperature / (243.12 + aTemperature)) / (273.15 + aTemperature);
      return num;
    }

    /// <summary>
    /// Treats the dew point as the temperature where air is saturated and converts 100% to the
    /// actual temperature. An actual temperature below the dew point is clamped to 100.
    /// </summary>
    public static double CalculateHumidity(double aDewpointTemperature, double aActualTemperature)
    {
      double num;
      if (aActualTemperature < aDewpointTemperature)
        num = 100.0;
      else
        num = ConvertHumidity(100.0, aDewpointTemperature, aActualTemperature);
      return num;
    }

    /// <summary>
    /// Relative humidity is the ratio of saturation pressure at the dew point to that at the actual
    /// temperature, both over water. The 611.2 factor cancels, and equal temperatures give 100.
    /// </summary>
    public static double CalculateHumidityWithMagnusFormula(double aDewpointTemperature, double aActualTemperature)
    {
      double num;
      if (aActualTemperature < aDewpointTemperature)
        num = 100.0;
      else
        num = HumidityCalculator.SaturationVaporPressure(aDewpointTemperature, true) / HumidityCalculator.SaturationVaporPressure(aActualTemperature, true) * 100.0;
      return num;
    }

    /// <summary>
    /// Magnus form returning 611.2 at 0 degrees. The aboveWater flag selects the water coefficients
    /// (17.62, 243.12) or the ice coefficients (22.46, 272.62).
    /// </summary>
    public static double SaturationVaporPressure(double temperature, bool aboveWater)
    {
      double num;
      if (aboveWater)
      {
        num = 611.2 * Math.Exp(17.62 * temperature / (243.12 + temperature));
      }
      else
      {
        num = 611.2 * Math.Exp(22.46 * temperature / (272.62 + temperature));
      }
      return num;
    }
  }
}

namespace Melmevan.Calc
{
    public class Mean
    {
        /// <summary>
        /// The sequence is read once. An empty sequence divides 0.0 by 0 and returns NaN, not an
        /// exception.
        /// </summary>
        public static double Compute<T>(IEnumerable<T> aValueSet) where T : struct
        {
            double num1 = 0.0;
            int num2 = 0;
            foreach (T obj in aValueSet)
            {
                num1 += Convert.ToDouble((object)obj);
                ++num2;
            }
            double num3 = num1 / (double)num2;
            return num3;
        }

        /// <summary>
        /// Dimension 0 averages down each column and returns one value per column, while dimension
        /// 1 averages across each row. A 2 by 3 input gives three means for dimension 0 and two for
        /// dimension 1.
        /// </summary>
        public static double[] Compute<T>(T[,] valueSet, int dimension) where T : struct
        {
            if (dimension == 0)
            {
                double[] columnMeans = new double[valueSet.GetLength(1)];
                int length1 = valueSet.GetLength(0);
                // The lambda captures the loop variable, which works only because Compute
                // enumerates the sequence fully before the loop advances.
                for (int column = 0; column < columnMeans.Length; ++column)
                    columnMeans[column] =
                        Compute<T>(Enumerable.Range(0, length1).Select(j => valueSet[j, column]));
                return columnMeans;
            }
            // Any dimension other than 0 or 1 throws, so only two-dimensional reductions are
            // supported.
            if (dimension != 1) throw new IndexOutOfRangeException("dimension must be 0 or 1");
            double[] rowMeans = new double[valueSet.GetLength(0)];
            int length2 = valueSet.GetLength(1);
            for (int num = 0; num < rowMeans.Length; ++num)
                rowMeans[num] = Compute<T>(Enumerable.Range(0, length2).Select(j => valueSet[num, j]));
            return rowMeans;
        }
    }
}

namespace Melmevan.Calc
{
    public class Median
    {
        /// <summary>
        /// Sorts a private copy of the input, so the caller's sequence is never reordered. An even
        /// count averages the two middle values, so {1, 3, 5, 7} gives 4. An odd count takes the
        /// middle value, and an empty input returns NaN.
        /// </summary>
        public static double Compute<T>(IEnumerable<T> aValueSet) where T : struct, IComparable
        {
            var list = new List<T>(aValueSet);
            list.Sort();
            if (list.Count > 0)
            {
                if (list.Count%2 == 0)
                {
                    return (Convert.ToDouble((object) list[list.Count/2]) +
                            Convert.ToDouble((object) list[list.Count/2 - 1]))/2.0;
                }
                return Convert.ToDouble((object) list[(list.Count - 1)/2]);
            }
            return double.NaN;
        }
    }
}
