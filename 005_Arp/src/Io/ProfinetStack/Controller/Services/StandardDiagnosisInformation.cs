using System;

namespace Arp.Io.ProfinetStack.Controller.Services
{
	///<summary>
	///Standard channel diagnosis.
	///</summary>
	public struct StandardDiagnosisInformation
	{
		///<summary>
		///Channel error type.
		///</summary>
		public UInt16 ChannelErrorType;

		///<summary>
		///Extended channel error type.
		///</summary>
		public UInt16 ExtChannelErrorType;

		///<summary>
		///Extended channel additional value.
		///</summary>
		public UInt32 ExtChannelAddValue;
	}

}
