/*
 * Forwards string-resource reads and writes to a remote service through RemotingProxyBase, so
 * callers use IStringLocalizationService as if it were local. Each method builds one TagInfo
 * descriptor per parameter and an args array in the same order. It also describes the return
 * value, wraps all three in a CallMessage and hands that to the inherited Invoke with the number 1
 * for reads or 2 for writes. The ErrorCode comes back in the ResponseMessage's ReturnValue, and
 * out values come back in OutArgs at the parameter's own index.
 */
using System;

namespace Arp.Services.Ehmi.Services
{
	public class StringLocalizationServiceProxy : global::Ade.CommonRemoting.Services.RemotingProxyBase, global::Arp.Services.Ehmi.Services.IStringLocalizationService
	{
		public global::Arp.Services.Ehmi.Services.ErrorCode GetStringResource(string languageId, string id, out string text)
		{
			// Three descriptors match the three parameters by position, and all are
			// ANSI-marshalled strings; only the third has its last flag set, and that is the slot
			// read back into the out parameter text.
			global::Ade.CommonRemoting.Internal.TagInfo[] inArgs = new global::Ade.CommonRemoting.Internal.TagInfo[3]
			{
				new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.ComparableString, global::Ade.CommonRemoting.AdeMarshalType.Ansistring, typeof(string), false),
				new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.ComparableString, global::Ade.CommonRemoting.AdeMarshalType.Ansistring, typeof(string), false),
				new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.ComparableString, global::Ade.CommonRemoting.AdeMarshalType.Ansistring, typeof(string), true)
			};
			// The null slot keeps the array aligned with inArgs so index 2 stays the out position;
			// text is taken from the response, not from this slot.
			object[] args = new object[3] { languageId, id, null };
			global::Ade.CommonRemoting.Internal.TagInfo returnType = new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.Enum, global::Ade.CommonRemoting.AdeMarshalType.Normal, typeof(global::Arp.Services.Ehmi.Services.ErrorCode), false);
			// The ErrorCode descriptor carries an Int32 element tag for the enum's values, the
			// same form SetStringResource uses.
			returnType.ElementTag = new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.Int32, global::Ade.CommonRemoting.AdeMarshalType.Normal, null, false);
			global::Ade.CommonRemoting.Internal.CallMessage callMessage = new global::Ade.CommonRemoting.Internal.CallMessage(inArgs, args, returnType);
			global::Ade.CommonRemoting.Internal.ResponseMessage responseMessage = Invoke(callMessage, 1);
			// OutArgs is cast to object[] and indexed by parameter position, so index 2 matches
			// the third descriptor; reordering parameters means moving this index and the
			// descriptors together.
			text = (string)((object[])responseMessage.OutArgs)[2];
			return (global::Arp.Services.Ehmi.Services.ErrorCode)responseMessage.ReturnValue;
		}

		public global::Arp.Services.Ehmi.Services.ErrorCode SetStringResource(string languageId, string id, string text)
		{
			// Same layout as GetStringResource, except the third string is now an input, so every
			// flag is false and no OutArgs are read.
			global::Ade.CommonRemoting.Internal.TagInfo[] inArgs = new global::Ade.CommonRemoting.Internal.TagInfo[3]
			{
				new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.ComparableString, global::Ade.CommonRemoting.AdeMarshalType.Ansistring, typeof(string), false),
				new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.ComparableString, global::Ade.CommonRemoting.AdeMarshalType.Ansistring, typeof(string), false),
				new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.ComparableString, global::Ade.CommonRemoting.AdeMarshalType.Ansistring, typeof(string), false)
			};
			object[] args = new object[3] { languageId, id, text };
			global::Ade.CommonRemoting.Internal.TagInfo returnType = new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.Enum, global::Ade.CommonRemoting.AdeMarshalType.Normal, typeof(global::Arp.Services.Ehmi.Services.ErrorCode), false);
			returnType.ElementTag = new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.Int32, global::Ade.CommonRemoting.AdeMarshalType.Normal, null, false);
			global::Ade.CommonRemoting.Internal.CallMessage callMessage = new global::Ade.CommonRemoting.Internal.CallMessage(inArgs, args, returnType);
			// Number 2 tells this call apart from the read, which passes 1; the only result is the
			// ErrorCode unboxed from ReturnValue.
			global::Ade.CommonRemoting.Internal.ResponseMessage responseMessage = Invoke(callMessage, 2);
			return (global::Arp.Services.Ehmi.Services.ErrorCode)responseMessage.ReturnValue;
		}
	}
}
