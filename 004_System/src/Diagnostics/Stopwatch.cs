/*
 * Measures elapsed time with DateTime.UtcNow ticks, which are 100 ns each and match Frequency's
 * 10,000,000 per second. m_startTicks marks the start of the current run, and m_deltaTicks sums
 * finished runs. Each elapsed getter adds the live span to that sum.
 */
using System;

namespace System.Diagnostics
{
	public class Stopwatch
	{
		/// <summary>
		/// Zero doubles as the stopped flag, so IsRunning and the elapsed getters test it.
		/// </summary>
		private long m_startTicks;
		private long m_deltaTicks;
		public static readonly long Frequency = 10000000;
		public static readonly bool IsHighResolution = true;

		public Stopwatch()
		{
		}

		public bool IsRunning { get { return (m_startTicks != 0); } }

		public TimeSpan Elapsed
		{
			get
			{
				if (m_startTicks != 0)
				{
                    return new TimeSpan((DateTime.UtcNow.Ticks - m_startTicks) + m_deltaTicks);
				}
				else
				{
					return new TimeSpan(m_deltaTicks);
				}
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
				else
				{
					return m_deltaTicks;
				}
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
				// There are 10,000 ticks per millisecond and integer division truncates, so 25,999
				// ticks gives 2 ms.
				return ticks / (10000);
			}
		}

		public static Stopwatch StartNew()
		{
			Stopwatch sw = new Stopwatch();
			sw.Start();
			return sw;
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

		public void Restart()
		{
			Stop();
			Reset();
			Start();
		}

		/// <summary>
		/// Calling Start while running restarts the current run from now but keeps m_deltaTicks.
		/// </summary>
		public void Start()
		{
			m_startTicks = DateTime.UtcNow.Ticks;
		}

		public void Stop()
		{
			// The guard stops a second Stop from adding the whole UtcNow tick count.
			if (m_startTicks != 0)
			{
				m_deltaTicks += DateTime.UtcNow.Ticks - m_startTicks;
			}
			m_startTicks = 0;
		}

		public virtual String ToString(Object obj)
		{
			// The argument only needs to be some Stopwatch; this instance's Elapsed is what is
			// formatted. Null and other types throw.
			if (obj is Stopwatch)
				return Elapsed.ToString();

			throw new ArgumentException();
		}
	} // class..
}
