/*
 * Sets the FlowControlMode either through SetMode or through the matching property.
 */
namespace DeviceDriverRoles
{
    public interface ISetFlowControlMode : IDeviceRole
    {
        void SetMode(FlowControlMode mode);

        FlowControlMode FlowControlMode { get; set; }
    }
}
