namespace Arp.System.Nm.Services
{
	/// <summary>
	/// Severity of a notification.
	/// </summary>
	public enum Severity : int
	{
		/// <summary>
		/// Trace information.
		/// </summary>
		Trace = 0,
	}
}
