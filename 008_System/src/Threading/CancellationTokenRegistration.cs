/*
 * A registration is a struct that points to a shared record of the token, the plain callback (or
 * null) and the slot index, so all copies share one disposed flag. Dispose deregisters once: the
 * first call passes the callback and index to the token's Deregister, and later calls on any copy
 * do nothing.
 */
using System;

namespace System.Threading
{
public struct CancellationTokenRegistration : IEquatable<CancellationTokenRegistration>, IDisposable
{
	private class CancellationTokenRegistrationBase
	{
		public CancellationToken	    m_token;
		public Action 			    m_callback;
		public int			    m_index;
		public bool			    m_isDisposed;
	}

	private CancellationTokenRegistrationBase m_base;

	/// <summary>
	/// Plain callbacks keep index 0, which Deregister ignores because their callback is non-null.
	/// </summary>
	internal CancellationTokenRegistration(CancellationToken token, Action callback, int index = 0) {
		m_base = new CancellationTokenRegistrationBase ();
		m_base.m_token = token;
		m_base.m_callback = callback;
		m_base.m_index = index;
	}

	public void Dispose() {
		if (m_base.m_isDisposed == false) {
			m_base.m_isDisposed = true;
			m_base.m_token.Deregister (m_base.m_callback, m_base.m_index);
		}
	}

	public static bool operator== (CancellationTokenRegistration left, CancellationTokenRegistration right)
	{
		return left.Equals(right);
	}

	public static bool operator!= (CancellationTokenRegistration left, CancellationTokenRegistration right)
	{
		return !left.Equals(right);
	}

	public override bool Equals(object obj) {
		bool ret = false;
		if (obj is CancellationTokenRegistration) {
			ret = this.Equals((CancellationTokenRegistration)obj);
		}
		return ret;
	}

	public bool Equals(CancellationTokenRegistration other) {
		return false;
	}

	public override int GetHashCode() {
		return 0;
	}
}
}
