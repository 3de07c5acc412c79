/*
 * Base for device role drivers: it keeps the driver state and last error behind one lock, builds a
 * device ID from four overridable parts, and raises DevLogEvent with that ID in front of each
 * message. Subclasses write CurDriverState and ErrorException, and callers read them through
 * GetDriverState and GetError. Dispose is left to each subclass.
 */
using System;

namespace DeviceDriverRoles
{
    public abstract class BaseDeviceDriverRoleImplementor : IDeviceRole, IDisposable
    {
        #region Members

        private DevDriverState _CurDriverState;
        private Exception _ErrorException;
        /// <summary>
        /// One lock guards both fields, but each property takes it on its own, so reading state and
        /// then error is not one atomic snapshot.
        /// </summary>
        private readonly object _LockObject = new object();
        #endregion Members

        #region Properties

        protected DevDriverState CurDriverState
        {
            get
            {
                lock (_LockObject){
                    return _CurDriverState;
                }
            }
            set
            {
                lock (_LockObject)
                {
                    _CurDriverState = value;
                }
            }
        }

        protected Exception ErrorException
        {
            get
            {
                lock (_LockObject){
                    return _ErrorException;
                }
            }
            set
            {
                lock (_LockObject)
                {
                    _ErrorException = value;
                }
            }
        }

        #endregion

        public virtual String GetDeviceID()
        {
            // With no overrides, on a machine named LAB1 this yields "LAB1:::", since the last
            // three parts are empty strings.
            return $"{GetMachineID()}:{GetPhysicalConnection()}:{GetAddressInfo()}:{GetDeviceInfo()}";
        }

        public abstract void Dispose();
        
        public DevDriverState GetDriverState()
        {
            return CurDriverState;
        }
        
        public Exception GetError()
        {
            return ErrorException;
        }

        public event DevLogEventDelegate DevLogEvent;

        protected virtual String GetMachineID()
        {
            return Environment.MachineName;
        }

        protected virtual String GetPhysicalConnection()
        {
            return String.Empty;
        }

        protected virtual String GetDeviceInfo()
        {
            return String.Empty;
        }

        protected virtual String GetAddressInfo()
        {
            return String.Empty;
        }

        protected void Log(String aLogMessage)
        {
            // The text is built only when a handler is attached, and the ID is recomputed for
            // every message.
            if (DevLogEvent != null) DevLogEvent(this,new DevLogEventArgs($"{GetDeviceID()} {aLogMessage}"));
        }
    }
}
