/*
 * Each public method here performs one Gasmeter command over a ShdlcConnection. It writes its
 * parameters most-significant byte first into a byte array, sends them with a command ID and a
 * response timeout, and decodes the reply the same way into out parameters. All three Transceive
 * overloads end in the fullest one, which turns ShdlcException into GasmeterException and rejects
 * replies whose length is out of range with code 1028. Setters and getters of one setting share a
 * command ID and differ only in whether a payload is sent. No state is kept between calls.
 */
using System;

namespace Melmevan.SHDLC.GasmeterRefDesign
{
    /// <summary>
    /// Implements the commands of the Gasmeter.
    /// </summary>
    internal static class GasmeterCommands
    {
        #region Command IDs
        // Measurements
        private const byte CMD_RECOGNITION_CYCLE = 0x01;
        private const byte CMD_MEASURE_INTERVAL = 0x02;
        private const byte CMD_ACCURATE_MEASURE_INTERVAL = 0x03;
        private const byte CMD_READ_VOLUME = 0x04;
        private const byte CMD_READ_FLOW = 0x05;
        private const byte CMD_TRIGGER_GAS_RECOGNITION = 0x06;
        private const byte CMD_READ_GAS_RECOGNITION_SIGNALS = 0x07;
        private const byte CMD_READ_FLOWCHECK = 0x08;
        private const byte CMD_GET_CURRET_GAS_TYPE = 0x09;
        private const byte CMD_READ_FLOW_WITHOUT_ZEROING = 0x0A;
        private const byte CMD_READ_LONG_2_SHORT_FACTOR = 0x0B;
        /// <summary>
        /// Both WriteFlowCorrectionLut and ReadFlowCorrectionLut use this ID; the payload length
        /// and the reply tell the two apart.
        /// </summary>
        private const byte CMD_FLOWCORRECTION_LUT = 0x50;
        private const byte CMD_ACTIVATE_TEST_OR_NORMAL_MODE = 0x60;


        #endregion
        #region Helpers

        /// <summary>
        /// Code 0x7f gets fixed text and any other code passes aMessage through unchanged; the
        /// internal GasmeterException constructor calls this, so a 0x7f error loses whatever
        /// message it was given.
        /// </summary>
        public static string TranslateErrorCode(uint aErrorCode, string aMessage)

        {
            switch (aErrorCode)
            {
                case 0x7f:
                    return "Error occured on Gasmeter, read out details with command GetErrorState";
                default:
                    return aMessage;
            }
        }

        #endregion
        #region Commands
        /// <summary>
        /// The 4-byte payload is what makes this a write on the shared command ID; the reply must
        /// be empty or code 1028 is thrown.
        /// </summary>
        public static void SetGasRecognitionCycle(ShdlcConnection aConnecton, byte aSlaveAdr, uint aGasRecognitionCycle)
        {
            byte[] TxData = new byte[4];
            WriteToBuffer(ref TxData, 0, aGasRecognitionCycle);
            Transceive(aConnecton, aSlaveAdr, 100, CMD_RECOGNITION_CYCLE, TxData);
        }
        public static void GetGasRecognitionCycle(ShdlcConnection aConnecton, byte aSlaveAdr, out uint aGasRecognitionCycle)
        {
            byte[] TxData = new byte[0];
            byte[] RxData;
            // The reply must be exactly 4 bytes, so the decode below never reads past the end of
            // RxData.
            Transceive(aConnecton, aSlaveAdr, 100, CMD_RECOGNITION_CYCLE, TxData, out RxData, 4);
            aGasRecognitionCycle = ReadUInt32FromBuffer(ref RxData, 0);
        }



        public static void SetMeasureInterval(ShdlcConnection aConnecton, byte aSlaveAdr, uint aMeasureInterval)
        {
            byte[] TxData = new byte[4];
            WriteToBuffer(ref TxData, 0, aMeasureInterval);
            Transceive(aConnecton, aSlaveAdr, 100, CMD_MEASURE_INTERVAL, TxData);
        }
        public static void GetMeasureInterval(ShdlcConnection aConnecton, byte aSlaveAdr, out uint aMeasureInterval)
        {
            byte[] TxData = new byte[0];
            byte[] RxData;
            Transceive(aConnecton, aSlaveAdr, 100, CMD_MEASURE_INTERVAL, TxData, out RxData, 4);
            aMeasureInterval = ReadUInt32FromBuffer(ref RxData, 0);
        }


