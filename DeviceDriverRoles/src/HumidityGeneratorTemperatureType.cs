/*
 * Temperature kind selector; SaturationTemperature is zero, so it is the default.
 */
namespace DeviceDriverRoles
{
    public enum HumidityGeneratorTemperatureType
    {
        SaturationTemperature = 0,
        ChamberTemperature = 1
    }
}
