/*
 * Returns frequency as a nullable float, taking a count of events as its argument.
 */
namespace DeviceDriverRoles
{
    public interface IGetFrequency : IDeviceRole
    {
        float? GetFrequency(int numberOfEvents);
    }    
}
