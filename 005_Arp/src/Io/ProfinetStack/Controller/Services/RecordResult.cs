using System;

namespace Arp.Io.ProfinetStack.Controller.Services
{
	///<summary>
	///Result of a record read or write.
	///</summary>
	public struct RecordResult
	{
		///<summary>
		///Error code; 0 for a positive response.
		///</summary>
		public Byte ErrorCode;

		///<summary>
		///Error decode.
		///</summary>
		public Byte ErrorDecode;

		///<summary>
		///Error code 1.
		///</summary>
		public Byte ErrorCode1;

		///<summary>
		///Error code 2.
		///</summary>
		public Byte ErrorCode2;
	}

}
