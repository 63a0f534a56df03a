using System;

using Ade.CommonRemoting;

namespace Arp.Io.ProfinetStack.Controller.Services
{
	///<summary>
	///AR data result.
	///</summary>
	public struct ArDataResult
	{
		///<summary>
		///AR data error code.
		///</summary>
		public ArDataAccessError ErrorCode;

		///<summary>
		///Attribute value.
		///</summary>
		[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
		public object Value;
	}
}
