using System;
using System.Collections.Generic;

namespace SensorViewer
{
    /// <summary>CRC8 CRC calculator for the Zimba CO2 Module.</summary>
    /// <remarks>CRC is calculated using a lookup table instead of a shift register.</remarks>
    //##ModelId=4E7604E10288
    public class CrcCalculatorZimbaCO2Module : CrcCalculator
    {
        /// <summary>Lookup table.</summary>
        private byte[] _CrcLookup;

        //##ModelId=4E7604E10291
        /// <summary>Creates a copy of the calculator.</summary>
        /// <returns>Copy of the CRC calculator object.</returns>
        public override object Clone()
        {
            // Initialize() already runs in the constructor, so calling it again here only rebuilds
            // the same table.
            CrcCalculatorZimbaCO2Module new_obj = new CrcCalculatorZimbaCO2Module();
            new_obj.Initialize();
            return new_obj;
        }

        //##ModelId=4E7604E1029B
        /// <summary>Create a new CRC calculator for Zimba CO2 Module.</summary>
        /// <remarks>Note: the CRC calculator creates a lookup table that could 
        /// be used for other CRC calculators as well.</remarks>
        public CrcCalculatorZimbaCO2Module()
        {
            this.Initialize();
        }

        //##ModelId=4E7604E102A9
        /// <summary>Adds CRC data to the outgoing frame.</summary>
        /// <param name="aComData">Data part of outgoing frame.</param>
        /// <exception cref="Exception">thrown when on error</exception>"
        public override void AddCrcToOutgoingData(ComData aComData)
        {
            // The first two bytes are the address pointer and carry no CRC.
            if (aComData.Data.Count < 2)
            {
                throw (new Exception("CrcCalculatorZimbaCO2Module.AddCrcToOutgoingData: the minimum data size of the outgoing frame must be 2 (address pointer)."));
            }
            if (aComData.Data.Count % 2 == 0)
            {
                // Example: 2 address bytes plus 4 data bytes give 2 + 2 * 3 = 8 bytes on output.
                int size_of_payload = (aComData.Data.Count - 2) / 2;
                List<byte> new_out_data = new List<byte>();

                new_out_data.Add(aComData.Data[0]);
                new_out_data.Add(aComData.Data[1]);

                for (int b = 0; b < size_of_payload; b++)
                {
                    // add address data blocks
                    new_out_data.Add(aComData.Data[2 + b * 2]);
                    new_out_data.Add(aComData.Data[2 + b * 2 + 1]);
                    // add CRC
                    new_out_data.Add(CalcBlockCrc(new_out_data[2 + b * 3], new_out_data[2 + b * 3 + 1]));
                }

                // replace original outgoing data with new data (incl. CRC)
                aComData.Data.Clear();
                // The caller's list is refilled in place, so existing references to aComData.Data
                // see the frame with CRCs.
                for (int b = 0; b < new_out_data.Count; b++)
                {
                    aComData.Data.Add(new_out_data[b]);
                }
            }
            else
            {
                throw (new Exception("CrcCalculatorZimbaCO2Module.AddCrcToOutgoingData: to calculate and add CRC data, the data part must be a multiple of 2."));
            }
        }

        //##ModelId=4E7604E102B0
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
                    // All blocks are checked even after a mismatch, and the CRC bytes are removed
                    // in either case.
                    if (CalcBlockCrc(aComData.Data[b * 3], aComData.Data[b * 3 + 1]) !=
                        aComData.Data[b * 3 + 2]) err = AppLayerError.Type.CrcMismatch;
                }
                // remove crc
                for (int b = 0; b < nbr_blocks; b++)
                {
                    // After b removals, block b's CRC is at (b + 1) * 2, so only the data pairs
                    // remain.
                    aComData.Data.RemoveAt((b + 1) * 2);
                }
            }
            else
            {
                throw (new Exception("CrcCalculatorZimbaCO2Module.CheckAndRemoveCrcFromIncomingData: the incoming data size must be a multiple of 3 bytes."));
            }
            return (err);
        }

        //##ModelId=4E7604E102B1
        /// <summary>Returns the frame size including CRC bytes.</summary>
        /// <param name="aSizeWithoutCrc">Frame size without CRC bytes.</param>
        /// <returns>Frame size with CRC bytes.</returns>
        public override int GetInputFrameSizeWithCrc(int aSizeWithoutCrc)
        {
            int sizewithcrc;

            if (aSizeWithoutCrc % 2 == 0)
            {
                sizewithcrc = aSizeWithoutCrc + aSizeWithoutCrc / 2;
            }
            else
            {
                throw (new Exception("CrcCalculatorZimbaCO2Module.GetInputFrameSizeWithCrc: the size of the incoming data (without CRC) must be a multiple of 2."));
            }
            return (sizewithcrc);
        }

        //##ModelId=4E7604E102AB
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
                        // The 0x100 bit of 0x131 keeps each shifted value within byte range for
                        // Convert.ToByte.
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

        //##ModelId=4E7604E102B3
        /// <summary>Calculates the crc data for a block of 2 bytes.</summary>
        /// <param name="aFirstByte">First byte of the block.</param>
        /// <param name="aSecondByte">Second byte of the block.</param>
        /// <returns>CRC of the block.</returns>
        /// <remarks>Sometimes called 'Intermediate CRC protocol'.</remarks>
        private byte CalcBlockCrc(byte aFirstByte, byte aSecondByte)
        {
            // The register starts at 0xFF, the same as Taifun and unlike Elara and Titan.
            byte crc = 0xff;
            crc = _CrcLookup[aFirstByte ^ crc];
            crc = _CrcLookup[aSecondByte ^ crc];
            return (crc);
        }

        //##ModelId=4E7604E102BD
        /// <summary>Calculates CRC value.</summary>
        /// <param name="aDataByte">Data byte.</param>
        /// <returns>CRC data for data byte.</returns>
        //##ModelId=4E7604E102BF
        private byte CalcCrc(byte aDataByte)
        {
            byte crc = 0x00;
            crc = _CrcLookup[aDataByte ^ crc];
            return (crc);
        }
    }
}
