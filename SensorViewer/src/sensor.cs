/*
 * Empty abstract base shared by ElaraSensor and PlutoSensor; it holds no state.
 */
namespace SensorViewer
{
    public abstract class Sensor
    {
        public Sensor()
        {
        }
    }
}
