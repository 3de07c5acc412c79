/*
 * Pairs a log source name with its unit; both are fixed by the constructor because their setters
 * are private.
 */
using System;

namespace DeviceDriverRoles
{
    public class LogSourceInfo
    {
        #region Properties

        public String SourceName { get; private set; }
        public String Unit { get; private set; }

        #endregion
        #region Constructors

        public LogSourceInfo(String sourceName, String unit)
        {
            SourceName = sourceName;
            Unit = unit;
        }
        #endregion

    }
}
