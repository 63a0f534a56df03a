using Ade.CommonRemoting;

namespace Arp.Io.ProfinetStack.Controller.Services
{
	/// <summary>
	/// Textual description of channel diagnosis process alarm reason.
	/// </summary>
	public struct ChannelProcessAlarmReasonInfo
	{
		///<summary>
		///Short name of channel diagnosis process alarm reason.
		///</summary>
		[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
		public string Name;
		
		///<summary>
		///Help string of channel diagnosis process alarm reason.
		///</summary>
		[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
		public string Help;
		
		//__Not supported currently__
		///<summary>
		///Extended short names of channel diagnosis process alarm reasons.
		///</summary>
		[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
		public string ExtReasonName;
		
		//__Not supported currently__
		///<summary>
		///Extended help strings of channel diagnosis process alarm reasons.
		///</summary>
		[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
		public string ExtReasonHelp;
	}
}
