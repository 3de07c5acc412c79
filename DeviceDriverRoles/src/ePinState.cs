/*
 * Pin levels; None is zero, separate from the explicit High and Low.
 */
namespace DeviceDriverRoles
{
    public enum ePinState
    {
        None = 0,
        High = 1,
        Low = 2
    }
}
