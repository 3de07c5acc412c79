/*
 * Returns capacitance as a nullable float; unlike most getters, it is not an IDeviceRole.
 */
namespace DeviceDriverRoles
{
    public interface IGetCapacitance
    {
        float? GetCapacitance();
    }    
}
