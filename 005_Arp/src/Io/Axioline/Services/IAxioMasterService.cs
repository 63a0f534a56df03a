using System;
using Ade.CommonRemoting;
using Arp.System.Rsc.Services;

namespace Arp.Io.Axioline.Services
{
	/// <summary>
	/// IAxioMasterService.
	/// Provides functions for creating, handling and destructing Axioline configurations.
	/// </summary>
	[Secure]
	[RemotingService("Arp")]
	public interface IAxioMasterService
	{
		/// <summary>
		/// Axioline control function.
		/// </summary>
		/// <param name="inData">Input data to axioline control.</param>
		/// <param name="outData">Output data from axioline control.</param>
		/// <returns>State of processing.</returns>
		[RemotingMethod(1)]
		UInt16 AxioControl(
			UInt16[] inData,
			out UInt16[] outData
			);
		
		/// <summary>
		/// Create configuration in axioline service handler.
		/// <br/>The configuration may contain axioline items, dummy blocks, and extension blocks.
		/// </summary>
		/// <param name="frameReference">Frame reference used by service.</param>
		/// <returns>A <see cref="AxioResult"/> that describes result of the configuration efforts.</returns>
		[RemotingMethod(2)]
		AxioResult CreateConfiguration(
			UInt16 frameReference
			);

		/// <summary>
		/// Read the configuration of axioline.
		/// </summary>
		/// <param name="frameReference">Frame reference of AXM.</param>
		/// <param name="configuration">Axioline configuration containing type and physical layer status information.</param>
		/// <returns>A <see cref="AxioResult"/> that describes result of the configuration efforts.</returns>
		[RemotingMethod(3)]
		AxioResult ReadConfiguration(
			UInt16 frameReference,
			out AxioDeviceConfiguration[] configuration
			);

		/// <summary>
		/// Write the assignment of the transmission modules to database of host communication.
		/// </summary>
		/// <param name="frameReference">Frame reference of AXL.</param>
		/// <param name="configuration">Axioline configuration containing type and physical layer status information.</param>
		/// <returns>A <see cref="AxioResult"/> that describes result of the configuration efforts.</returns>
		[RemotingMethod(4)]
		AxioResult WriteConfiguration(
			UInt16 frameReference,
			AxioDeviceConfiguration[] configuration
			);

		/// <summary>
		/// Activate the axioline configuration.
		/// </summary>
		/// <param name="frameReference">Frame reference of axioline service.</param>
		/// <returns>A <see cref="AxioResult"/> that describes result of the configuration efforts.</returns>
		[RemotingMethod(5)]
		AxioResult ActivateConfiguration(
			UInt16 frameReference
			);

		/// <summary>
		/// Deactivate the axioline configuration.
		/// </summary>
		/// <param name="frameReference">Frame reference of axioline service.</param>
		/// <returns>A <see cref="AxioResult"/> that describes result of the configuration efforts.</returns>
		[RemotingMethod(6)]
		AxioResult DeactivateConfiguration(
			UInt16 frameReference
			);

		/// <summary>
		/// Execute hardware and software reset of axioline.
		/// </summary>
		/// <returns>A <see cref="AxioResult"/> that describes result of the executing.</returns>
		[RemotingMethod(7)]
		AxioResult ResetMaster();
	}
}
