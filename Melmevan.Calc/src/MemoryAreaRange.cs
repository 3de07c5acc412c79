/*
 * Reads and writes integer values stored in inclusive bit ranges of a memory modelled as an array
 * of lines, each _MemoryWidth bits wide. An absolute bit number is split into a line address (bit
 * / width) and an index inside that line (bit % width). A range spanning several lines is
 * assembled little-endian: the first line holds the least significant bits of the value. The
 * byte-array and entire-memory overloads widen or slice the data and pass it to the int[]
 * versions, which call private single-line helpers built on GetMaskedArea. Signed values are
 * converted to or from two's complement around these paths, and every step throws on bad ranges or
 * widths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Melmevan.Calc
{
    /// <summary>
    /// Class used to represent an area in a memory which starts at a bit <b>n</b> and ends at a bit <b>n+m</b>/<br></br>
    /// This representation can be used to interprete memory in a more user-friendly bit-oriented manner.
    /// The memory is represented as an array of integers where each integer is as wide as the memory itself
    /// can be: 8, 16, 32 or 64-bits memory.
    /// </summary>
    /// <remarks>
    /// You can find a complete description of the methods in each of the methods in the corresponding brief.
    /// </remarks>
    public class MemoryAreaRange
    {
        /// <summary>
        /// Bits per memory line. Every address and index calculation divides by it or takes the
        /// remainder, so it must be positive and must stay the same between slicing lines and
        /// working on them.
        /// </summary>
        private int _MemoryWidth;
        /// <summary>
        /// The maximum size of the memory, for example 8, 16, 32, or 64.
        /// </summary>
        public int MemoryWidth { get { return _MemoryWidth; } set { _MemoryWidth = value; } }

        /// <summary>
        /// constructors sets the memory width to 8 bits by default. To change the wideth of the memory
        /// use the property MemoryWidth.
        /// </summary>
        public MemoryAreaRange()
        {
            // A width of 8 matches the byte-array overloads, where each array element is one line.
            _MemoryWidth = 8;
        }

        /// <summary>
        /// Converts a bit number into the appropiate memory address index, for example, bit 20 in a 8-bits memory
        /// width results takes us to the address number 2.
        /// </summary>
        /// <param name="aBitNumber">bit number</param>
        /// <returns>memory address which the corresponding bit number belongs to</returns>
        public int GetStartingAddress(int aBitNumber)
        {
            return aBitNumber / _MemoryWidth;
        }

        /// <summary>
        /// Calculates the quantity of address lines required to store the indicated bits.
        /// For example, if we have a memory of 8-bits and we need bits 5 to 10, we need two address lines
        /// because bits 5 to 7 belong to line 1, and bits 8 to 10 belong to line 2.
        /// </summary>
        /// <param name="aStartBit">starting bit that you want to extract</param>
        /// <param name="aEndBit">end bit that you want to extract</param>
        /// <returns></returns>
        public int GetNumberOfMemLines(int aStartBit, int aEndBit)
        {
            // Throws ArgumentException when the start bit is above the end bit, so the count below
            // is at least 1.
            CheckBitNumbers(aStartBit, aEndBit);
            int startAddr = aStartBit / _MemoryWidth;
            int endAddr = aEndBit / _MemoryWidth;
            return endAddr - startAddr + 1;
        }

        /// <summary>
        /// Extracts the values in the indicated bits from a line of memory. Only takes into account the received
        /// memory bytes and not the whole memory.
        /// </summary>
        /// <param name="aMemBytes">memory</param>
        /// <param name="aStartBit">first bit for which you want to get the value</param>
        /// <param name="aEndBit">last bit for which you want to get the value</param>
        /// <returns></returns>
        public int GetValueFromMemory(byte[] aMemBytes, int aStartBit, int aEndBit)
        {
            // Widens each byte to an int in 0..255 so that the int[] overload, which does the
            // extraction, can be reused.
            int[] memInts = new int[aMemBytes.Length];
            for (int i = 0; i < aMemBytes.Length; i++)
            {
                memInts[i] = aMemBytes[i];
            }
            // Bit numbers are passed unchanged, because only their remainders by the width and the
            // line count are used there; the array must therefore begin with the line that holds
            // aStartBit.
            return GetValueFromMemory(memInts, aStartBit, aEndBit);
        }

        /// <summary>
        /// Extracts the values in the indicated bits from a line of memory. Take into account the entire memory for doing this.
        /// This means that this method takes the indicated bits and extracts the memory lines that contain them.
        /// </summary>
        /// <param name="aMemBytes">memory</param>
        /// <param name="aStartBit">first bit for which you want to get the value</param>
        /// <param name="aEndBit">last bit for which you want to get the value</param>
        /// <returns></returns>
        public int GetValueFromEntireMemory(byte[] aMemBytes, int aStartBit, int aEndBit)
        {
            // Copies only the lines that cover the range, starting at the line of aStartBit. For
            // width 8 and bits 20 to 27 these are bytes 2 and 3; reading past the end of aMemBytes
            // throws IndexOutOfRangeException.
            int startAddr = GetStartingAddress(aStartBit);
            int nbrOfLines = GetNumberOfMemLines(aStartBit, aEndBit);
            byte[] memLines = new byte[nbrOfLines];
            for (int i = 0; i < nbrOfLines; i++) { memLines[i] = aMemBytes[startAddr + i]; }
            // Absolute bit numbers still work on the sliced copy because extraction only uses bit
            // % width and the line count; for bits 20 to 27 the indices become 4 and 3.
            return GetValueFromMemory(memLines, aStartBit, aEndBit);
        }


        /// <summary>
        /// Extracts the values in the indicated bits from the memory represented by an array of integers.
        /// </summary>
        /// <param name="aMemLines">memory</param>
        /// <param name="aStartBit">first bit for which you want to get the value</param>
        /// <param name="aEndBit">last bit for which you want to get the value</param>
        /// <returns></returns>
        /// <remarks>
        /// <example><b>Example:</b>
        /// <br/>
        /// We have a memory of 4-bits, a part (number "7") needing 4-bits, the other part (number "6") needing 3.
        /// 
        /// The memory is structured as follows:
        /// <code>        
        /// <b>(1)</b>     b3: leading part of number 7.
        ///     b2: leading part of number 7.
        ///     b1: leading part of number 7.
        ///     b0: leading part of number 7.
        ///     
        /// <b>(2)</b>     b3: trailing part of number 7 and leading part of number 6.
        ///     b2: trailing part of number 7 and leading part of number 6.
        ///     b1: trailing part of number 7 and leading part of number 6.
        ///     b0: trailing part of number 7.
        ///     
        /// <b>(3)</b>     b3: number 6.
        ///     b2: number 6.
        ///     b1: number 6.
        ///     b0: -.
        /// </code>
        /// 
        /// 1. In order to extract both (7&amp;6)
        /// First I take the memory lines that contain 7 and 6: memLines{(1),(2),(3)}
        /// Second, apply GetValueFromMemory(memLines, 3, 9)
        /// 
        /// To access memory line (1), we take the message and apply the GetStartingIntex which tells us that 
        /// 7 is in memory line (0), thus index = 3.
        /// Then, the number of memory lines is calculated to determine how many memory lines contain bits 3 to 9
        /// which is 3, thus initializing an array of bytes of 3 lines.
        /// 
        /// 2.a. Example of 7
        /// <b>(1), (2), (3)</b>     7bits = 22/4 = 1011/0110
        /// 
        /// 2.b. Example of 6
        /// <b>(1)</b>    Startin index = 9/4 = 2(2-bits are therefore not to be taken)
        /// <b>(2), (3)</b>    6 = 11/01 (0)|(0)|(0000 1011/0110) >> 2 = 0000 0010
        ///          OR                                        = 110
        /// <b>(3)</b>    6 = (0000 1011/0110 1100) >> 5 = 0000 0101 = 101
        /// </example>
        /// </remarks>
        public int GetValueFromMemory(int[] aMemLines, int aStartBit, int aEndBit)
        {
            // Validation happens before anything is read. A start above the end, or an array
            // shorter than the number of lines the range spans, throws ArgumentException.
            CheckBitNumbers(aStartBit, aEndBit);
            // Positions inside the first and last line. With width 4 and bits 3 to 9 these are 3
            // and 1, spread over 3 lines.
            int startIndex = ConvertBitNumberToIndex(aStartBit);
            int endIndex = ConvertBitNumberToIndex(aEndBit);
            int nbrOfLines = GetNumberOfMemLines(aStartBit, aEndBit);
            // Arrays longer than nbrOfLines pass this check; only the first nbrOfLines are used.
            CheckArraySize(aMemLines, nbrOfLines);
            aMemLines = aMemLines.Take(nbrOfLines).ToArray();
            int returnBits;
            // With one line the whole range lies inside it, so a single masked extract is enough.
            if (aMemLines.Length == 1)
            {
                // Extracts bits startIndex..endIndex of the only line and shifts them down to bit
                // 0.
                returnBits = GetValueFromMemory(aMemLines[0], startIndex, endIndex);
            }
            else
            {
                // calculation of first part (7) is 2.a
                int first = GetValueFromMemory(aMemLines[0], startIndex, _MemoryWidth - 1);
                // calculation of the leading part of (6)
                for (int i = 1; i < aMemLines.Length - 1; i++)
                {
                    int individual = aMemLines[i] << _MemoryWidth * i - startIndex;
                    first = first | individual;
                }
                // Last, the individual number
                int twoLines = GetValueFromMemory(aMemLines[aMemLines.Length - 1], 0, endIndex);
                // The last line contributes bits 0..endIndex, shifted above everything gathered so
                // far. With width 4 and bits 3 to 9 the shift is 4 * 2 - 3 = 5, which places its
                // two bits as value bits 5 and 6.
                int secondSeg = twoLines << _MemoryWidth * (aMemLines.Length - 1) - startIndex;
                // The pieces don't overlap, because each shift starts exactly where the previous
                // piece ends, so OR joins them into one value.
                returnBits = first | secondSeg;
            }
            return returnBits;
        }

        /// <summary>
        /// Extracts the value in the indicated bits from one memory line.
        /// </summary>
        /// <param name="aMemLine">line of a memory that you want to extract the values from</param>
        /// <param name="aStartIndex">index of the bit (within the memory line) for which you want to extract the value </param>
        /// <param name="aEndIndex">index of the last bit (within the memory line) that you want to extract</param>
        /// <returns>bits as int</returns>
        public int GetValueFromLine(int aMemLine, int aStartIndex, int aEndIndex)
        {
            // Public entry to the private single-line extractor. Indices are positions within the
            // line, not absolute bit numbers; both must lie in 0..width-1, with start not above
            // end.
            return GetValueFromMemory(aMemLine, aStartIndex, aEndIndex);
        }

        /// <summary>
        /// Put a value into a memory line.
        /// </summary>
        /// <param name="aMemLine">memory line into which you want to add the value</param>
        /// <param name="aData">value that you want to add</param>
        /// <param name="aStartIndex">index of the bit (within the memory line) where you want to add the value</param>
        /// <param name="aEndIndex">index of the last bit (within the memory line) where you want to add the value</param>
        /// <returns></returns>
        public int PutValueIntoLine(int aMemLine, int aData, int aStartIndex, int aEndIndex)
        {
            // Public entry to the private single-line writer. It returns the new line value and
            // changes nothing else, so the caller must store the result.
            return PutValueIntoMemory(aMemLine, aData, aStartIndex, aEndIndex);
        }

        /// <summary>
        /// Puts the value into the indicated bits of a line of memory. Only takes into account the received
        /// memory bytes and not the whole memory.
        /// </summary>
        /// <param name="aMemBytes">memory</param>
        /// <param name="aData">value that you want to set</param>
        /// <param name="aStartBit">first bit where you want to place the value</param>
        /// <param name="aEndBit">last bit where you want to place the value</param>
        /// <returns></returns>
        public byte[] PutValueIntoMemory ( byte[] aMemBytes, int aData, int aStartBit, int aEndBit )
        {
            // Widens the bytes so the int[] writer can be reused; that writer returns new lines
            // rather than changing this array.
            int[] memBits = new int[aMemBytes.Length];
            for ( int i = 0; i < aMemBytes.Length; i++ )
            {
                memBits[i] = (byte)aMemBytes[i];
            }
            // The array is expected to start with the line that holds aStartBit. The result has
            // one element per line the range spans.
            int[] writableMemBits = PutValueIntoMemory ( memBits, aData, aStartBit, aEndBit );
            byte[] writableMemBytes = new byte[writableMemBits.Length];
            for ( int i = 0; i < writableMemBits.Length; i++ )
            {
                // The (byte) cast keeps the low 8 bits of each returned line.
                writableMemBytes[i] = (byte)writableMemBits[i];
            }
            return writableMemBytes;
        }

        /// <summary>
        /// Inserts the value in the indicated bits into a line of memory. Takes the entire memory into account for doing this.
        /// This means that this method takes the indicated bits and extracts the memory lines that contain them.
        /// </summary>
        /// <param name="aMemBytes">memory</param>
        /// <param name="aData">data that you want to insert</param>
        /// <param name="aStartBit">start bit where you want to place the data</param>
        /// <param name="aEndBit">last bit where you want to place the data</param>
        /// <returns></returns>
        public byte[] PutValueIntoEntireMemory(byte[] aMemBytes, int aData, int aStartBit, int aEndBit)
        {
            // The writer works on a copy of the covering lines, so any validation exception is
            // thrown before aMemBytes is touched.
            byte[] memLines = SelectMemoryLines(aMemBytes, aStartBit, aEndBit);

            // Receives the rewritten lines in the same order, beginning with the line of
            // aStartBit.
            memLines = PutValueIntoMemory(memLines, aData, aStartBit, aEndBit);

            // update the whole memory with the new values
            byte[] newMemory = aMemBytes;
            // newMemory refers to the caller's array, not a copy, so the loop below changes
            // aMemBytes in place. Lines are written back from the address of aStartBit.
            int startAddr = GetStartingAddress(aStartBit);

            for (int i = 0; i < memLines.Length; i++)
            {
                newMemory[startAddr + i] = memLines[i];
            }

            // Returns the same reference that was passed in.
            return newMemory;
        }

        /// <summary>
        /// Inserts a signed value using the correct two's complement representation.
        /// </summary>
        /// <param name="aMemBytes"></param>
        /// <param name="aData"></param>
        /// <param name="aStartBit"></param>
        /// <param name="aEndBit"></param>
        /// <returns></returns>
        public byte[] PutSignedValueIntoEntireMemory ( byte[] aMemBytes, int aData, int aStartBit, int aEndBit )
        {
            // Uses the same slice, write and copy-back sequence as PutValueIntoEntireMemory, but
            // the value is first encoded as two's complement for the field width.
            byte[] memLines = SelectMemoryLines ( aMemBytes, aStartBit, aEndBit );

            memLines = PutSignedValueIntoMemory ( memLines, aData, aStartBit, aEndBit );

            // update the whole memory with the new values
            byte[] newMemory = aMemBytes;
            // As above, the caller's array itself is updated and returned.
            int startAddr = GetStartingAddress ( aStartBit );

            for ( int i = 0; i < memLines.Length; i++ )
            {
                newMemory[startAddr + i] = memLines[i];
            }

            return newMemory;
        }

        /// <summary>
        /// Inserts a signed value using the correct two's complement representation.
        /// </summary>
        /// <param name="aMemBytes"></param>
        /// <param name="aData"></param>
        /// <param name="aStartBit"></param>
        /// <param name="aEndBit"></param>
        /// <returns></returns>
        public byte[] PutSignedValueIntoMemory ( byte[] aMemBytes, int aData, int aStartBit, int aEndBit )
        {
            // The field width is inclusive: bits 4 to 7 give 4 bits, so -3 becomes 13 (binary
            // 1101) before the unsigned writer places it. Out-of-range values are encoded as 0 and
            // written as 0.
            int input = ConvertSignedValueToMemoryInput ( aData, aEndBit - aStartBit + 1 );
            return PutValueIntoMemory ( aMemBytes, input, aStartBit, aEndBit );
        }

        /// <summary>
        /// Interprets the data as a two's complement value of the indicated bit size:
        /// if the MSB is "1", the value is negative.
        /// </summary>
        /// <param name="aData"></param>
        /// <param name="aBitSize"></param>
        /// <returns></returns>
        public int ConvertMemoryOutputToSignedValue ( int aData, int aBitSize )
        {
            // When aData fits in aBitSize bits, shifting right by size - 1 leaves only the sign
            // bit. With size 4 and data 13 (1101) this gives 1.
            int signed = aData >> ( aBitSize - 1 );
            // The mask 2^(size-1) - 1 keeps the remaining bits; for 1101 these are 101 = 5.
            int outputData = aData & (int)( Math.Pow ( 2, ( aBitSize - 1 ) ) - 1 );
            // A set sign bit weighs -2^(size-1), so 5 - 8 = -3. With the sign bit clear, the value
            // is returned unchanged.
            if ( signed == 1 ) outputData -= (int)( Math.Pow ( 2, ( aBitSize - 1 ) ) );
            return outputData;
        }

        /// <summary>
        /// If the input is negative, converts it to its two's complement representation.
        /// Values outside the range of the indicated bit size result in 0.
        /// </summary>
        /// <param name="aData"></param>
        /// <param name="aBitSize"></param>
        /// <returns></returns>
        public int ConvertSignedValueToMemoryInput ( int aData, int aBitSize )
        {
            // Stays 0 when aData falls into the empty branch below.
            int inputData = 0;
            // The representable range is -2^(size-1) to 2^(size-1) - 1. For 4 bits this is -8..7,
            // so 8 or -9 leave the result at 0.
            if ( aData >= Math.Pow ( 2, ( aBitSize - 1 ) ) || aData < -( Math.Pow ( 2, ( aBitSize - 1 ) ) ) )
            {
            }
            else
            {
                // Non-negative values in range already have the correct bit pattern.
                if ( aData >= 0 )
                    inputData = aData;
                else
                {
                    // Adding the negative value to 2^(size-1) gives the low bits; for 4 bits and
                    // -3 this is 8 - 3 = 5.
                    inputData = (int)( Math.Pow ( 2, ( aBitSize - 1 ) ) ) + aData;
                    // Setting the sign bit completes the pattern: 5 | 8 = 13, binary 1101, which
                    // ConvertMemoryOutputToSignedValue turns back into -3. For -8 the result is 0
                    // | 8 = 1000.
                    inputData = inputData | (int)( Math.Pow ( 2, ( aBitSize - 1 ) ) );
                }
            }
            return inputData;
        }

        /// <summary>
        /// Puts a value in the indicated bits into a a line of memory.
        /// </summary>
        /// <param name="aMemLines">array of ints that represents a part of the memory</param>
        /// <param name="aData">data that you want to insert</param>
        /// <param name="aStartBit">start bit where you want to place the data</param>
        /// <param name="aEndBit">last bit where you want to place the data</param>
        /// <returns>the new memory</returns>
        public int[] PutValueIntoMemory ( int[] aMemLines, int aData, int aStartBit, int aEndBit )
        {
            // The checks run in the same order as in the int[] reader, so bad ranges or short
            // arrays throw before anything is built.
            CheckBitNumbers ( aStartBit, aEndBit );
            int startIndex = ConvertBitNumberToIndex ( aStartBit );
            int endIndex = ConvertBitNumberToIndex ( aEndBit );
            int nbrOfLines = GetNumberOfMemLines ( aStartBit, aEndBit );
            CheckArraySize ( aMemLines, nbrOfLines );
            aMemLines = aMemLines.Take ( nbrOfLines ).ToArray ();
            // The available bits are endIndex + width * (array length - 1) - startIndex + 1. With
            // width 8 and bits 5 to 10 that is 2 + 8 - 5 + 1 = 6, so data up to 63 is accepted and
            // 64 throws.
            CheckDataWidth ( aData, ( endIndex + _MemoryWidth * ( aMemLines.Length - 1 ) ) - startIndex + 1 );

            // Usefull data into list
            List<int> usefullData = new List<int> ();
            // With one line, the data is written into bits startIndex..endIndex and the line's
            // other bits are kept.
            if ( aMemLines.Length == 1 )
            {
                int modLine = PutValueIntoMemory ( aMemLines[0], aData, startIndex, endIndex );
                usefullData.Add ( modLine );
            }
            else
            {
                // The number of value bits the first line can hold, from startIndex up to its top
                // bit; with width 8 and startIndex 5 that is 3.
                int relSecondByteStartIndex = _MemoryWidth - startIndex;
                // The lowest bits of the value go into the first line, matching the little-endian
                // order used for reading. For data 43 (101011) this is 011 = 3, placed at indices
                // 5..7.
                int portion = GetPartFromValue ( aData, 0, ( relSecondByteStartIndex - 1 ) );
                int firstByte = PutValueIntoMemory ( aMemLines[0], portion, startIndex, _MemoryWidth - 1 );
                usefullData.Add ( firstByte );
                int newRelSecondByteStartIndex = relSecondByteStartIndex;
                for ( int i = 1; i < aMemLines.Length - 1; i++ )
                {
                    // Middle lines lie entirely inside the range, so each one becomes the next
                    // width bits of the value and its old content is dropped.
                    int nPortion = GetPartFromValue ( aData, newRelSecondByteStartIndex, ( newRelSecondByteStartIndex + _MemoryWidth - 1 ) );
                    usefullData.Add ( nPortion );
                    // Advances the read position in aData by one line's worth of bits.
                    newRelSecondByteStartIndex += _MemoryWidth;
                }

                // The last line gets the remaining endIndex + 1 bits. For data 43 these are bits
                // 3..5, 101 = 5, placed at indices 0..2, while bits 3..7 of that line are kept.
                int lastByte = GetPartFromValue ( aData, newRelSecondByteStartIndex, ( newRelSecondByteStartIndex + endIndex ) );
                int lMemLine = PutValueIntoMemory ( aMemLines[aMemLines.Length - 1], lastByte, 0, endIndex );
                usefullData.Add ( lMemLine );
            }
            // Returns new line values; aMemLines itself is never written.
            return usefullData.ToArray ();

        }

        /// <summary>
        /// Takes only the needed lines from the memory.
        /// </summary>
        /// <param name="aMemBytes"></param>
        /// <param name="aStartBit"></param>
        /// <param name="aEndBit"></param>
        /// <returns></returns>
        private byte[] SelectMemoryLines(byte[] aMemBytes, int aStartBit, int aEndBit)
        {
            // Same slicing as in GetValueFromEntireMemory: a copy of the lines starting at the
            // address of aStartBit. The count comes from GetNumberOfMemLines, which also rejects a
            // start bit above the end bit.
            int startAddr = GetStartingAddress(aStartBit);
            int nbrOfLines = GetNumberOfMemLines(aStartBit, aEndBit);
            byte[] memLines = new byte[nbrOfLines];
            for (int i = 0; i < nbrOfLines; i++) { memLines[i] = aMemBytes[startAddr + i]; }
            return memLines;
        }

        /// <summary>
        /// Takes an integer with maximum size of int, and returns the bits in the indicated portion.
        /// </summary>
        /// <param name="aMemLine">Memory line from which you want to extract the value</param>
        /// <param name="aStartIndex">bit index from which you want to extract values</param>
        /// <param name="aEndIndex">bit index until which you want to extract values</param>
        /// <returns>data</returns>
        private int GetValueFromMemory(int aMemLine, int aStartIndex, int aEndIndex)
        {
            // The line value must be below 2^width, and the indices must satisfy 0 <= start <= end
            // < width. Both checks throw before any bits are read.
            CheckMemoryWidth ( aMemLine );
            CheckIndices ( aStartIndex, aEndIndex );
            return GetPartFromValue(aMemLine, aStartIndex, aEndIndex);
        }

        /// <summary>
        /// Returns the value contained in the memory bits indicated by the start and end indices
        /// </summary>
        /// <param name="aValue">integer from which you want to extract the bits</param>
        /// <param name="aStartIndex">start index</param>
        /// <param name="aEndIndex">end index</param>
        /// <returns>value contained in a portion of a number</returns>
        /// <remarks><example><b>Example:</b>Let's assume that we have a memory of 8-bits, the number that we want to extract
        /// might be represented in just four bits and we will call them number 1, however, since there is space in the same
        /// memory line, we will use that space for another number that we will call number 2. Also let's say that number 2
        /// is being placed at the end of the mem line and don't occupy the entire line, since the line has a size of 8 and the
        /// value nee only 4 bits.</example>
        /// <br/>
        /// first memory line:
        /// <code>     b7: number 1.
        ///     b6: number 1.
        ///     b5: number 1.
        ///     b4: number 1.
        ///     b3: number 2.
        ///     b2: number 2.
        ///     b1: number 2.
        ///     b0: -.
        /// </code>
        /// <remarks>
        /// If GetValueFromMemory(aMemLine, 4, 6) then the value of number 2 returned is number 2 = 101.
        /// The only rule is to call the indexes from smaller to higher.
        /// </remarks>
        /// </remarks>
        private int GetPartFromValue(int aValue, int aStartIndex, int aEndIndex)
        {
            // Keeps only bits aStartIndex..aEndIndex, then shifts them down so the result starts
            // at bit 0. With 10110110, start 2 and end 4, the mask is 11100, the masked value is
            // 10100 and the result is 101 = 5.
            int data = GetMaskedArea(aValue, aStartIndex, aEndIndex);
            return (int)((uint)data >> aStartIndex);
        }

        /// <summary>
        /// Inserts a value of an indicated number of bits in an indicated position.
        /// </summary>
        /// <param name="aMemLine">memory line where you want to insert the value</param>
        /// <param name="aData">data that you want to insert</param>
        /// <param name="aStartIndex">start index where you want to place the data</param>
        /// <param name="aEndIndex">last index where you want to place the data</param>
        /// <returns>the modified memory</returns>
        private int PutValueIntoMemory(int aMemLine, int aData, int aStartIndex, int aEndIndex)
        {
            // The data must fit in end - start + 1 bits, the indices must lie within the line and
            // the line must be below 2^width; otherwise an exception is thrown before the new
            // value is built.
            CheckDataWidth ( aData, aEndIndex - aStartIndex + 1 );
            CheckIndices ( aStartIndex, aEndIndex );
            CheckMemoryWidth ( aMemLine );

            // Moves the data up into its slot.
            int intValue = aData << aStartIndex;
            // Keeps the bits below the slot. With aStartIndex 0 the mask is 2^0 - 2^0 = 0, so
            // nothing is kept.
            int lowArea = GetMaskedArea(aMemLine, 0, aStartIndex - 1);
            // Keeps the bits above the slot. The mask runs up to bit _MemoryWidth, one past the
            // top index; that bit is zero in any line that passed CheckMemoryWidth.
            int highArea = GetMaskedArea(aMemLine, aEndIndex + 1, _MemoryWidth );
            int newValue = highArea | intValue | lowArea;

            return newValue;
        }

        /// <summary>
        /// Return the memory area written between the indexes
        /// </summary>
        /// <param name="aArea"></param>
        /// <param name="aStartIndex"></param>
        /// <param name="aEndIndex"></param>
        /// <returns></returns>
        private int GetMaskedArea(int aArea, int aStartIndex, int aEndIndex)
        {
            // The mask has ones exactly at bits aStartIndex..aEndIndex, computed as 2^(end+1) -
            // 2^start. For start 2 and end 4 this is 32 - 4 = 28, binary 11100.
            int mask = (int)(long)(Math.Pow(2, (aEndIndex + 1)) - Math.Pow(2, aStartIndex));
            return (int)aArea & mask;
        }

        /// <summary>
        /// Calculates the memory bit number into its equivalent index.
        /// For example, if we talk about memory bit number 14 in a memory of 8,<br/>
        /// it refers to memory of the index 6 because we know that bits 8-15 refer to the<br/>
        /// index 1. Otherwise, if we talk about it in a memory of 32, it will refer to index 14.
        /// </summary>
        /// <param name="aBitNumber">a bit number starting at 0, as is usual in electronics</param>
        /// <returns>a index/position in which you can find this bit in the indicated memory width</returns>
        private int ConvertBitNumberToIndex(int aBitNumber)
        {
            // The remainder gives the position inside the line: bit 14 is index 6 with width 8 and
            // index 14 with width 32.
            return aBitNumber % _MemoryWidth;
        }

        /// <summary>
        /// Checks if a memory line does not exceeds the indicated memory width. For example, we talk<br/>
        /// about a memory line of 10 when using a memory width of 8. This is not allowed because it exceeds<br/>
        /// the limit.
        /// </summary>
        /// <param name="aMemLine">memory line</param>
        private void CheckMemoryWidth(int aMemLine)
        {
            // Uses log2. With width 8, a line of 255 passes (log2 is just under 8) and 256 throws
            // (log2 is exactly 8); 0 gives negative infinity and passes.
            if ( Math.Log ( aMemLine, 2 ) >= _MemoryWidth )
            {
                throw new ArgumentException ( string.Format ( "{0}: The received memory line is longer than the memory width itself. "
                    + "Memory width: {1}, memory line value: {2}.", GetType ().Name, _MemoryWidth, aMemLine ) );
            }
        }

        /// <summary>
        /// Checks if the indices are correct. For example the start index is not higher than the end index or<br/>
        /// is negative or if both indices are not bigger than the memory width.
        /// </summary>
        /// <param name="aStartIndex">start index</param>
        /// <param name="aEndIndex">end index</param>
        private void CheckIndices(int aStartIndex, int aEndIndex)
        {
            // The non-short-circuit | evaluates all three tests; a negative start, an end at or
            // above the width, or a start above the end throws.
            if ( aStartIndex < 0 | aEndIndex >= _MemoryWidth | aStartIndex > aEndIndex )
            {
                throw new IndexOutOfRangeException ( string.Format ( "{0}: The indices given as input arguments are erroneous. "
                    + "Start index: {1}, end index: {2} .", GetType ().Name, aStartIndex, aEndIndex ) );
            }
        }

        /// <summary>
        /// Checks if the size of an array is correct. To see what we mean by "correct" zee the description of the method
        /// <code>
        /// GetValueFromMemory(int[] aMemLines, int aStartBit, int aEndBit)
        /// </code>
        /// this method is called in it to perform a check of the array size.
        /// </summary>
        /// <param name="aMemLines">the memory lines array</param>
        /// <param name="aNbrOfLines">the number of lines that are expected to be there</param>
        private void CheckArraySize(int[] aMemLines, int aNbrOfLines)
        {
            // Empty arrays always throw; arrays longer than needed pass.
            if ( aMemLines.Length == 0 | aMemLines.Length < aNbrOfLines )
            {
                throw new ArgumentException ( string.Format ( "{0}: The received array of memory lines is too small. "
                    + "Expected length: {1}, received length: {2}", GetType ().Name, aNbrOfLines, aMemLines.Length ) );
            }
        }

        /// <summary>
        /// Checks if the data that you want to extract from memory (GetValueFromMemory...()) or write into it
        /// (PutValueIntoMemory...()), fits into the "slot" that you indicate with the indices of the bits.
        /// For example, if you want to write a value of 12, which takes 4-bits, onto bits 0 to 2 (3-bits)
        /// you will receive an error that says that this is not possible because in the "available" memory, there
        /// is only space for 3-bits.
        /// </summary>
        /// <param name="aData">data that you want to extract from memory or write into it</param>
        /// <param name="aMaxSize">number of bits available for extracting or writing the data</param>
        private void CheckDataWidth(int aData, int aMaxSize)
        {
            // Same log2 test as CheckMemoryWidth. 12 in 3 bits throws because log2 12 is about
            // 3.58, 7 passes at about 2.81, 8 throws at exactly 3, and 0 passes.
            if ( Math.Log ( aData, 2 ) >= aMaxSize)
            {
                throw new ArgumentException ( string.Format ( "{0}: The received data needs more memory space than the specified indices allow. "
                    + "Data: {1}, number of available bits: {2}.", GetType ().Name, aData, aMaxSize ) );
            }
        }

        /// <summary>
        /// Checks whether a start bit number is no bigger than the end bit number.
        /// </summary>
        /// <param name="aStartBit">start bit number</param>
        /// <param name="aEndBit">end bit number</param>
        private void CheckBitNumbers(int aStartBit, int aEndBit)
        {
            // Equal start and end bits are allowed and mean a single bit.
            if ( aStartBit > aEndBit )
            {
                throw new ArgumentException ( string.Format ( "{0}: The received bit numbers are erroneous. "
                    + "The start bit number ({1}) cannot be bigger than the end bit number ({2}).",
                    GetType ().Name, aStartBit, aEndBit ) );
            }
        }
    }
}
