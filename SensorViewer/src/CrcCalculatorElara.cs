using System;

namespace SensorViewer
{
    /// <summary>CRC8 CRC calculator for Elara.</summary>
    /// <remarks>CRC is calculated using a lookup table instead of a shift register.
    /// Note that not all interfaces/commands within Taifun use interface byte stuffing for CRC.</remarks>
    //##ModelId=49482B38035B
    public class CrcCalculatorElara : CrcCalculator
    {
        /// <summary>If true, CRC is calculated for every second byte, otherwise for every block of 2 bytes.</summary>
        private Boolean _CrcEverySecondByte;
        /// <summary>Lookup table.</summary>
        private byte[] _CrcLookup;

        //##ModelId=49482FD701A8
        /// <summary>Creates a copy of the calculator.</summary>
        /// <returns>Copy of the CRC calculator object.</returns>
        public override object Clone()
        {
            // Initialize() runs in the constructor as well, so this only rebuilds the same table.
            // CrcEverySecondByte is copied, so the clone parses frames in the same mode.
            CrcCalculatorElara new_obj = new CrcCalculatorElara();
            new_obj.Initialize();
            new_obj._CrcEverySecondByte = this._CrcEverySecondByte;
            return new_obj;
        }

        //##ModelId=4945AEB9012F
        /// <summary>Create a new CRC calculator for Elara.</summary>
        /// <remarks>Note: the CRC calculator creates a lookup table that could 
        /// be used for other CRC calculators as well.</remarks>
        public CrcCalculatorElara()
        {
            // The lookup table must exist before any CRC is checked, because CalcCrc and
            // CalcBlockCrc index into it directly.
            this.Initialize();
        }

        //##ModelId=4947D3920115
        /// <summary>Adds CRC data to the outgoing frame.</summary>
        /// <param name="aComData">Data part of outgoing frame.</param>
        /// <remarks>Not used for Elara (CRC byte is stuffed after every byte of the payload).</remarks>
        public override void AddCrcToOutgoingData(ComData aComData)
        {
        }

        //##ModelId=4945AF2102E1
        /// <summary>Checks the CRC data of the incoming data and removes this data from the incoming data.</summary>
        /// <param name="aComData">Data part of incoming frame (input and output).</param>
        /// <returns>AppLayerError.Type.NoError: no error, 
        /// AppLayerError.Type.CrcMismatch: CRC mismatch</returns>
        /// <remarks>Format of the incoming data: 
        /// [data, crc, data, crc, ...]
        /// data: byte (2,4,6,8,..), crc: byte (1,2,3,4,...)</remarks>
        public override AppLayerError.Type CheckAndRemoveCrcFromIncomingData(ComData aComData)
        {
            AppLayerError.Type err = AppLayerError.Type.NoError;
            int nbr_blocks;

            // In this mode every data byte has its own CRC byte, and the frame is read as [data,
            // crc, data, crc, ...].
            if (_CrcEverySecondByte)
            {
                // if CrcEverySecondByte then data size must be a multiple of 2
                if (aComData.Data.Count % 2 != 0) throw (new Exception("CrcCalculatorElara.CheckAndRemoveCrcFromIncomingData: if CrcEverySecondByte is enabled, the data size must be an even number."));

                // crc for every second byte
                // calc CRC
                nbr_blocks = aComData.Data.Count / 2;
                for (int i = 0; i < aComData.Data.Count; i = i + 2)
                {
                    // A mismatch does not stop the loop. Every pair is still checked, and the CRC
                    // bytes are removed even when the result is CrcMismatch.
                    if (aComData.Data[i + 1] != CalcCrc(aComData.Data[i])) err = AppLayerError.Type.CrcMismatch;
                }
                // remove crc
                for (int i = 0; i < nbr_blocks; i++)
                {
                    // Each removal shifts the later bytes left by one, so index i + 1 always
                    // points at the next CRC. Example: [d0,c0,d1,c1] becomes [d0,d1,c1] and then
                    // [d0,d1].
                    aComData.Data.RemoveAt(i + 1);
                }
            }
            else if (aComData.Data.Count % 3 == 0)
            {
                // crc for blocks of 2 bytes

                // calc CRC
                nbr_blocks = aComData.Data.Count / 3;
                for (int i = 0; i < nbr_blocks; i++)
                {
                    // Each 3-byte block is [data, data, crc]. The CRC covers the two data bytes,
                    // with the register starting at 0x00.
                    if (CalcBlockCrc(aComData.Data[i * 3], aComData.Data[i * 3 + 1]) != aComData.Data[i * 3 + 2]) err = AppLayerError.Type.CrcMismatch;
                }
                // remove crc
                for (int i = 0; i < nbr_blocks; i++)
                {
                    // After i removals, the CRC of block i sits at (i + 1) * 2. Example:
                    // [a,b,c,d,e,f] removes index 2 and then index 4, which leaves [a,b,d,e].
                    aComData.Data.RemoveAt((i + 1) * 2);
                }
            }
            else if (aComData.Data.Count == 2)
            {
                // crc for one byte only

                // calc crc
                if (CalcCrc(aComData.Data[0]) != aComData.Data[1]) err = AppLayerError.Type.CrcMismatch;
                // remove crc
                aComData.Data.RemoveAt(1);
            }
            else
            {
                // A frame of 2 bytes is taken as one data byte plus its CRC. Frames of 3n bytes
                // are blocks. Any other size is rejected before anything is removed.
                throw (new Exception("CrcCalculatorElara.CheckAndRemoveCrcFromIncomingData: illegal incoming frame size (2, 3, 6, 9, 12,... bytes allowed)."));
            }
            return (err);
        }

