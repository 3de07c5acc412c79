/*
 * Physical log arguments: the value is stored as the base log message and read back through Value,
 * alongside a timestamp and source info.
 */
using System;

namespace DeviceDriverRoles
{
    public class PhysicalLogEventArgs : DevLogEventArgs
    {
        public String Value => LogMessage;

        public DateTime TimeStamp { get; private set; }
        public LogSourceInfo SourceInfo { get; private set; }

        public PhysicalLogEventArgs(string value, DateTime timeStamp, LogSourceInfo sourceInfo) : base(value)
        {
            TimeStamp = timeStamp;
            SourceInfo = sourceInfo;
        }
    }
}
