using Ade.CommonRemoting;
using Arp.System.Rsc.Services;

namespace Arp.Io.Interbus.Services
{
	/// <summary>
	/// IPcpService.
	/// Provides functions for writing and reading acyclic InterBus data.
	/// </summary>
	[Secure]
	[RemotingService("Arp")]
	public interface IPcpService
	{
		/// <summary>
		/// Triggers an Initiate service from the InterBus master device to the connected device.
		/// </summary>
		/// <param name="communicationReference">Remote station address.</param>
		/// <returns>A <see cref="InitiateResult"/> that describes the result of the initiate service and the remote device configuration.</returns>
		[RemotingMethod(1)]
		InitiateResult PcpInitiate(
			byte communicationReference
			);

		/// <summary>
		/// Triggers an Abort service from the InterBus master device to the connected remote device.
		/// </summary>
		/// <param name="communicationReference">Remote station address.</param>
		/// <param name="reasonCode">Reason of Abort.</param>
		/// <param name="abortDetail">Details of Abort.</param>
		[RemotingMethod(2)]
		void PcpAbort(
			byte communicationReference,
			byte reasonCode,
			byte[] abortDetail
			);
		
		/// <summary>
		/// Triggers an Identify service from the InterBus master device to the connected remote device.
		/// </summary>
		/// <param name="communicationReference">Remote station address.</param>
		/// <param name="invokeId">Client selectable value to match responses to requests.</param>
		/// <returns>A <see cref="IdentifyResult"/> that describes result of the Identify service.</returns>
		[RemotingMethod(3)]
		IdentifyResult PcpIdentify(
			byte communicationReference,
			byte invokeId
			);

		/// <summary>
		/// Triggers an Status service from the InterBus master device to the connected remote device.
		/// </summary>
		/// <param name="communicationReference">Remote station address.</param>
		/// <param name="invokeId">Client selectable value to match responses to requests.</param>
		/// <returns>A <see cref="StatusResult"/> that describes result of the device status service.</returns>
		[RemotingMethod(4)]
		StatusResult PcpStatus(
			byte communicationReference,
			byte invokeId
			);

		/// <summary>
		/// Reads acyclic data from specified InterBus device.
		/// </summary>
		/// <param name="communicationReference">Remote station address.</param>
		/// <param name="invokeId">Client selectable value to match responses to requests.</param>
		/// <param name="pcpObject">A <see cref="ObjectAddress"/> that specifies the index and sub-index of the requested data.</param>
		/// <param name="data">Data to be read.</param>
		/// <returns>A <see cref="InterbusResult"/> that describes the result of communication.</returns>
		[RemotingMethod(5)]
		InterbusResult PcpRead(
			byte communicationReference,
			byte invokeId,
			ObjectAddress pcpObject,
			out byte[] data
			);

		/// <summary>
		/// Writes acyclic data to specified InterBus device.
		/// </summary>
		/// <param name="communicationReference">Remote station address.</param>
		/// <param name="invokeId">Client selectable value to match responses to requests.</param>
		/// <param name="pcpObject">A <see cref="ObjectAddress"/> that specifies the index and sub-index of the addressed data.</param>
		/// <param name="data">Data to be written.</param>
		/// <returns>A <see cref="InterbusResult"/> that describes the result of communication.</returns>
		[RemotingMethod(6)]
		InterbusResult PcpWrite(
			byte communicationReference,
			byte invokeId,
			ObjectAddress pcpObject,
			byte[] data
			);
	}
}
