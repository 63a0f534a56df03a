/*
 * Measures elapsed time from DateTime.UtcNow ticks of 100 ns. m_startTicks holds the running
 * segment's start, with 0 meaning stopped, and m_deltaTicks holds the total of finished segments.
 * The Elapsed properties add the live segment to that total; Stop folds the segment into it and
 * Reset zeroes both.
 */
using System;

namespace System.Diagnostics
{
    public class Stopwatch
    {
        private long m_startTicks;
        private long m_deltaTicks;

        /// <summary>
        /// Ticks per second, matching DateTime ticks, so ElapsedTicks divided by Frequency gives
        /// seconds.
        /// </summary>
        public static readonly long Frequency = 10000000L;

        public static readonly bool IsHighResolution = true;

        public Stopwatch() {}

        public bool IsRunning
        {
            get { return (m_startTicks != 0); }
        }

        public TimeSpan Elapsed
        {
            get
            {
                if (m_startTicks != 0)
                {
                    return new TimeSpan(DateTime.UtcNow.Ticks - m_startTicks + m_deltaTicks);
                }

                return new TimeSpan(m_deltaTicks);
            }
        }

        public long ElapsedTicks
        {
            get
            {
                if (m_startTicks != 0)
                {
                    return DateTime.UtcNow.Ticks - m_startTicks + m_deltaTicks;
                }

                return m_deltaTicks;
            }
        }

        public long ElapsedMilliseconds
        {
            get
            {
                long ticks;

                if (m_startTicks != 0)
                {
                    ticks = DateTime.UtcNow.Ticks - m_startTicks + m_deltaTicks;
                }
                else
                {
                    ticks = m_deltaTicks;
                }

                // Integer division truncates, so 25,000 ticks give 2 ms.
                return ticks / TimeSpan.TicksPerMillisecond;
            }
        }

        public static Stopwatch StartNew()
        {
            Stopwatch s = new Stopwatch();
            s.Start();
            return s;
        }

        public static long GetTimestamp()
        {
           return DateTime.UtcNow.Ticks;
        }

        public void Reset()
        {
            m_startTicks = 0;
            m_deltaTicks = 0;
        }

        /// <summary>
        /// Stop before Reset leaves a fresh running watch that carries no earlier time.
        /// </summary>
        public void Restart()
        {
            Stop();
            Reset();
            Start();
        }

        /// <summary>
        /// Calling Start while the watch is already running moves the start mark, so the time since
        /// the earlier Start is not added to the total.
        /// </summary>
        public void Start()
        {
            m_startTicks = DateTime.UtcNow.Ticks;
        }

        public void Stop()
        {
            // Stop while stopped adds nothing.
            if (m_startTicks != 0)
                m_deltaTicks += (DateTime.UtcNow.Ticks - m_startTicks);
            m_startTicks = 0;
        }

        /// <summary>
        /// The argument only decides between returning this instance's Elapsed text and throwing
        /// ArgumentException.
        /// </summary>
        public virtual string ToString(object obj)
        {
            if (obj is Stopwatch)
            {
                return this.Elapsed.ToString();
            }

            throw new ArgumentException();
        }
    }
}
