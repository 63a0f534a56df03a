/*
 * A token is a struct holding one reference to a shared base, so every copy sees the same cancel
 * flag, wait event and callbacks. Cancel(0) sets the flag, signals the event and runs the plain
 * callbacks and then the indexed ones. A positive delay only records a start tick, and the cancel
 * happens the next time IsCancellationRequested is asked after the delay has passed. Each Register
 * returns a registration that can remove the callback through Deregister. Dispose closes the
 * shared event, after which members that call CheckDisposed throw ObjectDisposedException.
 */
using System;

namespace System.Threading
{
public struct CancellationToken
{
	private class CancellationTokenBase
	{
		public CancellationTokenSource m_source;
		public ManualResetEvent        m_kernelEvent;
		public Action		       m_action;
		/// <summary>
		/// Parallel arrays: slot i holds a callback and its state, and a null slot is free for
		/// Register to reuse.
		/// </summary>
		public Action<object>[]        m_action2;
		public object[]		       m_action2State;
		public int		       m_cancelationStart;
		public int		       m_cancelationDelay;
		public bool		       m_isCanceled;

		internal void Cancel(int delay_ms) {
			lock (this)
			if (m_isCanceled == false) {
				// Calling this again before the delay ends restarts the timer from now with the
				// new delay.
				if (delay_ms > 0) {
					m_cancelationStart = Environment.TickCount;
					m_cancelationDelay = delay_ms;
				} else {
					// The flag is set before any callback runs, so a callback that queries the
					// token sees it cancelled. All callbacks run on the calling thread while the
					// lock is held.
					m_isCanceled = true;
					m_kernelEvent.Set ();
					if (m_action != null)
						m_action ();
					if (m_action2 != null) {
						for (int i = 0; i < m_action2.Length; i ++) {
							if (m_action2[i] != null)
							{
								/* rollup so mono doesn't miscompile this */
								Action<object> action = m_action2[i];
								object state = m_action2State[i];
								action (state);
							}
						}
					}
				}
			}
		}

		public bool IsCancellationRequested() {
			// Subtraction keeps working across a TickCount wrap: a start of 2147483000 and a later
			// tick of -2147483000 give 1296. With a delay of 100, the strict > means the cancel
			// happens only from 101 ms on.
			if (m_isCanceled == false && m_cancelationDelay > 0) {
				int tmp = (Environment.TickCount - m_cancelationStart);
				if (tmp > m_cancelationDelay) {
					// Expiry found here cancels as Cancel(0) does, so the event is signalled and
					// the callbacks run.
					m_cancelationDelay = 0;
					Cancel (0);
				}
			}
			return m_isCanceled;
		}

		internal void Register(Action callback) {
			lock (this) {
				// Cancel takes this same lock, so a callback is either added before Cancel runs
				// and is invoked by it, or finds the token cancelled and runs below, outside the
				// lock.
				if (IsCancellationRequested () == false) {
					m_action += callback;
					return;
				}
			}
			callback ();
		}

		/// <summary>
		/// Returns the slot index for Deregister. The first call allocates four slots and uses
		/// index 0. Later calls take the lowest null slot or, when all are full, double both arrays
		/// and use the first new slot: with four full slots the arrays grow to eight and the
		/// callback lands at 4.
		/// </summary>
		internal int Register(Action<object> callback, object state) {
			int index = 0;

			lock (this)
			if (m_action2 == null) {
				m_action2 = new Action<object>[4];
				m_action2State = new Object[4];
				m_action2[0] = callback;
				m_action2State[0] = state;
			} else {
				index = -1;
				for (int i = 0; i < m_action2.Length; i ++) {
					if (m_action2[i] == null) {
						m_action2[i] = callback;
						m_action2State[i] = state;
						index = i;
						break;
					}
				}
				if (index < 0) {
					index = m_action2.Length;
					Action<object>[] actions = new Action<object>[index * 2];
					object[] states = new object[index * 2];
					Array.Copy (m_action2, actions, index);
					Array.Copy (m_action2State, states, index);
					m_action2 = actions;
					m_action2State = states;
					m_action2[index] = callback;
					m_action2State[index] = state;
				}
			}
			
			return index;
		}

