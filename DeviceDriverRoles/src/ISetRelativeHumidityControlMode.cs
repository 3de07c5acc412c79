/*
 * Sets a RelativeHumidityControlMode either through SetMode or through the matching property.
 */
namespace DeviceDriverRoles
{
    public interface ISetRelativeHumidityControlMode : IDeviceRole
    {
        void SetMode(RelativeHumidityControlMode mode);

        RelativeHumidityControlMode RelativeHumidityControlMode { get; set; }
    }    
}
