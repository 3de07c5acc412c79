/*
 * Waits on the handle in 1 ms slices and pumps the current thread's dispatcher between slices, so
 * queued work keeps running; returns whether the handle was signaled.
 */
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Melmevan.ExtensionMethods
{
    static public class WaitHandleExtensionMethods
    {
        public static bool WaitOneWhileDoingEvents(this WaitHandle wh, int? timeoutMs = null)
        {
            bool waitSuccess;
            // With timeoutMs of 3 this tries four waits before giving up; null means no limit.
            while(!(waitSuccess = wh.WaitOne(1))
                && (!timeoutMs.HasValue || timeoutMs.GetValueOrDefault() > 0))
            {
                DispatcherFrame df = new DispatcherFrame();
                DispatcherOperationCallback ok = f =>
                    { ((DispatcherFrame)f).Continue = false; return null; };
                Dispatcher.CurrentDispatcher.BeginInvoke(
                    DispatcherPriority.Background, ok, df);
                // Returns once the Background-priority callback clears Continue.
                Dispatcher.PushFrame(df);
                // Counts passes, not measured milliseconds.
                if (timeoutMs.HasValue) timeoutMs = 
                    timeoutMs == null ? null : timeoutMs -= 1;  
            }
            return waitSuccess;
        }
    }
}
