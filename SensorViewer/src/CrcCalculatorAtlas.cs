/*
 * Implements the same CRC scheme as CrcCalculatorAriel. Outgoing data gets no CRC, and incoming
 * data is checked in 3-byte blocks of two data bytes plus one table-driven CRC byte. The CRC bytes
 * are then removed in place.
 */
using System;

namespace SensorViewer
{
    public class CrcCalculatorAtlas : CrcCalculator
    {
        private byte[] _CrcLookup;

        public override Object Clone()
        {
            CrcCalculatorAtlas tmpCrcCalculator = new CrcCalculatorAtlas();
            tmpCrcCalculator.Initialize();
            return tmpCrcCalculator;
        }

        public CrcCalculatorAtlas()
        {
            Initialize();
        }

        public override void AddCrcToOutgoingData(ComData aComData)
        {
            // no so CRC in sensor outgoing data...
        }

        /// <summary>
        /// Throws unless the count is a multiple of 3; every block is checked before any removal,
        /// and CrcMismatch is returned while the CRC bytes are still stripped.
        /// </summary>
        public override AppLayerError.Type CheckAndRemoveCrcFromIncomingData(ComData aComData)
        {
            AppLayerError.Type tmpRet = AppLayerError.Type.NoError;
            if (aComData.Data.Count % 3 != 0)
            {
                throw new System.Exception("CrcCalculatorAtlas.CheckAndRemoveCrcFromIncomingData: the size of the incoming data must be divisible by 3, because every third byte is a CRC byte.");
            }
            else
            {
                int tmpBlocks = aComData.Data.Count / 3;
                for (int i = 0; i < tmpBlocks; i++)
                {
                    if (CalcBlockCrc(aComData.Data[i * 3], aComData.Data[i * 3 + 1]) != aComData.Data[i * 3 + 2])
                    {
                        tmpRet = AppLayerError.Type.CrcMismatch;
                    }
                }
                for (int i = 0; i < tmpBlocks; i++)
                {
                    // Removals shift the list, so indices 2, 4, 6 and so on reach successive CRC
                    // bytes: 9 bytes lose indices 2, 4 and 6, leaving 6 data bytes.
                    aComData.Data.RemoveAt((i + 1) * 2);
                }
            }

            return tmpRet;

        }

        /// <summary>
        /// Adds one CRC byte per two data bytes, so 6 becomes 9; odd sizes throw.
        /// </summary>
        public override int GetInputFrameSizeWithCrc(int aSizeWithoutCrc)
        {
            if (aSizeWithoutCrc % 2 != 0)
            {
                throw new System.Exception("CrcCalculator.GetInputFrameSizeWithCrc: the size of the incoming data must be divisible by 2, because every third byte is a CRC byte.");
            }
            else
            {
                return aSizeWithoutCrc + aSizeWithoutCrc / 2;
            }

        }

        private void Initialize()
        {
            this._CrcLookup = new byte[256];
            for (int i = 0; i < 256; i++)
            {
                byte tmp = Convert.ToByte(i);
                for (byte bit = 8; bit > 0; bit--)
                {
                    if ((tmp & 0x80) != 0)
                    {
                        // The XOR with 0x131 clears the bit shifted into position 8, keeping the
                        // result inside Convert.ToByte's range.
                        tmp = Convert.ToByte((tmp << 1) ^ 0x131);
                    }
                    else
                    {
                        tmp = Convert.ToByte(tmp << 1);
                    }
                }
                _CrcLookup[i] = tmp;
            }
        }

        private byte CalcBlockCrc(byte aFirstByte, byte aSecondByte)
        {
            byte tmpCRC = 0;
            // Two chained lookups fold the block's two bytes into one CRC byte, starting from
            // zero.
            tmpCRC = _CrcLookup[(aFirstByte ^ tmpCRC)];
            tmpCRC = _CrcLookup[(aSecondByte ^ tmpCRC)];

            return tmpCRC;
        }
    }
}
