using Ade.CommonRemoting;

namespace Arp.Io.ProfinetStack.Controller.Services
{
	///<summary>
	///Textual description of channel diagnosis error type.
	///</summary>
	public struct ChannelErrorTypeInfo
	{
		///<summary>
		///Name of the channel diagnosis error type.
		///</summary>
		[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
		public string Name;

		///<summary>
		///Help string of channel diagnosis error type.
		///</summary>
		[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
		public string Help;

		//__Not supported currently__
		///<summary>
		///Extended Textual description of channel diagnosis error type.
		///</summary>
		[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
		public string ExtChannelErrorTypeName;

		//__Not supported currently__
		///<summary>
		///Extended help string of channel diagnosis error type.
		///</summary>
		[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
		public string ExtChannelErrorTypeHelp;
	}
}
