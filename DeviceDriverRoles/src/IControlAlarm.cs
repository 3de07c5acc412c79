/*
 * Starts and stops an alarm; this interface does not extend IDeviceRole.
 */
namespace DeviceDriverRoles
{
    public interface IControlAlarm 
    {
        void StartAlarm();
        void StopAlarm();
    }
}
