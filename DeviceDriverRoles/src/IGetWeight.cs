/*
 * Returns a nullable weight and, separately, a boolean weight state.
 */
namespace DeviceDriverRoles
{
    public interface IGetWeight : IDeviceRole
    {
        double? GetWeight();
        bool GetWeightState();
    }
}
