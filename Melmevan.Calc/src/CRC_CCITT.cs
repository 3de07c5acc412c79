/*
 * Computes a 16-bit CRC with generator 0x1021 and start value 0xFFFF in a table-driven loop; the
 * 256-entry table is built once, in the static constructor, by the base class's bitwise routine.
 */
using System.Linq;
using Melmevan.Crc;

namespace Melmevan.Calc
{
    public class CRC_CCITT : CRC_Base
    {
        const ushort _GeneratorPoly = 0x1021;
        const ushort _InitRegValue = 0xFFFF; //empty register

        static readonly ushort[] _LookUpTable;

        static CRC_CCITT()
        {
            _LookUpTable = new ushort[256]; //empty lookup-table
            PrecomputeLookUpTable(_LookUpTable, _GeneratorPoly);
        }

        public ushort ComputeCRC(byte[] aData)
        {
            ushort[] xCurrentRegisterContent = new ushort[] { _InitRegValue };

            // The lazy Select reads the register only when each byte is fetched, which is after
            // the previous byte's update; an empty array returns 0xFFFF.
            foreach (byte b in aData.Select(aMValue => (byte)((((xCurrentRegisterContent[0] >> 8) & 0xFF) ^ aMValue))))
            {
                xCurrentRegisterContent[0] = (ushort)(xCurrentRegisterContent[0] << 8);
                xCurrentRegisterContent[0] = (ushort)(xCurrentRegisterContent[0] ^ _LookUpTable[b]);
            } // end for

            return xCurrentRegisterContent[0];
        }
    }
}
