/*
 * Lamp settings: Off is zero, followed by Green, Yellow, Red and All.
 */
namespace DeviceDriverRoles
{
    public enum LampColor
    {
        Off = 0,
        Green = 1,
        Yellow = 2,
        Red = 3,
        All = 4
    }
}
