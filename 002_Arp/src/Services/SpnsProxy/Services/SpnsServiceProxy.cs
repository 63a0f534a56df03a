/*
 * Passes raw byte requests, a firmware-update start and a firmware-update status query to a remote
 * service through RemotingProxyBase. Each method builds TagInfo descriptors for its parameters and
 * its return value. It wraps them together with the argument values in a CallMessage and calls the
 * base class Invoke with 1, 2 or 3. Byte arrays are described as arrays with a Byte element tag.
 * The out response is read back from OutArgs, while the status comes from ReturnValue.
 */
using System;

namespace Arp.Services.SpnsProxy.Services
{
	public class SpnsServiceProxy : global::Ade.CommonRemoting.Services.RemotingProxyBase, global::Arp.Services.SpnsProxy.Services.ISpnsService
	{
		/// <summary>
		/// Because this class declares its own member named Invoke, the calls below write
		/// base.Invoke, which points them plainly at RemotingProxyBase's message-sending method.
		/// </summary>
		public void Invoke(byte[] request, out byte[] response)
		{
			// The second descriptor's true flag marks response as an out parameter; its args slot
			// is null, and its value is read from OutArgs[1] after the call.
			global::Ade.CommonRemoting.Internal.TagInfo[] inArgs = new global::Ade.CommonRemoting.Internal.TagInfo[2]
			{
				new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.Array, global::Ade.CommonRemoting.AdeMarshalType.Normal, typeof(byte[]), false),
				new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.Array, global::Ade.CommonRemoting.AdeMarshalType.Normal, typeof(byte[]), true)
			};
			// Each array descriptor needs its own Byte element tag; request and response are
			// described the same way apart from the direction flag.
			inArgs[0].ElementTag = new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.Byte, global::Ade.CommonRemoting.AdeMarshalType.Normal, typeof(byte), false);
			inArgs[1].ElementTag = new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.Byte, global::Ade.CommonRemoting.AdeMarshalType.Normal, typeof(byte), false);
			object[] args = new object[2] { request, null };
			// A Void return descriptor is still supplied, because CallMessage takes a return
			// descriptor for every call.
			global::Ade.CommonRemoting.Internal.TagInfo returnType = new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.Void, global::Ade.CommonRemoting.AdeMarshalType.Normal, typeof(void), false);
			global::Ade.CommonRemoting.Internal.CallMessage callMessage = new global::Ade.CommonRemoting.Internal.CallMessage(inArgs, args, returnType);
			global::Ade.CommonRemoting.Internal.ResponseMessage responseMessage = base.Invoke(callMessage, 1);
			response = (byte[])((object[])responseMessage.OutArgs)[1];
		}

		public void StartSpnsFirmwareUpdate(uint options)
		{
			global::Ade.CommonRemoting.Internal.TagInfo[] inArgs = new global::Ade.CommonRemoting.Internal.TagInfo[1]
			{
				new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.UInt32, global::Ade.CommonRemoting.AdeMarshalType.Normal, typeof(uint), false)
			};
			// options is boxed as a uint to match the UInt32 descriptor above it.
			object[] args = new object[1] { options };
			global::Ade.CommonRemoting.Internal.TagInfo returnType = new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.Void, global::Ade.CommonRemoting.AdeMarshalType.Normal, typeof(void), false);
			global::Ade.CommonRemoting.Internal.CallMessage callMessage = new global::Ade.CommonRemoting.Internal.CallMessage(inArgs, args, returnType);
			// The response is discarded, since a void method with no out parameters has nothing to
			// read back.
			base.Invoke(callMessage, 2);
		}

		public global::Arp.Services.SpnsProxy.Services.SpnsFWUpdateStatus GetSpnsFirmwareUpdateStatus()
		{
			global::Ade.CommonRemoting.Internal.TagInfo[] inArgs = new global::Ade.CommonRemoting.Internal.TagInfo[0];
			object[] args = new object[0];
			global::Ade.CommonRemoting.Internal.TagInfo returnType = new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.Enum, global::Ade.CommonRemoting.AdeMarshalType.Normal, typeof(global::Arp.Services.SpnsProxy.Services.SpnsFWUpdateStatus), false);
			// SpnsFWUpdateStatus is described with an Int32 element tag, and ReturnValue is cast
			// back to that enum on return.
			returnType.ElementTag = new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.Int32, global::Ade.CommonRemoting.AdeMarshalType.Normal, null, false);
			global::Ade.CommonRemoting.Internal.CallMessage callMessage = new global::Ade.CommonRemoting.Internal.CallMessage(inArgs, args, returnType);
			global::Ade.CommonRemoting.Internal.ResponseMessage responseMessage = base.Invoke(callMessage, 3);
			return (global::Arp.Services.SpnsProxy.Services.SpnsFWUpdateStatus)responseMessage.ReturnValue;
		}
	}
}
