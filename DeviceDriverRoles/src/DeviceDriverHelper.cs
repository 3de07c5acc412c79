/*
 * Empty class that has only a parameterless constructor and no members.
 */
namespace DeviceDriverRoles
{
    public class DeviceDriverHelper
    {
        public DeviceDriverHelper()
        {
        }
    }
}
