/*
 * A source owns one token, made in the constructor with the source as owner and an optional delay,
 * and cancels it through Cancel or CancelAfter. Each source holds at most one linked source and
 * forwards every cancel to it, so a chain of sources cancels in order. Dispose marks the source
 * and closes its token's event; Token, Cancel and CancelAfter throw afterwards.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Permissions;

namespace System.Threading
{
public class CancellationTokenSource : IDisposable
{
	/// <summary>
	/// Only one link is kept: linking this source into a second linked source overwrites the first.
	/// </summary>
	private CancellationTokenSource m_linkedSource;
	private CancellationToken       m_token;
	private bool                    m_disposed;

	public CancellationTokenSource() {
		m_token = new CancellationToken (this, 0);
	}

	public CancellationTokenSource(TimeSpan delay) {
		// -1 and 0 arm no timed cancel; a 1500 ms span arms a 1500 ms delay.
		long num = delay.TotalMillisecondsAsLong;
		
		if (num < -1 || num > 0x7fffffff) {
			AppDomain.ThrowArgumentOutOfRangeException ();
		}

		m_token = new CancellationToken (this, (int)num);
	}

	public CancellationTokenSource(int millisecondsDelay) {
		if (millisecondsDelay < -1) {
			AppDomain.ThrowArgumentOutOfRangeException ();
		}

		m_token = new CancellationToken (this, millisecondsDelay);
	}

	public bool IsCancellationRequested {
		get {
			return m_token.IsCancellationRequested;
		}
	}
    
	public CancellationToken Token {
		get {
			CheckDisposed ();
			return m_token;
		}
	}

	/// <summary>
	/// This token and its callbacks finish before the linked source is cancelled.
	/// </summary>
	public void Cancel() {
		CheckDisposed ();
		
		m_token.Cancel (0);

		if (m_linkedSource != null)
			m_linkedSource.Cancel ();
	}

	public void Cancel(bool throwOnFirstException) {
		// this is what profile 3.5 does, but it looks extremely wrong
		// (to the point it breaks propagation of cancellation from linked tokens)
		Cancel ();
	}

	public void CancelAfter(TimeSpan delay) {
		long num = delay.TotalMillisecondsAsLong;

		if (num < 0 || num > 0x7fffffff) {
			AppDomain.ThrowArgumentOutOfRangeException ();
		}

		CancelAfter ((int)num);
	}

	/// <summary>
	/// A delay of 0 cancels at once. A positive delay arms the timer, and the same delay is passed
	/// down the link, where that source's timer starts at its own call.
	/// </summary>
	public void CancelAfter(int millisecondsDelay) {
		CheckDisposed ();
		if (millisecondsDelay < 0) {
			AppDomain.ThrowArgumentOutOfRangeException ();
		}

		m_token.Cancel (millisecondsDelay);

		if (m_linkedSource != null)
			m_linkedSource.CancelAfter(millisecondsDelay);
	}

	/// <summary>
	/// After linking, cancelling either source cancels the returned one; cancelling the returned
	/// one leaves them untouched.
	/// </summary>
	public static CancellationTokenSource CreateLinkedTokenSource(CancellationToken token1, CancellationToken token2) {
		if (token1.IsDisposed() || token2.IsDisposed()) {
			AppDomain.ThrowObjectDisposedException ();
		}

		if (!token1.CanBeCanceled || !token2.CanBeCanceled) {
			AppDomain.ThrowArgumentException ();
		}

		CancellationTokenSource ret = new CancellationTokenSource();
		CancellationTokenSource src = token1.Source;

		if (src == null) {
			AppDomain.ThrowArgumentException ();
		}

		src.m_linkedSource = ret;

		src = token2.Source;

		if (src == null) {
			AppDomain.ThrowArgumentException ();
		}

		src.m_linkedSource = ret;

		return ret;
	}

	/// <summary>
	/// A disposed or sourceless token throws partway through, after the sources of earlier tokens
	/// are already linked.
	/// </summary>
	public static CancellationTokenSource CreateLinkedTokenSource(params CancellationToken[] tokens) {
		if (tokens == null) {
			AppDomain.ThrowArgumentNullException ();
		} else if (tokens.Length == 0) {
			AppDomain.ThrowArgumentException ();
		}

		CancellationTokenSource ret = new CancellationTokenSource ();

		for (int i = 0; i < tokens.Length; i++) {
			if (tokens[i].IsDisposed()) {
				AppDomain.ThrowObjectDisposedException ();
			}

			CancellationTokenSource src = tokens[i].Source;

			if (src == null) {
				AppDomain.ThrowArgumentException ();
			}

			src.m_linkedSource = ret;
		}

		return ret;
	
	}

	public void Dispose() {
		this.Dispose (true);
		GC.SuppressFinalize (this);
	}

	protected virtual void Dispose(bool disposing) {
		m_disposed = true;
		m_token.Dispose ();
	}

	internal void CheckDisposed() {
		if (m_disposed) {
			AppDomain.ThrowObjectDisposedException();
		}
	}
}

}
