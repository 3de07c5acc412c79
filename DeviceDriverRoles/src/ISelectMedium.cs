/*
 * Device role that selects a CalibrationMedium for the device.
 */
namespace DeviceDriverRoles
{
    public interface ISelectMedium : IDeviceRole
    {
        void SelectMedium(CalibrationMedium medium);
    }
}
