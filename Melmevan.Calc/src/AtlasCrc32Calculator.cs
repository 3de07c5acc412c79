using Melmevan.Crc;

namespace Melmevan.Calc
{
    /// <summary>
    /// Packs a word array into a 32-bit CRC returned as two 16-bit words.
    /// </summary>
    public class AtlasCrc32Calculator
    {
        private readonly CrcTool _crcCalculator;

        public AtlasCrc32Calculator()
        {
            _crcCalculator = new CrcTool(CrcCode.Crc32Ieee8023);
        }

        public ushort[] CalculateCrc(ushort[] eepromData)
        {
            //individiual bits need to be reversed for each byte internally
            //following implementation needs to be adapted in case above statement should be incorrect
            byte[] dataBuff = new byte[eepromData.Length * 2];

            for (int i = 0; i < eepromData.Length; i++)
            {
                // Each word is split into high byte first, then low byte.
                byte dataLower = (byte)((eepromData[i] >> 8) & 0xFF);//take bits from 8 to 15
                byte dataUpper = (byte)(((eepromData[i] << 8) & 0xFF00) >> 8); //take bits from 0 to 7
                dataBuff[2 * i] = 0;
                dataBuff[2 * i + 1] = 0;

                for (int j = 0; j < 8; j++)
                {
                    // Reverses the bit order within each byte. For example, 0x01 becomes 0x80.
                    dataBuff[2 * i] += (byte)(((dataLower >> (7 - j)) & 1) * (1 << j));
                    dataBuff[2 * i + 1] += (byte)(((dataUpper >> (7 - j)) & 1) * (1 << j));
                }
            }

            // The result is XORed with 0xFFFFFFFF after CrcTableFast.
            uint crc = (uint)(_crcCalculator.CrcTableFast(dataBuff) ^ 0xffffffff);
        
            ushort crc32Msb = 0;
            ushort crc32Lsb = 0;

            // Each half is bit-reversed as well. Bit 31 of the CRC lands in bit 0 of the high
            // word, and bit 15 lands in bit 0 of the low word.
            for (int bIndMsb = 0; bIndMsb < 16; bIndMsb++)
            {
                crc32Msb +=
                    (ushort)(((crc >> (31 - bIndMsb)) & 1) * (1 << bIndMsb));

                crc32Lsb +=
                    (ushort)(((crc >> ((15 - bIndMsb))) & 1) * (1 << bIndMsb));
            }

            // The low word comes first.
            return new ushort[] { crc32Lsb, crc32Msb }; //32-bit CRC
        }
    }
}
