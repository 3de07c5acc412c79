/*
 * Device role that exposes a single parameterless Initialize operation.
 */
namespace DeviceDriverRoles
{
    public interface IInitializeable : IDeviceRole
    {
        void Initialize();
    }
}
