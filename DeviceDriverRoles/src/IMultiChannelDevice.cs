/*
 * Device role with a selected channel and a settable array of channels.
 */
namespace DeviceDriverRoles
{
    public interface IMultiChannelDevice : IDeviceRole
    {
        int SelectedChannel { get; set; }

        int[] AvailableChannels { get; set; }
    }
}
