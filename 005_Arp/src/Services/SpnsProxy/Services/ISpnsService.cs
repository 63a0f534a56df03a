using Ade.CommonRemoting;
using Arp.System.Rsc.Services;

namespace Arp.Services.SpnsProxy.Services
{
	/// <summary>
	/// ISpnsService.
	/// Exchanges requests with the SPNS and updates its firmware.
	/// </summary>
	[Secure]
	[RemotingService("Arp")]
	public interface ISpnsService
	{
		/// <summary>
		/// Sends a request to the SPNS and returns its response.
		/// </summary>
		/// <param name="request">Request bytes.</param>
		/// <param name="response">Response bytes.</param>
		[RemotingMethod(1)]
		void Invoke(
			byte[] request,
			out byte[] response
			);

		/// <summary>
		/// Starts a firmware update of the SPNS.
		/// </summary>
		/// <param name="options">Update options.</param>
		[RemotingMethod(2)]
		void StartSpnsFirmwareUpdate(
			uint options
			);

		/// <summary>
		/// Returns the state of the SPNS firmware update.
		/// </summary>
		/// <returns>The <see cref="SpnsFWUpdateStatus"/>.</returns>
		[RemotingMethod(3)]
		SpnsFWUpdateStatus GetSpnsFirmwareUpdateStatus();
	}
}
