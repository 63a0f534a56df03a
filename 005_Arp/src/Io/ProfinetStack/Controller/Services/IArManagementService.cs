using System;

using Ade.CommonRemoting;
using Arp.System.Rsc.Services;

namespace Arp.Io.ProfinetStack.Controller.Services
{
	///<summary>
	///The service is used to open and close the communication channel between the controller and the device.
	///</summary>
	[Secure]
	[RemotingService("Arp")]
	public interface IArManagementService
	{
		///<summary>
		///Returns current state of the communication channel.
		///</summary>
		///<param name="stationName">Name of the slave station.</param>
		///<param name="arState">Current state of the communication channel. For more information <seealso cref="Controller.ARState"/></param>
		///<returns>Error code. </returns>
		[RemotingMethod(1)]
		UInt32 GetArState([AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)] String stationName, out UInt32 arState);

		///<summary>
		///Starts the communication with the specified device and returns the state of the communication channel.
		///</summary>
		///<param name="stationName">Name of the slave station.</param>
		///<param name="arState">Current state of the communication channel. For more information <seealso cref="Controller.ARState"/></param>
		///<returns>Error code. </returns>
		[RemotingMethod(2)]
		UInt32 StartAr([AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)] String stationName, out UInt32 arState);

		///<summary>
		///Stops the communication with the specified device and returns the state of the communication channel.
		///</summary>
		///<param name="stationName">Name of the slave station.</param>
		///<param name="arState">Current state of the communication channel. For more information <seealso cref="Controller.ARState"/></param>
		///<returns>Error code. </returns>
		[RemotingMethod(3)]
		UInt32 StopAr([AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)] String stationName, out UInt32 arState);
	}
}
