using Ade.CommonRemoting;
using Arp.System.Rsc.Services;

namespace Arp.Io.Profibus.Services
{
	/// <summary>
	/// IAcyclicCommunicationService.
	/// Provides functions for acyclic communication.
	/// </summary>
	[Secure]
	[RemotingService("Arp")]
	public interface IAcyclicCommunicationService
	{
		/// <summary>
		/// Read acyclic data via acyclic communication mechanism.
		/// </summary>
		/// <param name="parameters">A <see cref="RecordParameters"/> object that specifies the station address, slot index, data addressing index, and the requested data length.</param>
		/// <param name="data">Value of the requested record read from the station.</param>
		/// <returns>A <see cref="RecordResult"/> that describes the state of the read accessing.</returns>
		[RemotingMethod(1)]
		RecordResult ReadRecord(
			RecordParameters parameters,
			out byte[] data
			);

		/// <summary>
		/// Write acyclic data via acyclic communication mechanism.
		/// </summary>
		/// <param name="parameters">A <see cref="RecordParameters"/> object that specifies the station address, slot index, data addressing index, and the requested data length.</param>
		/// <param name="data">Value of the requested record write to the station.</param>
		/// <returns>A <see cref="RecordResult"/> that describes the state of the write accessing.</returns>
		[RemotingMethod(2)]
		RecordResult WriteRecord(
			RecordParameters parameters,
			byte[] data
			);
	}
}
