using Ade.CommonRemoting;
using Arp.System.Rsc.Services;

namespace Arp.Io.ProfinetStack.Controller.Services
{
	/// <summary>
	/// Address conversion interface
	/// </summary>
	[Secure]
	[RemotingService("Arp")]
	public interface IAddressConversionService
	{
		/// <summary>
		/// Converts the specified IP address to a node ID.
		/// </summary>
		/// <param name="address">IPv4 address of the node.</param>
		/// <param name="id"><see cref="Profinet"/> node ID of the specified IP address.</param>
		/// <returns>Operation result.</returns>
		[RemotingMethod(1)]
		uint AddressToId(
			ProfinetAddress address,
			out uint id
			);

		/// <summary>
		/// Converts the specified node ID to an IP address.
		/// </summary>
		/// <param name="id"><see cref="Profinet"/> node ID.</param>
		/// <param name="address">IPv4 address of the specified node ID.</param>
		/// <returns>Operation result.</returns>
		[RemotingMethod(2)]
		uint IdToAddress(
			uint id,
			out ProfinetAddress address
			);
	}
}
