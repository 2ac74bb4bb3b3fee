/*
 * Carries one simulated time, fixed at construction and exposed read-only through Time, to
 * handlers of SimClock's time-change event.
 */
using System;

namespace Sydelia.SimTradeV4.Client.Utility
{
    /// <summary>
    /// SimClock 的时间变化事件参数：当前的模拟时间。
    /// </summary>
    public class SimClockEventArgs : EventArgs
    {
        private DateTime time;

        public SimClockEventArgs(DateTime time)
        {
            this.time = time;
        }

        public DateTime Time
        {
            get { return this.time; }
        }
    }
}
