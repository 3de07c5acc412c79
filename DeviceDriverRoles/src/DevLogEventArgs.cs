/*
 * Declares the log event delegate and its argument type, which holds one message string fixed at
 * construction; PhysicalLogEventArgs reuses that field for its value.
 */
using System;

namespace DeviceDriverRoles
{
    public delegate void DevLogEventDelegate(object sender, DevLogEventArgs e);  
    public class DevLogEventArgs : EventArgs
    {
        #region Members
        private readonly string _LogMessage;
        #endregion
        #region Properties
        public string LogMessage
        {
            get
            {
                return _LogMessage;
            }
        }
        #endregion

        #region constructors
        public DevLogEventArgs(string aLogMessage)
        {
            _LogMessage = aLogMessage;
        }
        #endregion
    }
}
