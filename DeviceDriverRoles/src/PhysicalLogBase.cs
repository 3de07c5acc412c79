/*
 * Adds a physical log event to the driver base. PhysicalLog turns any value into text with
 * ToString and raises it with a timestamp and source info, and does nothing when no handler is
 * attached. ActionLogSourceInfo is a preset source named Actions with an empty unit.
 */
using System;

namespace DeviceDriverRoles
{    
    public abstract class PhysicalLogBase : BaseDeviceDriverRoleImplementor, IPhysicalLog
    {
        #region Events
        public event EventHandler<PhysicalLogEventArgs> PhysicalLogEvent;
        #endregion
        
        protected bool IsPhysicalLoggingEnabled()
        {
            return PhysicalLogEvent != null;
        }

        protected void PhysicalLog<T>(T value, DateTime timeStamp, LogSourceInfo sourceInfo)
        {
            if (IsPhysicalLoggingEnabled())
                PhysicalLogEvent(this, new PhysicalLogEventArgs(value.ToString(), timeStamp, sourceInfo));
        }

    }
    
    public class ActionLogSourceInfo : LogSourceInfo
    {
        public ActionLogSourceInfo() : base("Actions", string.Empty)
        {
        }
    }
}