        public static void SetAccurateMeasureInterval(ShdlcConnection aConnecton, byte aSlaveAdr, uint aAccurateMeasureInterval)
        {
            byte[] TxData = new byte[4];
            WriteToBuffer(ref TxData, 0, aAccurateMeasureInterval);
            Transceive(aConnecton, aSlaveAdr, 100, CMD_ACCURATE_MEASURE_INTERVAL, TxData);
        }
        public static void GetAccurateMeasureInterval(ShdlcConnection aConnecton, byte aSlaveAdr, out uint aAccurateMeasureInterval)
        {
            byte[] TxData = new byte[0];
            byte[] RxData;
            Transceive(aConnecton, aSlaveAdr, 100, CMD_ACCURATE_MEASURE_INTERVAL, TxData, out RxData, 4);
            aAccurateMeasureInterval = ReadUInt32FromBuffer(ref RxData, 0);
        }

        /// <summary>
        /// The reply is 16 bytes: an 8-byte timestamp at offset 0, then an 8-byte double at offset
        /// 8.
        /// </summary>
        public static void ReadVolume(ShdlcConnection aConnecton, byte aSlaveAdr, out UInt64 aTimeStamp, out double aVolume)
        {
            byte[] TxData = new byte[0];
            byte[] RxData;
            Transceive(aConnecton, aSlaveAdr, 100, CMD_READ_VOLUME, TxData, out RxData, 16);
            aTimeStamp = ReadUInt64FromBuffer(ref RxData, 0);
            aVolume = ReadDoubleFromBuffer(ref RxData, 8);
        }
        /// <summary>
        /// The reply is 12 bytes: an 8-byte timestamp at offset 0, then a 4-byte float at offset 8;
        /// the next three read methods use the same layout.
        /// </summary>
        public static void ReadFlow(ShdlcConnection aConnecton, byte aSlaveAdr, out UInt64 aTimeStamp, out float aFlow)
        {
            byte[] TxData = new byte[0];
            byte[] RxData;
            Transceive(aConnecton, aSlaveAdr, 100, CMD_READ_FLOW, TxData, out RxData, 12);
            aTimeStamp = ReadUInt64FromBuffer(ref RxData, 0);
            aFlow = ReadFloatFromBuffer(ref RxData, 8);
        }
        public static void ReadFlowWithoutZeroing(ShdlcConnection aConnecton, byte aSlaveAdr, out UInt64 aTimeStamp, out float aFlow)
        {
            byte[] TxData = new byte[0];
            byte[] RxData;
            Transceive(aConnecton, aSlaveAdr, 100, CMD_READ_FLOW_WITHOUT_ZEROING, TxData, out RxData, 12);
            aTimeStamp = ReadUInt64FromBuffer(ref RxData, 0);
            aFlow = ReadFloatFromBuffer(ref RxData, 8);
        }
        public static void ReadFlowCheckValue(ShdlcConnection aConnecton, byte aSlaveAdr, out UInt64 aTimeStamp, out float aFlowCheckValue)
        {
            byte[] TxData = new byte[0];
            byte[] RxData;
            Transceive(aConnecton, aSlaveAdr, 100, CMD_READ_FLOWCHECK, TxData, out RxData, 12);
            aTimeStamp = ReadUInt64FromBuffer(ref RxData, 0);
            aFlowCheckValue = ReadFloatFromBuffer(ref RxData, 8);
        }
        public static void ReadShort2LongFactor(ShdlcConnection aConnecton, byte aSlaveAdr, out UInt64 aTimeStamp, out float aShort2LongFactor)
        {
            byte[] TxData = new byte[0];
            byte[] RxData;
            Transceive(aConnecton, aSlaveAdr, 100, CMD_READ_LONG_2_SHORT_FACTOR, TxData, out RxData, 12);
            aTimeStamp = ReadUInt64FromBuffer(ref RxData, 0);
            aShort2LongFactor = ReadFloatFromBuffer(ref RxData, 8);
        }

