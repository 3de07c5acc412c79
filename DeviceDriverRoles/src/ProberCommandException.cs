/*
 * Defines a log severity scale and two prober exception types that write to SmartInspect inside
 * their constructors, so creating one logs an entry even if it is never thrown.
 * ProberCommandException uses Error severity when none is given. The inner-exception forms log the
 * inner exception before the message.
 */
using System;

using Gurock.SmartInspect;


namespace DeviceDriverRoles
{
    public enum DeviceDriverLogSeverity
    {
        /// <summary>
        /// No member is zero, so default(DeviceDriverLogSeverity) has no name; the values run from
        /// Debug 1 to Fatal 5.
        /// </summary>
        Debug = 1, 
        Info = 2, 
        Warning = 3, 
        Error = 4, 
        Fatal = 5
    }
    #region Commands
    public class ProberCommandException : ProberException
    {
        public ProberCommandException() : this("Prober command error with no message occured.")
        {
        }
        public ProberCommandException(string aMsg) : this(aMsg, DeviceDriverLogSeverity.Error)
        {
        }
        public ProberCommandException(string aMsg, DeviceDriverLogSeverity aSev) : base(aMsg)
        {
            LogToSmartInspect(aMsg, aSev);
        }
        public ProberCommandException(string aMsg, DeviceDriverLogSeverity aSev, Exception aInnerException) : base(aMsg,  aInnerException)
        {
            SiAuto.Main.LogException(aInnerException);
            LogToSmartInspect(aMsg, aSev);
        }
    }

    public class ProberCommunicationException : ProberException
    {
        /// <summary>
        /// The fixed text goes only to the log, because the base constructor is called without it.
        /// </summary>
        public ProberCommunicationException()
        {
            SiAuto.Main.LogError("Prober command error with no message occured.");
        }
        /// <summary>
        /// The message is logged as an error.
        /// </summary>
        public ProberCommunicationException(string aMsg) : base(aMsg)
        {
            SiAuto.Main.LogError(aMsg);
        }
        /// <summary>
        /// Unlike the single-argument form, this one logs through LogToSmartInspect with the given
        /// severity.
        /// </summary>
        public ProberCommunicationException(string aMsg, DeviceDriverLogSeverity aSev) : base(aMsg)
        {
            LogToSmartInspect(aMsg, aSev);
        }
        public  ProberCommunicationException(string aMsg, DeviceDriverLogSeverity aSev, Exception aInnerException) : base(aMsg, aInnerException)
        {
            SiAuto.Main.LogException(aInnerException);
            LogToSmartInspect(aMsg, aSev);
        }
    }
    #endregion
}
