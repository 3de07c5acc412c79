/*
 * Flow-sensor cable that always reports its sensor type as Eris. It reads the part name and EEPROM
 * words through SensorCableDllAdapter calls on the connection's port handle and slave address.
 * Each nonzero result code from those calls becomes a SensorCableException.
 */
namespace Melmevan.SHDLC.SensorCable {
    using System.Text;

    public class SensorCableEris : SensorCableFlowSensor, ISensorCableEris, ISensorCableFlowSensor {

        public SensorCableEris(ShdlcConnection aConnection, int aSlaveAddr) : base(aConnection, aSlaveAddr) {
            // The base constructor runs first, so any other type it set is overwritten here, and
            // later code sees Eris.
            if (Sensor != SensorType.Eris) {
                Sensor = SensorType.Eris;
            }
        }

        public override void SetLutIndex(byte lutIndex) {
        }

        public string SensorPartName {
            get {
                // The adapter fills this builder, and 256 is passed below as its capacity, so the
                // two numbers must change together.
                StringBuilder sensorPartKeyBuilder = new StringBuilder(256);
                SensorCableException.ThrowIfError(SensorCableDllAdapter.GetSensorPartName(_Connection.PortHandle, _SlaveAddr, sensorPartKeyBuilder, 256u));
                return sensorPartKeyBuilder.ToString();
            }
        }

        public override ulong ReadChipSerialNumber() {
            return 0;
        }

        public override ushort[] ReadWholeEeprom() {
            return ReadEeprom(0, 2048);
        }

        public override ushort[] ReadEeprom(ushort startAddress, ushort nbOfWords) {
            // The array length matches nbOfWords so there is room for every requested word; with
            // zero words the result is an empty array.
            ushort[] resultArray = new ushort[nbOfWords];
            SensorCableException.ThrowIfError(SensorCableDllAdapter.MemReadData16(_Connection.PortHandle, _SlaveAddr,
                                                                                  2, startAddress,
                                                                                  nbOfWords, resultArray));
            return resultArray;
        }

        /// <summary>
        /// Resets the device back into its normal operating mode.
        /// </summary>
        /// <exception cref="SensorCableException">
        /// If a communication error has occurred.
        /// </exception>
        void ISensorCableFlowSensor.Reset() => base.Reset();
    }
}
