using System;
using System.Threading;

namespace System.Threading
{
/// <summary>
/// Wraps a ManualResetEvent and drives its native handle directly. A wait with a positive timeout
/// first polls the handle up to SpinCount times and only then blocks.
/// </summary>
public class ManualResetEventSlim : IDisposable
{
	private ManualResetEvent m_waitHandle;
	/// <summary>
	/// Every constructor overwrites this. The default constructors give 1 on a single processor and
	/// 10 when there is more than one.
	/// </summary>
	private int m_spinCount = 10;

	public ManualResetEventSlim() {
		m_waitHandle = new ManualResetEvent(false);
		/* this is .NET 4.0's behavior */
		m_spinCount = 1; /* We can't mark ourselves as spin since we don't permit spinCount == 0. */
		if (EnvironmentInternal.GetProcessorCount() > 1) {
			m_spinCount = 10;
		}
	}

	public ManualResetEventSlim(bool initialState) {

		m_waitHandle = new ManualResetEvent(initialState);
		/* this is .NET 4.0's behavior */
		m_spinCount = 1; /* We can't mark ourselves as spin since we don't permit spinCount == 0. */
		if (EnvironmentInternal.GetProcessorCount() > 1) {
			m_spinCount = 10;
		}
	}

	public ManualResetEventSlim(bool initialState, int spinCount) {
		// Accepts 0 to 2047 inclusive. With 0, a wait with a positive timeout goes straight to the
		// blocking call.
		if (spinCount < 0 || spinCount > 2047) {
			AppDomain.ThrowArgumentOutOfRangeException ();
		}
		m_waitHandle = new ManualResetEvent(initialState);
		m_spinCount = spinCount;
	}

	public void Dispose() {
		m_waitHandle.Dispose ();
		GC.SuppressFinalize (this);
	}

        public unsafe void Reset() {
		// Checks for disposal before the native pointer is used.
		m_waitHandle.CheckDisposed ();

		WaitHandleInternal.Release (m_waitHandle.waitHandleInternal, 1);
        }

        public unsafe void Set() {
		m_waitHandle.CheckDisposed ();

		WaitHandleInternal.Add (m_waitHandle.waitHandleInternal, 1);
        }

	public WaitHandle WaitHandle {
		get { return m_waitHandle; }
	}

        public bool IsSet {
		get {
			return m_waitHandle.IsSet ();
		}
        }

	public int SpinCount {
		get {
			return m_spinCount;
		}
	}

	public void Wait() {
        	Wait (-1);
	}

	public bool Wait(TimeSpan timeout) {
		long num = timeout.TotalMillisecondsAsLong;
		// The millisecond total must fit in an int, and -1 (no limit) is allowed. For example, a
		// 3-second TimeSpan becomes 3000.
		if (num > 0x7fffffffL || num < -1L) {
			AppDomain.ThrowArgumentOutOfRangeException ();
		}
		return Wait ((int)num);
	}

	public unsafe bool Wait(int millisecondsTimeout) {
		m_waitHandle.CheckDisposed ();
		int error = 0;
		bool ret;

		// Spinning happens only for a positive timeout. With 0 the single call below already
		// returns at once, and -1 blocks without limit.
		if (millisecondsTimeout > 0) {
			for (int i = 0; i < m_spinCount; i ++) {
				error = 0;
				/* spin until we hit the limit or we're signalled */
				if (WaitHandleInternal.WaitOne (m_waitHandle.waitHandleInternal, 0, ref error))
					return true;
				/* Release()'d when spinning, we can ignore that */
				if (error != 21 && error > 0)
					WaitHandle.ErrorHandler (error);
			}
		} else if (millisecondsTimeout < -1) {
			AppDomain.ThrowArgumentOutOfRangeException ();
		}

		ret = WaitHandleInternal.WaitOne (m_waitHandle.waitHandleInternal, millisecondsTimeout, ref error);

		// Code 21 and non-positive codes are not turned into exceptions.
		if (error != 21 && error > 0)
			WaitHandle.ErrorHandler (error);

		return ret;
        }

	public void Wait(CancellationToken cancellationToken) {
		Wait (-1, cancellationToken);
	}

	public unsafe bool Wait(int millisecondsTimeout, CancellationToken cancellationToken) {
		int error = 0;
		bool ret = true;

		if (millisecondsTimeout > 0) {
			m_waitHandle.CheckDisposed ();

			/* try spinning a bit before heading to the CancellationToken-ized wait handle */
			for (int i = 0; i < m_spinCount; i ++) {
				error = 0;
				/* spin until we hit the limit or we're signalled */
				if (WaitHandleInternal.WaitOne (m_waitHandle.waitHandleInternal, 0, ref error))
					return true;
				if (error != 21 && error > 0)
					WaitHandle.ErrorHandler (error);
			}
		} else if (millisecondsTimeout < -1) {
			AppDomain.ThrowArgumentOutOfRangeException ();
		}

		// Blocks on either this event or the token's event. A timeout yields false.
		int ret2 = WaitHandle.WaitAny2 (this.m_waitHandle, cancellationToken.WaitHandle, millisecondsTimeout);
		if (ret2 == WaitHandle.WaitTimeout)
			ret = false;

		// This runs after the wait, so a cancelled token throws even if the event was set or the
		// wait timed out.
		cancellationToken.ThrowIfCancellationRequested ();

		return ret;
        }

}

}
