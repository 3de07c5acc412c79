/*
 * Forces the parity of a 16-bit word by toggling bit 15. The XOR shifts by 1, 2, 4 and 8 leave the
 * parity of all 16 bits in bit 0, and bit 15 flips when that parity differs from the request; Even
 * means an even count of ones.
 */
namespace Melmevan.Calc
{
    public static class ParityHelper
    {
        public enum Parity
        {
            Odd = 0,
            Even = 1
        }

        public static void CalculateParity(ref ushort value, Parity parity)
        {
            ushort tmp = 0;
            ushort shift = 0;

            tmp = value;
            shift = (ushort)(tmp >> 1);
            tmp ^= shift;
            shift = (ushort)(tmp >> 2);
            tmp ^= shift;
            shift = (ushort)(tmp >> 4);
            tmp ^= shift;
            shift = (ushort)(tmp >> 8);
            tmp ^= shift;

            if (((tmp & 0x01) == 0) ^ (parity == Parity.Even))
            {
                //change parity bit 
                value ^= 0x8000;
            }
        }
    }
}