        public static void GetCurrentGasType(ShdlcConnection aConnecton, byte aSlaveAdr, out byte aCurrentGasType)
        {
            byte[] TxData = new byte[0];
            byte[] RxData;
            Transceive(aConnecton, aSlaveAdr, 100, CMD_GET_CURRET_GAS_TYPE, TxData, out RxData, 1);
            // The single reply byte is returned as it is, with no mapping to a named gas type.
            aCurrentGasType = RxData[0];
        }
        public static void TriggerGasRecognition(ShdlcConnection aConnecton, byte aSlaveAdr)
        {
            // The timeout is 200 ms, twice that of the plain reads; no payload is sent and an
            // empty reply is required.
            Transceive(aConnecton, aSlaveAdr, 200, CMD_TRIGGER_GAS_RECOGNITION, new byte[0]);
        }


        /// <summary>
        /// The 22-byte reply holds the timestamp at 0, the floats aK at 8, aCF at 12 and aCFF at
        /// 16, the LUT number at 20 and a flag at 21. BitConverter.ToBoolean reads any nonzero flag
        /// byte as true.
        /// </summary>
        public static void ReadGasRecognitionSignals(ShdlcConnection aConnecton, byte aSlaveAdr, out UInt64 aTimeStamp, out float aK, out float aCF, out float aCFF, out byte aLutNbr, out bool IsValide)
        {
            byte[] TxData = new byte[0];
            byte[] RxData;
            Transceive(aConnecton, aSlaveAdr, 100, CMD_READ_GAS_RECOGNITION_SIGNALS, TxData, out RxData, 22);
            aTimeStamp = ReadUInt64FromBuffer(ref RxData, 0);
            aK = ReadFloatFromBuffer(ref RxData, 8);
            aCF = ReadFloatFromBuffer(ref RxData, 12);
            aCFF = ReadFloatFromBuffer(ref RxData, 16);
            aLutNbr = RxData[20];
            IsValide = BitConverter.ToBoolean(RxData, 21);
        }
        public static void WriteFlowCorrectionLut(ShdlcConnection aConnecton, byte aSlaveAdr, byte lutNumber, byte lutSize, UInt16[] lutXValues, Int16[] lutYValues)
        {

            // Two header bytes are followed by 4 bytes per entry; for lutSize 3 that is 2 + 12 =
            // 14 bytes, with X at 2 + 4i and Y at 4 + 4i. Arrays shorter than lutSize throw
            // IndexOutOfRangeException, and entries past lutSize are ignored.
            int DataLength = 2 + lutSize * 4;
            byte[] buffer = new byte[DataLength];

            buffer[0] = lutNumber;
            buffer[1] = lutSize;

            for (int i = 0; i < lutSize; i++)
            {
                WriteToBuffer(ref buffer, 2 + i * 4, lutXValues[i]);
                WriteToBuffer(ref buffer, 2 + i * 4 + 2, lutYValues[i]);
            }
            // The write uses a 500 ms timeout and must get an empty reply.
            Transceive(aConnecton, aSlaveAdr, 500, CMD_FLOWCORRECTION_LUT, buffer);

        }
        public static void ReadFlowCorrectionLut(ShdlcConnection aConnecton, byte aSlaveAdr, byte lutNumber, out UInt16[] lutXValues, out Int16[] lutYValues)
        {

            byte[] TxData = new byte[1] { lutNumber };

            byte[] RxData;
            // Any reply of 1 to 81 bytes passes here, and 81 = 1 + 20 * 4 caps the table at 20
            // entries. The step of 1 puts no constraint on length, so the size byte is checked
            // below.
            Transceive(aConnecton, aSlaveAdr, 100, CMD_FLOWCORRECTION_LUT, TxData, out RxData, 1, 81, 1);
            byte lutSize = RxData[0];
            // The size byte must match the reply length exactly; for size 5 the reply must be 21
            // bytes, and a 22-byte reply throws 1028 with an empty message.
            if (lutSize * 4 + 1 != RxData.Length) throw new GasmeterException(1028u, "");
            lutXValues = new UInt16[lutSize];
            lutYValues = new Int16[lutSize];
            for (int i = 0; i < lutSize; i++)
            {
                lutXValues[i] = ReadUInt16FromBuffer(ref RxData, 1 + i * 4);
                lutYValues[i] = ReadInt16FromBuffer(ref RxData, 1 + i * 4 + 2);
            }
        }

