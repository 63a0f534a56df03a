/*
 * Returns local time in microseconds (100 ns ticks divided by 10), truncated to uint, so the value
 * wraps every 2^32 µs.
 */
using Eclr.Internal;

namespace System.Diagnostics
{
    [Native]
    public static class StopwatchInternal
    {
        public static uint GetMicroTickCount()
        {            
            long ticks = DateTime.Now.Ticks; // counted in 100ns
        
            ticks /= 10;
          
            return (uint)ticks;
        }
    }
}
