/*
 * Extends the flow-sensor contract with a readable sensor part name.
 */
namespace Melmevan.SHDLC.SensorCable {
    public interface ISensorCableEris : ISensorCableFlowSensor {
        string SensorPartName {
            get;
        }
    }
}
