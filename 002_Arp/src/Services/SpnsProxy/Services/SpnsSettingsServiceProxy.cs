/*
 * Reads and writes named settings on a remote service through RemotingProxyBase, exchanging each
 * value as a byte array. Both methods build descriptors for the name, the value and a
 * SpnsSettingResult struct described with a field count of 2. Each sends a CallMessage through the
 * inherited Invoke, with 1 for read and 2 for write, and returns nothing directly. Results reach
 * the caller only through out parameters, which are taken from OutArgs by parameter index.
 */
using System;

namespace Arp.Services.SpnsProxy.Services
{
	public class SpnsSettingsServiceProxy : global::Ade.CommonRemoting.Services.RemotingProxyBase, global::Arp.Services.SpnsProxy.Services.ISpnsSettingsService
	{
		public void ReadSetting(string name, out byte[] value, out global::Arp.Services.SpnsProxy.Services.SpnsSettingResult result)
		{
			// The true flags on the second and third descriptors mark value and result as outputs,
			// so name is the only input to this call.
			global::Ade.CommonRemoting.Internal.TagInfo[] inArgs = new global::Ade.CommonRemoting.Internal.TagInfo[3]
			{
				new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.ComparableString, global::Ade.CommonRemoting.AdeMarshalType.Ansistring, typeof(string), false),
				new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.Array, global::Ade.CommonRemoting.AdeMarshalType.Normal, typeof(byte[]), true),
				new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.Struct, global::Ade.CommonRemoting.AdeMarshalType.Normal, typeof(global::Arp.Services.SpnsProxy.Services.SpnsSettingResult), true)
			};
			inArgs[1].ElementTag = new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.Byte, global::Ade.CommonRemoting.AdeMarshalType.Normal, typeof(byte), false);
			// SpnsSettingResult is described with a field count of 2, and WriteSetting sets the
			// same count on the same struct.
			inArgs[2].FieldCount = 2;
			// The two null slots keep positions 1 and 2 free for the values copied back from
			// OutArgs.
			object[] args = new object[3] { name, null, null };
			global::Ade.CommonRemoting.Internal.TagInfo returnType = new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.Void, global::Ade.CommonRemoting.AdeMarshalType.Normal, typeof(void), false);
			global::Ade.CommonRemoting.Internal.CallMessage callMessage = new global::Ade.CommonRemoting.Internal.CallMessage(inArgs, args, returnType);
			global::Ade.CommonRemoting.Internal.ResponseMessage responseMessage = Invoke(callMessage, 1);
			value = (byte[])((object[])responseMessage.OutArgs)[1];
			// Both out values come from the same OutArgs array, index 1 for the bytes and index 2
			// for the result, in the same order as the descriptors.
			result = (global::Arp.Services.SpnsProxy.Services.SpnsSettingResult)((object[])responseMessage.OutArgs)[2];
		}

		public void WriteSetting(string name, byte[] value, out global::Arp.Services.SpnsProxy.Services.SpnsSettingResult result)
		{
			// Differs from ReadSetting only in the second flag: value is now an input, so only
			// result comes back.
			global::Ade.CommonRemoting.Internal.TagInfo[] inArgs = new global::Ade.CommonRemoting.Internal.TagInfo[3]
			{
				new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.ComparableString, global::Ade.CommonRemoting.AdeMarshalType.Ansistring, typeof(string), false),
				new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.Array, global::Ade.CommonRemoting.AdeMarshalType.Normal, typeof(byte[]), false),
				new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.Struct, global::Ade.CommonRemoting.AdeMarshalType.Normal, typeof(global::Arp.Services.SpnsProxy.Services.SpnsSettingResult), true)
			};
			inArgs[1].ElementTag = new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.Byte, global::Ade.CommonRemoting.AdeMarshalType.Normal, typeof(byte), false);
			inArgs[2].FieldCount = 2;
			object[] args = new object[3] { name, value, null };
			global::Ade.CommonRemoting.Internal.TagInfo returnType = new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.Void, global::Ade.CommonRemoting.AdeMarshalType.Normal, typeof(void), false);
			global::Ade.CommonRemoting.Internal.CallMessage callMessage = new global::Ade.CommonRemoting.Internal.CallMessage(inArgs, args, returnType);
			global::Ade.CommonRemoting.Internal.ResponseMessage responseMessage = Invoke(callMessage, 2);
			// Only OutArgs[2] is read here; index 1 belongs to the input value and is not copied
			// back to the caller.
			result = (global::Arp.Services.SpnsProxy.Services.SpnsSettingResult)((object[])responseMessage.OutArgs)[2];
		}
	}
}
