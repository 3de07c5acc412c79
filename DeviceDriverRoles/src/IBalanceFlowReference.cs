/*
 * Device role that exposes a balance from which weight is read.
 */
namespace DeviceDriverRoles
{
    public interface IBalanceFlowReference : IDeviceRole
    {
        IGetWeight Balance { get; }
    }
}
