/*
 * Joins the IGetVoltage and IGetCurrent interfaces into one, adding no members of its own.
 */
namespace DeviceDriverRoles
{
    public interface IGetVoltageAndCurrent : IGetVoltage, IGetCurrent
    {
    }
}
