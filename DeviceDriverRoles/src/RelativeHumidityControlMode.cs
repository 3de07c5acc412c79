/*
 * Five saturator control modes numbered 0 to 4; the default, zero, is SaturatorPressureBasedOnRh.
 */
namespace DeviceDriverRoles
{
    public enum RelativeHumidityControlMode
    {
        SaturatorPressureBasedOnRh = 0,
        SaturatorPressureBasedOnDewpoint = 1,
        SaturatorTemperatureBasedOnRh = 2,
        SaturatorTemperatureBasedOnDewpoint = 3,
        SaturatorTemperatureAtPressureBasedOnRh = 4
    }
}