        //##ModelId=4947E06602EE
        /// <summary>Returns the frame size including CRC bytes.</summary>
        /// <param name="aSizeWithoutCrc">Frame size without CRC bytes.</param>
        /// <returns>Frame size with CRC bytes.</returns>
        public override int GetInputFrameSizeWithCrc(int aSizeWithoutCrc)
        {
            int sizewithcrc;


            if (_CrcEverySecondByte)
            {
                // Example: 3 data bytes need 6 bytes on the wire in every-second-byte mode.
                sizewithcrc = aSizeWithoutCrc * 2;
            }
            else
            {
                // if CrcEverySecondByte is false the payload size must always be 1, 2, 4, 8, 10...
                // the first (1 byte only) requires 2 CRC bytes (2+1 byte), the others require n/2 CRC bytes
                if (aSizeWithoutCrc == 1) sizewithcrc = 2;
                else if (aSizeWithoutCrc % 2 == 0) sizewithcrc = aSizeWithoutCrc + aSizeWithoutCrc / 2;
                else
                {
                    // This mirrors the frame sizes accepted on input. Payload 1 gives 2 bytes, and
                    // payload 4 gives 6 bytes (one CRC per 2 data bytes).
                    throw (new Exception("CrcCalculator.GetInputFrameSizeWithCrc: the size of the incoming data (without CRC) must be 1, 2, 4, 8, 10,..."));
                }
            }
            return (sizewithcrc);
        }

        //##ModelId=494A87FA021F
        public bool CrcEverySecondByte
        {
            //##ModelId=494A880D02FF
            get { return (_CrcEverySecondByte); }
            //##ModelId=494A881E019A
            set { _CrcEverySecondByte = value; }
        }

        //##ModelId=49499F0D0079
        /// <summary>Initializes the CRC calculator.</summary>
        private void Initialize()
        {
            // init lookup table for fast CRC calc
            _CrcLookup = new byte[256];
            // Builds the 256-entry CRC8 table for polynomial 0x31, processing the most significant
            // bit first.
            for (int b = 0; b < 256; b++)
            {
                byte B = Convert.ToByte(b);
                for (byte v = 8; v > 0; v--)
                {
                    if ((B & 0x80) != 0)
                    {
                        // The 0x100 bit in 0x131 clears the bit that was shifted out. The result
                        // stays within 0..255, so Convert.ToByte does not throw.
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

        //##ModelId=4947E94402EE
        /// <summary>Calculates the crc data for a block of 2 bytes.</summary>
        /// <param name="aFirstByte">First byte of the block.</param>
        /// <param name="aSecondByte">Second byte of the block.</param>
        /// <returns>CRC of the block.</returns>
        /// <remarks>Sometimes called 'Intermediate CRC protocol'.</remarks>
        private byte CalcBlockCrc(byte aFirstByte, byte aSecondByte)
        {
            // Elara starts the CRC register at 0x00. Taifun and the Zimba CO2 module start at
            // 0xFF, so their tables match but their CRCs do not.
            byte crc = 0x00;
            crc = _CrcLookup[aFirstByte ^ crc];
            crc = _CrcLookup[aSecondByte ^ crc];
            return (crc);
        }

        //##ModelId=49482080002F
        /// <summary>Calculates CRC value.</summary>
        /// <param name="aDataByte">Data byte.</param>
        /// <returns>CRC data for data byte.</returns>
        //##ModelId=4947D5D20128
        private byte CalcCrc(byte aDataByte)
        {
            byte crc = 0x00;
            crc = _CrcLookup[aDataByte ^ crc];
            return (crc);
        }
    }
}
