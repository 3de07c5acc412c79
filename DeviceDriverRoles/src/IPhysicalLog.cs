/*
 * Exposes a PhysicalLogEvent that carries timestamped values with their source info.
 */
using System;

namespace DeviceDriverRoles
{
    public interface IPhysicalLog
    {
        event EventHandler<PhysicalLogEventArgs> PhysicalLogEvent;
    }
}
