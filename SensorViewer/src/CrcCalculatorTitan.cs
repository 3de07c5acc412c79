using System;

namespace SensorViewer
{
    /// <summary>CRC8 CRC calculator for Titan.</summary>
    /// <remarks>CRC is calculated using a lookup table instead of a shift register.
    /// Note that not all interfaces/commands within Taifun use interface byte stuffing for CRC.</remarks>
    //##ModelId=4C2F55250186
    public class CrcCalculatorTitan : CrcCalculator
    {
        /// <summary>Lookup table.</summary>
        private byte[] _CrcLookup;

        //##ModelId=4C2F553C02D5
        /// <summary>Creates a copy of the calculator.</summary>
        /// <returns>Copy of the CRC calculator object.</returns>
        public override object Clone()
        {
            // Initialize() already runs in the constructor, so calling it again here only rebuilds
            // the same table.
            CrcCalculatorTitan new_obj = new CrcCalculatorTitan();
            new_obj.Initialize();
            return new_obj;
        }

        //##ModelId=4C2F5544013F
        /// <summary>Create a new CRC calculator for Titan.</summary>
        /// <remarks>Note: the CRC calculator creates a lookup table that could 
        /// be used for other CRC calculators as well.</remarks>
        public CrcCalculatorTitan()
        {
            this.Initialize();
        }

        //##ModelId=4C2F566002A2
        /// <summary>Adds CRC data to the outgoing frame.</summary>
        /// <param name="aComData">Data part of outgoing frame.</param>
        /// <remarks>Not used for Titan (CRC byte is stuffed after every byte of the payload).</remarks>
        public override void AddCrcToOutgoingData(ComData aComData)
        {
        }

        //##ModelId=4C2F565F000A
        /// <summary>Checks the CRC data of the incoming data and removes this data from the incoming data.</summary>
        /// <param name="aComData">Data part of incoming frame (input and output).</param>
        /// <returns>AppLayerError.Type.NoError: no error, 
        /// AppLayerError.Type.CrcMismatch: CRC mismatch</returns>
        /// <remarks>Format of the incoming data: 
        /// [data, data (big endian), crc, data, data (big endian), crc, ...]
        /// data: unsigned int16, crc: byte</remarks>
        public override AppLayerError.Type CheckAndRemoveCrcFromIncomingData(ComData aComData)
        {
            AppLayerError.Type err = AppLayerError.Type.NoError;
            int nbr_blocks;

            // The size is checked before anything is touched, so a wrongly sized frame is left
            // unchanged when the exception is thrown.
            if (aComData.Data.Count % 3 != 0)
            {
                throw (new Exception("CrcCalculatorTitan.CheckAndRemoveCrcFromIncomingData: the size of the incoming data must be divisible by 3, because every third byte is a CRC byte."));
            }

            // calc CRC
            nbr_blocks = aComData.Data.Count / 3;
            for (int b = 0; b < nbr_blocks; b++)
            {
                // A mismatch does not stop the loop. Every block is checked, and the CRC bytes are
                // removed even when the result is CrcMismatch.
                if (CalcBlockCrc(aComData.Data[b * 3], aComData.Data[b * 3 + 1]) !=
                    aComData.Data[b * 3 + 2]) err = AppLayerError.Type.CrcMismatch;
            }

            // remove crc
            for (int b = 0; b < nbr_blocks; b++)
            {
                // Each earlier removal shifts the data left, so the CRC of block b is at (b + 1) *
                // 2. Example: 6 bytes become [d0,d1,d2,d3].
                aComData.Data.RemoveAt((b + 1) * 2);
            }
            return (err);
        }

        //##ModelId=4C2F567D0186
        /// <summary>Returns the frame size including CRC bytes.</summary>
        /// <param name="aSizeWithoutCrc">Frame size without CRC bytes.</param>
        /// <returns>Frame size with CRC bytes.</returns>
        public override int GetInputFrameSizeWithCrc(int aSizeWithoutCrc)
        {
            if (aSizeWithoutCrc % 2 != 0)
            {
                throw (new Exception("CrcCalculator.GetInputFrameSizeWithCrc: the size of the incoming data must be divisible by 2, because every third byte is a CRC byte."));
            }
            // Example: 8 data bytes give 8 + 4 = 12 bytes with CRC.
            return (aSizeWithoutCrc + aSizeWithoutCrc / 2);
        }

        //##ModelId=4C2F55780060
        /// <summary>Initializes the CRC calculator.</summary>
        private void Initialize()
        {
            // init lookup table for fast CRC calc
            _CrcLookup = new byte[256];
            for (int b = 0; b < 256; b++)
            {
                byte B = Convert.ToByte(b);
                for (byte v = 8; v > 0; v--)
                {
                    if ((B & 0x80) != 0)
                    {
                        // The 0x100 bit of 0x131 clears the bit shifted out, so Convert.ToByte
                        // receives a value of at most 255.
                        B = Convert.ToByte((B << 1) ^ 0x131);
                    }
                    else
                    {
                        B = Convert.ToByte(B << 1);
                    }
                }
                _CrcLookup[b] = B;
            }
        }

        //##ModelId=4C2F55700312
        /// <summary>Calculates the crc data for a block of 2 bytes.</summary>
        /// <param name="aFirstByte">First byte of the block.</param>
        /// <param name="aSecondByte">Second byte of the block.</param>
        /// <returns>CRC of the block.</returns>
        /// <remarks>Sometimes called 'Intermediate CRC protocol'.</remarks>
        private byte CalcBlockCrc(byte aFirstByte, byte aSecondByte)
        {
            // The register starts at 0x00 here, the same as Elara, not 0xFF as in Taifun.
            byte crc = 0x00;
            crc = _CrcLookup[aFirstByte ^ crc];
            crc = _CrcLookup[aSecondByte ^ crc];
            return (crc);
        }
    }
}