		/// <summary>
		/// A non-null callback is removed from the multicast delegate. A null callback selects the
		/// indexed form and frees that slot for reuse. An index past the array end is ignored.
		/// </summary>
		internal void Deregister(Action callback, int index) {
			if (callback != null)
			{
				m_action -= callback;
			}
			else if (m_action2 != null && index < m_action2.Length)
			{
				m_action2[index] = null;
				m_action2State[index] = null;
			}
		}
	}

	private CancellationTokenBase m_base;

	/// <summary>
	/// A default token, such as an optional parameter left at default, ran no constructor: it
	/// gets a base of its own that is never cancelled.
	/// </summary>
	private CancellationTokenBase Base {
		get {
			if (m_base == null)
				this = new CancellationToken (false);
			return m_base;
		}
	}

	public CancellationToken(bool canceled) {
		m_base = new CancellationTokenBase ();
		m_base.m_kernelEvent = new ManualResetEvent (false);
		m_base.m_isCanceled = canceled;
	}

	internal CancellationToken(CancellationTokenSource source, int millisecondsDelay) {
		m_base = new CancellationTokenBase ();
		m_base.m_kernelEvent = new ManualResetEvent (false);

		m_base.m_source = source;

		if (millisecondsDelay > 0) {
			m_base.m_cancelationStart = Environment.TickCount;
			m_base.m_cancelationDelay = millisecondsDelay;
		}
	}

	public bool CanBeCanceled {
		get {
			return Base.m_source != null;
		}
	}
    
	public bool IsCancellationRequested {
		get {
			return Base.IsCancellationRequested();
		}
	}

	public static CancellationToken None {
		get {
			return new CancellationToken(true);
		}
	}

	/// <summary>
	/// The event is set only when Cancel(0) runs, either directly or from an elapsed delay noticed
	/// by IsCancellationRequested. Waiting on the handle alone never checks the delay.
	/// </summary>
	public WaitHandle WaitHandle {
		get {
			CheckDisposed ();
			return Base.m_kernelEvent;
		}
	}
 
	public CancellationTokenRegistration Register(Action callback) {
		CheckDisposed ();
		if (callback == null) {
			AppDomain.ThrowArgumentNullException ();
		}

		Base.Register (callback);

		return new CancellationTokenRegistration(this, callback);
	}

	public CancellationTokenRegistration Register(Action<object> callback, object state) {
		CheckDisposed ();
		if (callback == null) {
			AppDomain.ThrowArgumentNullException ();
		}

		int index = Base.Register (callback, state);

		// The null callback tells Deregister to clear the slot at index instead.
		return new CancellationTokenRegistration(this, null, index);
	}

	public bool Equals(CancellationToken other) {
		return false;
	}

	public override bool Equals(object other) {
		CheckDisposed ();
		return this.Equals((CancellationToken)other);
	}

	public override int GetHashCode() {
		return 0;
	}

	public static bool operator== (CancellationToken left, CancellationToken right)
	{
		return left.Equals(right);
	}

	public static bool operator!= (CancellationToken left, CancellationToken right)
	{
		return !left.Equals(right);
	}

	public void ThrowIfCancellationRequested() {
		CheckDisposed ();

		if (IsCancellationRequested) {
			 ThrowOperationCanceledException();
		}
	}

	internal CancellationTokenSource Source {
		get {
			return Base.m_source;
		}
	}

	internal void Deregister(Action callback, int index) {
		Base.Deregister (callback, index);
	}

	internal void Cancel(int delay_ms) {
		Base.Cancel (delay_ms);
	}

	internal void Dispose() {
		Base.m_kernelEvent.Dispose ();
	}

	internal bool IsDisposed() {
		return Base.m_kernelEvent.IsDisposed();
	}

	private void CheckDisposed()
	{
		if (Base.m_kernelEvent.IsDisposed())
			AppDomain.ThrowObjectDisposedException ();
	}
	private void ThrowOperationCanceledException()
	{
		throw new OperationCanceledException(this);
	}
}

}
