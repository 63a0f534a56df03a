using Ade.CommonRemoting;
using Arp.System.Rsc.Services;

namespace Arp.Io.ProfinetStack.Controller.Services
{
	///<summary>
	///IAcyclicCommunicationService.
	///Provides functions for acyclic communication.
	///</summary>
	[Secure]
	[RemotingService("Arp")]
	public interface IAcyclicCommunicationService
	{
		///<summary>
		///Read record from a controller.
		///</summary>
		///<param name="recordParam">A <see cref="RecordParam"/> object that specifies the API, slot and subslot ID, the record index, and the requested data length.</param>
		///<param name="data">Data read from the controller.</param>
		///<returns>A <see cref="RecordResult"/> that describes the result of the record read.</returns>
		[RemotingMethod(1)]
		RecordResult RecordRead(
			RecordParam recordParam,
			out byte[] data
			);
		
		///<summary>
		///Write record to a controller.
		///</summary>
		///<param name="recordParam">A <see cref="RecordParam"/> object that specifies the API, slot and subslot ID, the record index, and the length of the data to write.</param>
		///<param name="data">Data to write to the controller.</param>
		///<returns>A <see cref="RecordResult"/> that describes the result of the record write.</returns>
		[RemotingMethod(2)]
		RecordResult RecordWrite(
			RecordParam recordParam,
			byte[] data
			);
	}
}
