using System;

namespace DeviceDriverRoles
{
    /// <summary>
    /// A flow source whose waits go through a caller-supplied callback.
    /// </summary>
    public interface ILiquidFlowSource : ISetFlow, IDeviceRole
    {
        /// <summary>
        /// Called with a duration and a text, so the caller controls how waiting is done and shown.
        /// </summary>
        Action<TimeSpan, String> WaitMethod { get; set; }

        double MinVolume { get; set; }

        /// <summary>
        /// Tells whether a negative flow is produced by pushing.
        /// </summary>
        bool PushForNegativeFlow { get; }

        /// <summary>
        /// Execute a purge process with the process name as string
        /// </summary>
        /// <param name="processName"></param>
        void ExecutePurgeProcess(string processName);

        /// <summary>
        /// Check whether a process is specified for the liquid flow source driver
        /// </summary>
        /// <param name="processName"></param>
        /// <returns>true - if the process is specified
        /// false - if no process is specified</returns>
        bool IsProcessSpecified(string processName);
    }
}
