using Ade.CommonRemoting;
using Arp.System.Rsc.Services;

namespace Arp.Io.Axioline.Services
{
	/// <summary>
	/// IAcyclicCommunicationService.
	/// Provides functions for acyclic communication.
	/// <br/>
	/// <br/>The communication consist of index-based read and write accesses. The addressing of the accessed data is done by the
	///	parameters of the PdiParam structure. PDI read accesses obtain the requested data by the parameter data interface (PDI). Write
	///	accesses are sent as changeData commands to the local host, which transfers the data to the destination stations by low-level
	///	protocols.
	/// </summary>
	[Secure]
	[RemotingService("Arp")]
	public interface IAcyclicCommunicationService
	{
		/// <summary>
		/// Read acyclic data via parameter data interface (PDI).
		/// </summary>
		/// <param name="pdiParam">Parameter data interface (PDI) containing general read and write command.</param>
		/// <param name="data">Value to read from the station.</param>
		/// <returns>A <see cref="PdiResult"/> that describes the state of the read accessing.</returns>
		[RemotingMethod(1)]
		PdiResult PdiRead(
			PdiParam pdiParam,
			out byte[] data
			);

		/// <summary>
		/// Write acyclic data via parameter data interface (PDI).
		/// </summary>
		/// <param name="pdiParam">Parameter data interface (PDI) containing general read and write command.</param>
		/// <param name="data">Value to write to the station.</param>
		/// <returns>A <see cref="PdiResult"/> that describes the state of the write accessing.</returns>
		[RemotingMethod(2)]
		PdiResult PdiWrite(
			PdiParam pdiParam,
			byte[] data
			);
	}
}
