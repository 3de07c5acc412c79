/*
 * Device role that returns a gas concentration as a nullable double.
 */
namespace DeviceDriverRoles
{
    public interface IGetGasConcentration : IDeviceRole
    {
        double? GetGasConcentration();
    }
}