        public static void ActivateTestOrNormalMode(ShdlcConnection aConnecton, byte aSlaveAdr, byte mode)
        {
            // The mode byte goes out unchecked; the 500 ms timeout matches the LUT write and the
            // reply must be empty.
            byte[] TxData = new byte[1] { mode };
            Transceive(aConnecton, aSlaveAdr, 500, CMD_ACTIVATE_TEST_OR_NORMAL_MODE, TxData);
        }




        #endregion
        #region private methods
        /// <summary>
        /// Used by commands that return nothing: minimum and maximum length are both 0, so a reply
        /// carrying any data throws 1028.
        /// </summary>
        private static void Transceive(ShdlcConnection aConnecton, byte aSlaveAdr, int aResponseTimeoutMs, byte aCommand, byte[] aTxData)

        {
            byte[] RxData;

            Transceive(aConnecton, aSlaveAdr, aResponseTimeoutMs, aCommand, aTxData, out RxData, 0);

        }

        /// <summary>
        /// Minimum and maximum are equal and the step is 1, so the reply must be exactly
        /// aResponseLength bytes.
        /// </summary>
        private static void Transceive(ShdlcConnection aConnecton, byte aSlaveAdr, int aResponseTimeoutMs, byte aCommand, byte[] aTxData, out byte[] aRxData, int aResponseLength)
        {
            Transceive(aConnecton, aSlaveAdr, aResponseTimeoutMs, aCommand, aTxData, out aRxData, aResponseLength, aResponseLength, 1);
        }

        private static void Transceive(ShdlcConnection aConnecton, byte aSlaveAdr, int aResponseTimeoutMs, byte aCommand, byte[] aTxData, out byte[] aRxData, int aResponseLengthMin, int aResponseLengthMax, int aResponseLengthMod = 1)
        {
            // The connection fills this but nothing here reads it afterwards.
            byte RxData; // option byte
            try
            {

                aConnecton.Transceive(aSlaveAdr, aResponseTimeoutMs, aCommand, aTxData, out RxData, out aRxData);
            }
            catch (ShdlcException E)
            {
                // Only ShdlcException is converted: its error code is kept and the connection
                // supplies the text, which GasmeterCommands.TranslateErrorCode then replaces for
                // 0x7f. Other exceptions propagate unchanged.
                throw new GasmeterException(E.ErrorCode, aConnecton.TranslateErrorCode(E.ErrorCode));
            }

            // The length check runs only after a successful exchange; for the LUT read (1, 81, 1)
            // an empty reply fails the minimum and an 82-byte reply fails the maximum.
            if (aRxData.Length < aResponseLengthMin || aRxData.Length > aResponseLengthMax || aRxData.Length % aResponseLengthMod != 0)
            {
                throw new GasmeterException(1028u, "");
            }
        }

        private static float ReadFloatFromBuffer(ref byte[] buffer, int index)
        {
            // Read the reversed bytes of the float value
            byte[] ReversedData = new byte[4];
            // The bytes are copied first so reversing them leaves the caller's buffer intact;
            // Array.Copy throws if fewer than 4 bytes remain after index.
            Array.Copy(buffer, index, ReversedData, 0, 4);

            if (BitConverter.IsLittleEndian)
            {
                // The buffer holds the most significant byte first, so a little-endian host must
                // reverse; bytes 3F 80 00 00 then decode as 1.0f.
                Array.Reverse(ReversedData);
            }

            // Return the converted value
            return BitConverter.ToSingle(ReversedData, 0);
        }
        /// <summary>
        /// This follows the same copy-then-reverse steps over 8 bytes; it decodes the volume at
        /// offset 8 of the ReadVolume reply.
        /// </summary>
        private static double ReadDoubleFromBuffer(ref byte[] buffer, int index)
        {
            // Read the reversed bytes of the double value
            byte[] ReversedData = new byte[8];
            Array.Copy(buffer, index, ReversedData, 0, 8);

            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(ReversedData);
            }

