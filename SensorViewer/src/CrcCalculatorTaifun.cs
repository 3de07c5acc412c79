using System;
using System.Collections.Generic;

namespace SensorViewer
{
    /// <summary>CRC8 CRC calculator for Taifun.</summary>
    /// <remarks>CRC is calculated using a lookup table instead of a shift register.
    /// Note that not all interfaces/commands within Taifun use interface byte stuffing for CRC.</remarks>
    //##ModelId=4945BC6D03B9
    public class CrcCalculatorTaifun : CrcCalculator
    {
        /// <summary>Lookup table.</summary>
        private byte[] _CrcLookup;

        //##ModelId=49482FC2028B
        /// <summary>Creates a copy of the calculator.</summary>
        /// <returns>Copy of the CRC calculator object.</returns>
        public override object Clone()
        {
            // Initialize() already runs in the constructor, so calling it again here only rebuilds
            // the same table.
            CrcCalculatorTaifun new_obj = new CrcCalculatorTaifun();
            new_obj.Initialize();
            return new_obj;
        }

        //##ModelId=4945BC80013C
        /// <summary>Create a new CRC calculator for Taifun.</summary>
        /// <remarks>Note: the CRC calculator creates a lookup table that could 
        /// be used for other CRC calculators as well.</remarks>
        public CrcCalculatorTaifun()
        {
            this.Initialize();
        }

        //##ModelId=4945BB1F00A5
        /// <summary>Adds CRC data to the outgoing frame.</summary>
        /// <param name="aComData">Data part of outgoing frame.</param>
        /// <exception cref="Exception">thrown when on error</exception>"
        public override void AddCrcToOutgoingData(ComData aComData)
        {
            // The first two bytes are the address pointer and get no CRC. Only the bytes after
            // them are grouped into CRC blocks.
            if (aComData.Data.Count < 2)
            {
                throw (new Exception("CrcCalculatorTaifun.AddCrcToOutgoingData: the minimum data size of the outgoing frame must be 2 (address pointer)."));
            }
            if (aComData.Data.Count % 2 == 0)
            {
                // Example: 6 bytes give 2 blocks after the address, and the frame grows to 2 + 2 *
                // 3 = 8 bytes.
                int size_of_payload = (aComData.Data.Count - 2) / 2;
                List<byte> new_out_data = new List<byte>();

                new_out_data.Add(aComData.Data[0]);
                new_out_data.Add(aComData.Data[1]);

                for (int b = 0; b < size_of_payload; b++)
                {
                    // add address data blocks
                    new_out_data.Add(aComData.Data[2 + b * 2]);
                    // The CRC is computed from the two bytes just copied. They sit at 2 + b * 3 in
                    // the new list because every earlier block has already gained a CRC byte.
                    new_out_data.Add(aComData.Data[2 + b * 2 + 1]);
                    // add CRC
                    new_out_data.Add(CalcBlockCrc(new_out_data[2 + b * 3], new_out_data[2 + b * 3 + 1]));
                }

                // replace original outgoing data with new data (incl. CRC)
                aComData.Data.Clear();
                for (int b = 0; b < new_out_data.Count; b++)
                {
                    // The caller's list is rebuilt in place rather than replaced, so references
                    // held to aComData.Data see the new frame.
                    aComData.Data.Add(new_out_data[b]);
                }
            }
            else
            {
                throw (new Exception("CrcCalculatorTaifun.AddCrcToOutgoingData: to calculate and add CRC data, the data part must be a multiple of 2."));
            }
        }

        //##ModelId=49483F7E03C9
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

            if (aComData.Data.Count % 3 == 0)
            {
                // calc CRC
                nbr_blocks = aComData.Data.Count / 3;
                for (int b = 0; b < nbr_blocks; b++)
                {
                    // A mismatch does not stop the loop. Every block is checked, and all CRC bytes
                    // are removed even when the result is CrcMismatch.
                    if (CalcBlockCrc(aComData.Data[b * 3], aComData.Data[b * 3 + 1]) !=
                        aComData.Data[b * 3 + 2]) err = AppLayerError.Type.CrcMismatch;
                }
                // remove crc
                for (int b = 0; b < nbr_blocks; b++)
                {
                    // After b removals, the CRC of block b sits at (b + 1) * 2, so the bytes left
                    // are the data bytes in their original order.
                    aComData.Data.RemoveAt((b + 1) * 2);
                }
            }
            else
            {
                throw (new Exception("CrcCalculatorTaifun.CheckAndRemoveCrcFromIncomingData: the incoming data size must be a multiple of 3 bytes."));
            }
            return (err);
        }

        //##ModelId=49482FD00312
        /// <summary>Returns the frame size including CRC bytes.</summary>
        /// <param name="aSizeWithoutCrc">Frame size without CRC bytes.</param>
        /// <returns>Frame size with CRC bytes.</returns>
        public override int GetInputFrameSizeWithCrc(int aSizeWithoutCrc)
        {
            int sizewithcrc;

            if (aSizeWithoutCrc % 2 == 0)
            {
                // Example: 4 data bytes give 4 + 2 = 6 bytes on the wire.
                sizewithcrc = aSizeWithoutCrc + aSizeWithoutCrc / 2;
            }
            else
            {
                throw (new Exception("CrcCalculatorTaifun.GetInputFrameSizeWithCrc: the size of the incoming data (without CRC) must be a multiple of 2."));
            }
            return (sizewithcrc);
        }

        //##ModelId=49499EED03C5
        /// <summary>Initializes the CRC calculator.</summary>
        /// <exception cref="Exception">thrown when on error</exception>"
        private void Initialize()
        {
            // init lookup table for fast CRC calc
            _CrcLookup = new byte[256];
            // The table is the same CRC8 table as Elara's (polynomial 0x31). The 0x100 bit of
            // 0x131 keeps each shift within byte range for Convert.ToByte.
            for (int b = 0; b < 256; b++)
            {
                byte B = Convert.ToByte(b);
                for (byte v = 8; v > 0; v--)
                {
                    if ((B & 0x80) != 0)
                    {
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

        //##ModelId=4947E948021F
        /// <summary>Calculates the crc data for a block of 2 bytes.</summary>
        /// <param name="aFirstByte">First byte of the block.</param>
        /// <param name="aSecondByte">Second byte of the block.</param>
        /// <returns>CRC of the block.</returns>
        /// <remarks>Sometimes called 'Intermediate CRC protocol'.</remarks>
        private byte CalcBlockCrc(byte aFirstByte, byte aSecondByte)
        {
            // The register starts at 0xFF here, unlike Elara and Titan, which start at 0x00.
            byte crc = 0xff;
            crc = _CrcLookup[aFirstByte ^ crc];
            crc = _CrcLookup[aSecondByte ^ crc];
            return (crc);
        }

        //##ModelId=49482048021F
        /// <summary>Calculates CRC value.</summary>
        /// <param name="aDataByte">Data byte.</param>
        /// <returns>CRC data for data byte.</returns>
        //##ModelId=4947D61B0242
        private byte CalcCrc(byte aDataByte)
        {
            byte crc = 0x00;
            crc = _CrcLookup[aDataByte ^ crc];
            return (crc);
        }
    }
}
