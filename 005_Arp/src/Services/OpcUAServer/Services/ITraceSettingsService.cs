using Ade.CommonRemoting;
using Arp.System.Rsc.Services;

namespace Arp.Services.OpcUAServer.Services
{
	/// <summary>
	/// ITraceSettingsService.
	/// Reads and sets the trace level of the OPC UA server.
	/// </summary>
	[Secure]
	[RemotingService("Arp")]
	public interface ITraceSettingsService
	{
		/// <summary>
		/// Returns the trace level of the server.
		/// </summary>
		/// <returns>The current <see cref="TraceLevel"/>.</returns>
		[RemotingMethod(1)]
		TraceLevel GetServerTraceLevel();

		/// <summary>
		/// Sets the trace level of the server.
		/// </summary>
		/// <param name="level">The new trace level.</param>
		/// <returns><see langword="true"/> if the level was taken.</returns>
		[RemotingMethod(2)]
		bool SetServerTraceLevel(
			TraceLevel level
			);
	}
}
