/*
 * Implements the CRC calculator contract as a pass-through, so frames are sent, received and sized
 * without any CRC bytes.
 */
namespace SensorViewer
{
    //##ModelId=49E17708031F
    public class CrcCalculatorPluto : CrcCalculator
    {
        //##ModelId=49E1770803C9
        public override object Clone()
        {
            return (new CrcCalculatorPluto());
        }

        //##ModelId=4A083FD202E0
        public CrcCalculatorPluto()
        {
        }

        public override void AddCrcToOutgoingData(ComData aComData)
        {
        }

        public override AppLayerError.Type CheckAndRemoveCrcFromIncomingData(ComData aComData)
        {
            // Incoming data is left unchanged and every frame reports no error.
            return AppLayerError.Type.NoError;
        }

        public override int GetInputFrameSizeWithCrc(int aSizeWithoutCrc)
        {
            // With no CRC bytes interleaved, a 4-byte payload needs a 4-byte frame.
            return aSizeWithoutCrc;
        }
    }
}
