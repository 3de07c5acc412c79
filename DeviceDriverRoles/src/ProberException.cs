/*
 * Abstract base for driver exceptions; its three constructors pass straight to Exception, and
 * subclasses call LogToSmartInspect to send a message to SmartInspect's main session at a chosen
 * severity.
 */
using Gurock.SmartInspect;
using System;

namespace DeviceDriverRoles
{
    public abstract class ProberException : Exception
    {
        protected ProberException(string aMsg) : base(aMsg)
        {
        }

        protected ProberException(string aMsg, Exception aInnerException)
            : base(aMsg, aInnerException)
        {
        }
        protected ProberException() : base()
        {
        }

        /// <summary>
        /// Logs through the shared SiAuto.Main session rather than a session owned by the
        /// exception.
        /// </summary>
        protected void LogToSmartInspect(string aMsg, DeviceDriverLogSeverity aSev)
        {
            switch (aSev)
            {
                case DeviceDriverLogSeverity.Debug:
                    SiAuto.Main.LogDebug(aMsg);
                    break;
                case DeviceDriverLogSeverity.Error:
                    SiAuto.Main.LogError(aMsg);
                    break;
                case DeviceDriverLogSeverity.Fatal:
                    SiAuto.Main.LogFatal(aMsg);
                    break;
                case DeviceDriverLogSeverity.Info:
                    // Info maps to LogMessage, SmartInspect's message level.
                    SiAuto.Main.LogMessage(aMsg);
                    break;
                case DeviceDriverLogSeverity.Warning:
                    SiAuto.Main.LogWarning(aMsg);
                    break;
                // Any value outside the five named cases, such as an integer cast to the enum, is
                // logged as debug.
                default:
                    SiAuto.Main.LogDebug(aMsg);
                    break;
            }
        }
    }
}