            // Return the converted value
            return BitConverter.ToDouble(ReversedData, 0);
        }

        /// <summary>
        /// Bytes 01 02 at index decode as 258.
        /// </summary>
        private static UInt16 ReadUInt16FromBuffer(ref byte[] buffer, int index)
        {
            // Read the reversed bytes of the uint16_t value
            byte[] ReversedData = new byte[2];
            Array.Copy(buffer, index, ReversedData, 0, 2);

            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(ReversedData);
            }

            // Return the converted value
            return BitConverter.ToUInt16(ReversedData, 0);
        }

        /// <summary>
        /// This works like the UInt16 reader but is signed, so bytes FF FE decode as -2.
        /// </summary>
        private static Int16 ReadInt16FromBuffer(ref byte[] buffer, int index)
        {
            // Read the reversed bytes of the int16_t value
            byte[] ReversedData = new byte[2];
            Array.Copy(buffer, index, ReversedData, 0, 2);

            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(ReversedData);
            }

            // Return the converted value
            return BitConverter.ToInt16(ReversedData, 0);
        }


        /// <summary>
        /// The value 1000 arrives as 00 00 03 E8; both Get methods for the intervals and the
        /// recognition cycle read through this.
        /// </summary>
        private static UInt32 ReadUInt32FromBuffer(ref byte[] buffer, int index)
        {
            // Read the reversed bytes of the uint32_t value
            byte[] ReversedData = new byte[4];
            Array.Copy(buffer, index, ReversedData, 0, 4);

            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(ReversedData);
            }

            // Return the converted value
            return BitConverter.ToUInt32(ReversedData, 0);
        }
        /// <summary>
        /// Timestamps at offset 0 of every timestamped reply go through this 8-byte reader.
        /// </summary>
        private static UInt64 ReadUInt64FromBuffer(ref byte[] buffer, int index)
        {
            // Read the reversed bytes of the uint64_t value
            byte[] ReversedData = new byte[8];
            Array.Copy(buffer, index, ReversedData, 0, 8);

            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(ReversedData);
            }

            // Return the converted value
            return BitConverter.ToUInt64(ReversedData, 0);
        }

        /// <summary>
        /// The value 1000 is written as 00 00 03 E8 at index through index + 3; the buffer must
        /// have 4 bytes from index or Array.Copy throws.
        /// </summary>
        private static void WriteToBuffer(ref byte[] buffer, int index, UInt32 value)
        {
            // Convert to bytes
            byte[] ReversedData = BitConverter.GetBytes(value);

            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(ReversedData);
            }

            Array.Copy(ReversedData, 0, buffer, index, 4);
        }

        /// <summary>
        /// Overloads are chosen by the argument's static type; the UInt16 lutXValues entries land
        /// here and take 2 bytes, most significant first.
        /// </summary>
        private static void WriteToBuffer(ref byte[] buffer, int index, UInt16 value)
        {
            // Convert to bytes
            byte[] ReversedData = BitConverter.GetBytes(value);

            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(ReversedData);
            }

            Array.Copy(ReversedData, 0, buffer, index, 2);
        }
        /// <summary>
        /// The Int16 lutYValues entries land here, so -2 is written as FF FE.
        /// </summary>
        private static void WriteToBuffer(ref byte[] buffer, int index, Int16 value)
        {
            // Convert to bytes
            byte[] ReversedData = BitConverter.GetBytes(value);

            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(ReversedData);
            }

            Array.Copy(ReversedData, 0, buffer, index, 2);
        }

        #endregion

    }
}
