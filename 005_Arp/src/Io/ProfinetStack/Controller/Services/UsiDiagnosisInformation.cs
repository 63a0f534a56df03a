using System;

namespace Arp.Io.ProfinetStack.Controller.Services
{
	///<summary>
	///Diagnosis with a user structure identifier (USI).
	///</summary>
	public struct UsiDiagnosisInformation
	{
		///<summary>
		///User structure identifier.
		///</summary>
		public UInt16 USI;

		///<summary>
		///Diagnosis data.
		///</summary>
		public Byte[] Data;
	}

}
