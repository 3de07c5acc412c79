/*
 * Defines the CRC contract used by the IoWarrior transfer paths, and one implementation that adds
 * nothing to outgoing data and checks incoming data in 3-byte blocks of two data bytes plus one
 * CRC byte. A 256-entry table built at construction reduces each block's CRC to two lookups. After
 * every block is checked, the CRC bytes are removed in place from the caller's ComData.
 */
using System;

namespace SensorViewer
{
    public abstract class CrcCalculator : ICloneable
    {
        public abstract Object Clone();

        /// <summary>
        /// This method adds crcs to the data payload.
        /// In order to emulate the firmware behavior, a copy of the data must be given as argument.
        /// </summary>
        public abstract void AddCrcToOutgoingData(ComData aComData);
        /// <summary>
        /// ComHwIoWarrior calls it only after a successful receive and returns its result as the
        /// frame's result.
        /// </summary>
        public abstract AppLayerError.Type CheckAndRemoveCrcFromIncomingData(ComData aComData);
        
        /// <summary>
        /// Maps a payload size to the number of bytes to request from the bus; ComHwIoWarrior
        /// checks the result against its limits of 1 to 255 or 1 to 6.
        /// </summary>
        public abstract int GetInputFrameSizeWithCrc(int aSizeWithoutCrc);
    }

    public class CrcCalculatorAriel : CrcCalculator
    {
        /// <summary>
        /// Built by Initialize for each instance: entry i is the CRC of the single byte i, starting
        /// from zero.
        /// </summary>
        private byte[] _CrcLookup;

        /// <summary>
        /// The copy builds its own table rather than sharing this one.
        /// </summary>
        public override Object Clone()
        {
            CrcCalculatorAriel tmpCrcCalculator = new CrcCalculatorAriel();
            tmpCrcCalculator.Initialize();
            return tmpCrcCalculator;
        }

        public CrcCalculatorAriel()
        {
            Initialize();
        }

        public override void AddCrcToOutgoingData(ComData aComData)
        {
            // no so CRC in sensor outgoing data...
        }

        public override AppLayerError.Type CheckAndRemoveCrcFromIncomingData(ComData aComData)
        {
            AppLayerError.Type tmpRet = AppLayerError.Type.NoError;
            // Throws unless the data splits into whole 3-byte blocks; an empty list has zero
            // blocks and returns NoError unchanged.
            if (aComData.Data.Count % 3 != 0)
            {
                throw new System.Exception("CrcCalculatorAriel.CheckAndRemoveCrcFromIncomingData: the size of the incoming data must be divisible by 3, because every third byte is a CRC byte.");
            }
            else
            {
                int tmpBlocks = aComData.Data.Count / 3;
                for (int i = 0; i < tmpBlocks; i++)
                {
                    // Any mismatching block sets CrcMismatch, but checking continues, so every
                    // block is examined before the CRCs are removed.
                    if (CalcBlockCrc(aComData.Data[i * 3], aComData.Data[i * 3 + 1]) != aComData.Data[i * 3 + 2])
                    {
                        tmpRet = AppLayerError.Type.CrcMismatch;
                    }
                }
                // Each removal shifts later bytes left by one, so block i's CRC sits at (i+1)*2:
                // for 6 bytes, removing index 2 and then index 4 leaves the four data bytes.
                for (int i = 0; i < tmpBlocks; i++)
                {
                    aComData.Data.RemoveAt((i + 1) * 2);
                }
            }

            return tmpRet;

        }

        public override int GetInputFrameSizeWithCrc(int aSizeWithoutCrc)
        {
            // Every 2 data bytes gain one CRC byte, so 4 becomes 6; odd sizes throw.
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
                        // When the top bit is set, the shift reaches bit 8 and the XOR with 0x131
                        // clears it again, so the value stays within a byte; for 0x80 this step
                        // gives 0x31.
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

        /// <summary>
        /// The running CRC starts at zero, so the first lookup uses the first byte directly and the
        /// second uses the second byte XORed with that result.
        /// </summary>
        private byte CalcBlockCrc(byte aFirstByte, byte aSecondByte)
        {
            byte tmpCRC = 0;
            tmpCRC = _CrcLookup[(aFirstByte ^ tmpCRC)];
            tmpCRC = _CrcLookup[(aSecondByte ^ tmpCRC)];

            return tmpCRC;
        }
    }
}
