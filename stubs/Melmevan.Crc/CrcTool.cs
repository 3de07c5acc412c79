/*
 * Stand-in for the maker's CRC tool library Melmevan.Crc (not to be had): the one CRC that
 * AtlasCrc32Calculator asks for, CRC-32 of IEEE 802.3 (reflected, polynomial 0xEDB88320,
 * initial value and final XOR 0xFFFFFFFF), computed with a lookup table.
 */
namespace Melmevan.Crc
{
    public enum CrcCode
    {
        Crc32Ieee8023
    }

    public class CrcTool
    {
        private readonly uint[] _table = new uint[256];

        public CrcTool(CrcCode code)
        {
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                _table[i] = c;
            }
        }

        public uint CrcTableFast(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
                crc = _table[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFF;
        }
    }
}
