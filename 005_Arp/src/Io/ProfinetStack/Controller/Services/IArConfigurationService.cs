using System;
using Ade.CommonRemoting;
using Arp.System.Rsc.Services;

namespace Arp.Io.ProfinetStack.Controller.Services
{
	///<summary>
	///IArConfigurationService.
	///Provides functions for Ar configuration.
	///</summary>
	[Secure]
	[RemotingService("Arp")]
	public interface IArConfigurationService
	{
		///<summary>
		///Returns AR configuration.
		///</summary>
		///<param name="arUserId">The AR user ID.</param>
		///<returns><see cref="ArConfiguration" />.</returns>
		[RemotingMethod(1)]
		ArConfiguration GetConfiguration(
			UInt16 arUserId);

		///<summary>
		///Returns array of AR configurations.
		///</summary>
		///<param name="arUserIds">Array of UINT16 containing the AR user IDs.</param>
		///<returns>Array of <see cref="ArConfiguration" />, where each element contains the configuration of the respective AR.</returns>
		[RemotingMethod(2)]
		[return: GenerateAs(typeof(global::System.Collections.Generic.IEnumerator<ArConfiguration>))]
		ArConfiguration[] GetConfigurations(
			UInt16[] arUserIds);

		///<summary>
		///Returns AR difference.
		///</summary>
		///<param name="arUserId">The AR user ID.</param>
		///<returns><see cref="ArDifference" />.</returns>
		[RemotingMethod(3)]
		ArDifference GetDifference(
			UInt16 arUserId);

		///<summary>
		///Returns array of AR differences.
		///</summary>
		///<param name="arUserIds">Array of UINT16 containing the AR user IDs.</param>
		///<returns>Array of <see cref="ArDifference" />.</returns>
		[RemotingMethod(4)]
		[return: GenerateAs(typeof(global::System.Collections.Generic.IEnumerator<ArDifference>))]
		ArDifference[] GetDifferences(
			UInt16[] arUserIds);
	}
}
