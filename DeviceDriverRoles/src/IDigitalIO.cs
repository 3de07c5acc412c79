/*
 * Single pin roles: IDigitalIn is read-only and IDigitalOut write-only, both using ePinState.
 */
namespace DeviceDriverRoles
{
    public interface IDigitalIn
    {
        ePinState Input { get; }
    }

    public interface IDigitalOut
    {
        ePinState Output { set; } 
    }
}
