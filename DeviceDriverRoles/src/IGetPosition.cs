/*
 * Reads the X and Y position, either together through out parameters or one at a time.
 */
namespace DeviceDriverRoles
{
    public interface IGetPosition : IDeviceRole
    {
        void GetPosition(out double? posX, out double? posY);

        double? GetXPosition();
        double? GetYPosition();
    }
}
