using System;
using System.Collections.Generic;
using System.Linq;

namespace Melmevan.Calc
{
    /// <summary>
    /// Base for 16-bit CRC classes that share a 256-entry table built by bitwise division.
    /// </summary>
    public abstract class CRC_Base
    {
        /// <summary>
        /// The table must already hold at least 256 slots, since it is written by index and never
        /// resized.
        /// </summary>
        protected static void PrecomputeLookUpTable(IList<ushort> lookUpTable, ushort generatorPoly)
        {
            for (int i = 0; i < 256; i++)
            {
                lookUpTable[i] = ShiftRegisterCRCComputation(Convert.ToByte(i), generatorPoly);
            }
        }

        /// <summary>
        /// Feeds the 8 index bits MSB first, then 16 zero bits, so the register holds the full
        /// remainder of index times x^16.
        /// </summary>
        private static ushort ShiftRegisterCRCComputation(byte aIndex, ushort generatorPoly)
        {
            ushort xTemp = 0;

            for (int i = 0; i < 24; i++)
            {
                //Get MSBit from register
                byte registerMSB = (byte)((xTemp >> 15) & 1);

                //Compute new Register LSB: 
                if (i < 8)
                {
                    xTemp = (ushort)(((xTemp << 1) | (((aIndex >> (7 - (i))) & 1))) & 0xFFFF);
                }
                else
                {
                    xTemp = (ushort)((xTemp << 1) & 0xFFFF);
                }

                // if MSBit is 1, shift remaining register bits 1 bit left and XOR with generatorPolynome
                if (registerMSB == 1)
                {
                    // The top bit was captured before the shift, so the XOR applies only when a 1
                    // leaves the 16-bit register.
                    xTemp = (ushort)((xTemp ^ generatorPoly) & 0xFFFF);
                }
            }

            return xTemp; //return CRC16, fill msb with 0   
        }
    }
}
