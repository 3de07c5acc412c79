/*
 * Device role that zeroes the X and Y positions separately.
 */
namespace DeviceDriverRoles
{
    public interface ISetZeroPosition : IDeviceRole
    {
        void SetXPositionToZero();
        void SetYPositionToZero();
    }    
}
