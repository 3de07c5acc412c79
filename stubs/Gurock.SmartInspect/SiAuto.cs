/*
 * Stand-in for Gurock SmartInspect, the logging library the parts call (no registry serves it).
 * Only what the code calls: SiAuto.Main and its Session's Log methods. Each call appends one line
 * (time, level, text) to the file named by SENSORVIEWER_LOG, else SensorViewerGUI.log in the temp
 * folder. It never throws, since exception constructors call it.
 */
using System;
using System.Globalization;
using System.IO;

namespace Gurock.SmartInspect
{
    public static class SiAuto
    {
        public static readonly Session Main = new Session();
    }

    public class Session
    {
        private static readonly object _sync = new object();

        public void LogDebug(string title, params object[] args) { Write("Debug", title, args, null); }
        public void LogMessage(string title, params object[] args) { Write("Message", title, args, null); }
        public void LogWarning(string title, params object[] args) { Write("Warning", title, args, null); }
        public void LogError(string title, params object[] args) { Write("Error", title, args, null); }
        public void LogFatal(string title, params object[] args) { Write("Fatal", title, args, null); }
        public void LogException(Exception e) { Write("Exception", e?.Message, null, e); }
        public void LogException(string title, Exception e) { Write("Exception", title, null, e); }

        private static void Write(string level, string title, object[] args, Exception e)
        {
            try
            {
                string text = args == null || args.Length == 0 ? title : string.Format(CultureInfo.InvariantCulture, title, args);
                string path = Environment.GetEnvironmentVariable("SENSORVIEWER_LOG");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Path.GetTempPath(), "SensorViewerGUI.log");
                string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + " [" + level + "] " + text
                    + (e == null ? "" : Environment.NewLine + e) + Environment.NewLine;
                lock (_sync)
                    File.AppendAllText(path, line);
            }
            catch
            {
                // logging never throws
            }
        }
    }
}
