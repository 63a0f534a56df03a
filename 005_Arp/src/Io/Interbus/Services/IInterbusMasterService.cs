using System;
using Ade.CommonRemoting;
using Arp.System.Rsc.Services;

namespace Arp.Io.Interbus.Services
{
	/// <summary>
	/// IInterbusMasterService.
	/// Provides functions for creating, handling and destructing InterBus configurations.
	/// </summary>
	[Secure]
	[RemotingService("Arp")]
	public interface IInterbusMasterService
	{
		/// <summary>
		/// InterBus control function.
		/// </summary>
		/// <param name="inData">Input data to Interbus control.</param>
		/// <param name="outData">Output data from Interbus control.</param>
		/// <returns>State of processing.</returns>
		[RemotingMethod(1)]
		UInt16 InterbusControl(
			UInt16[] inData,
			out UInt16[] outData
			);

		/// <summary>
		/// Create configuration in InterBus service handler.
		/// <br/>The configuration may contain InterBus items, dummy blocks, and extension blocks.
		/// </summary>
		/// <param name="frameReference">Frame reference of AXM.</param>
		/// <returns>A <see cref="InterbusResult"/> that describes result of the configuration efforts.</returns>
		[RemotingMethod(2)]
		InterbusResult CreateConfiguration(
			UInt16 frameReference
			);

		/// <summary>
		/// Read the configuration of InterBus device.
		/// </summary>
		/// <param name="configuration">InterBus configuration containing type and physical layer status information</param>
		/// <returns>A <see cref="InterbusResult"/> that describes result of the configuration efforts.</returns>
		[RemotingMethod(3)]
		InterbusResult ReadConfiguration(
			out DeviceConfiguration[] configuration
			);

		/// <summary>
		/// Write the assignment of the transmission modules to database of host communication.
		/// </summary>
		/// <param name="frameReference">Frame reference of AXM.</param>
		/// <param name="configuration">InterBus configuration containing type and physical layer status information</param>
		/// <returns>A <see cref="InterbusResult"/> that describes result of the configuration efforts.</returns>
		[RemotingMethod(4)]
		InterbusResult WriteConfiguration(
			UInt16 frameReference,
			DeviceConfiguration[] configuration
			);

		/// <summary>
		/// Sends an activate configuration request to the host communication. 
		/// <br/> 
		/// </summary>
		/// <param name="frameReference">Frame reference of AXM.</param>
		/// <returns>A <see cref="InterbusResult"/> that describes result of the configuration efforts.</returns>
		[RemotingMethod(5)]
		InterbusResult ActivateConfiguration(
			UInt16 frameReference
			);

		/// <summary>
		/// Sends an deactivate configuration request to the host communication. 
		/// </summary>
		/// <param name="frameReference">Frame reference of AXM.</param>
		/// <returns>A <see cref="InterbusResult"/> that describes result of the configuration efforts.</returns>
		[RemotingMethod(6)]
		InterbusResult DeactivateConfiguration(
			UInt16 frameReference
			);

		/// <summary>
		/// Starts InterBus data transfer.
		/// </summary>
		/// <returns>A <see cref="InterbusResult"/> which describes the result of starting InterBus data transfer.</returns>
		[RemotingMethod(7)]
		InterbusResult StartDataTransfer();

		/// <summary>
		/// Stops InterBus data transfer.
		/// <br/> 
		/// </summary>
		/// <returns>A <see cref="InterbusResult"/> which describes the result of stopping InterBus data transfer.</returns>
		[RemotingMethod(8)]
		InterbusResult StopDataTransfer();

		/// <summary>
		/// Triggers the ALARM_STOP service.
		/// <br/> 
		/// </summary>
		/// <returns>A <see cref="InterbusResult"/> which describes the result of alarm stop service.</returns>
		[RemotingMethod(9)]
		InterbusResult AlarmStop();
	}
}
