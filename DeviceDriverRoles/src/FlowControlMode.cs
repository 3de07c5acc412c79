/*
 * Three flow control modes; Always is zero and so the default value.
 */
namespace DeviceDriverRoles
{
    public enum FlowControlMode
    {
        Always = 0,
        Never = 1,
        Triggered = 2
    }
}
