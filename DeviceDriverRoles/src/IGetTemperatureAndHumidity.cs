/*
 * Joins the IGetTemperature and IGetRelativeHumidity interfaces into one, adding no members of its
 * own.
 */
namespace DeviceDriverRoles
{
    public interface IGetTemperatureAndHumidity : IGetTemperature, IGetRelativeHumidity
    {
    }
}
