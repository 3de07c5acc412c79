using System;
using System.Diagnostics;

namespace SensorViewer
{
    /// <summary>
    /// Clock with the resolution of a Stopwatch instead of the system timer. It is set to the
    /// system time at start and again after each sync period; Now never goes backwards.
    /// </summary>
    public class DateTimePrecise
    {
        private readonly Stopwatch _Stopwatch = Stopwatch.StartNew();
        private readonly long _SyncPeriodTicks;
        private DateTime _SyncTime;
        private long _SyncElapsedTicks;
        private DateTime _LastNow;

        /// <param name="aSyncPeriodSeconds">Seconds after which the clock is set to the system time again.</param>
        public DateTimePrecise(long aSyncPeriodSeconds)
        {
            _SyncPeriodTicks = aSyncPeriodSeconds * TimeSpan.TicksPerSecond;
            _SyncTime = DateTime.Now;
            _LastNow = _SyncTime;
        }

        public DateTime Now
        {
            get
            {
                lock (_Stopwatch)
                {
                    long lElapsedTicks = _Stopwatch.Elapsed.Ticks;
                    if (lElapsedTicks - _SyncElapsedTicks >= _SyncPeriodTicks)
                    {
                        _SyncTime = DateTime.Now;
                        _SyncElapsedTicks = lElapsedTicks;
                    }
                    DateTime lNow = _SyncTime.AddTicks(lElapsedTicks - _SyncElapsedTicks);
                    if (lNow < _LastNow)
                        lNow = _LastNow;
                    _LastNow = lNow;
                    return lNow;
                }
            }
        }
    }
}
