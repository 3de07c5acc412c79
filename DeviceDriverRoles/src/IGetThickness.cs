/*
 * Returns a nullable thickness together with the ThicknessUnit it is given in; unit None is zero.
 */
namespace DeviceDriverRoles
{
    public interface IGetThickness : IDeviceRole
    {
        double? GetThickness();
        ThicknessUnit GetThicknessUnit();
    }

    public enum ThicknessUnit
    {
        None = 0,
        mm = 1,
        um = 2,
        nm = 3
    }
}
