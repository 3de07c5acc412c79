/*
 * Returns inductance as a nullable float; this getter is not an IDeviceRole.
 */
namespace DeviceDriverRoles
{
    public interface IGetInductance
    {
        float? GetInductance();
    }
}
