/*
 * Reads and sets the OPC UA server's trace level through remote calls made by RemotingProxyBase.
 * Both methods describe TraceLevel as an enum whose values use a Byte element tag, and both send a
 * CallMessage through the inherited Invoke, with 1 for get and 2 for set. Each method then casts
 * ReturnValue to its declared result.
 */
using System;

namespace Arp.Services.OpcUAServer.Services
{
	public class TraceSettingsServiceProxy : global::Ade.CommonRemoting.Services.RemotingProxyBase, global::Arp.Services.OpcUAServer.Services.ITraceSettingsService
	{
		public global::Arp.Services.OpcUAServer.Services.TraceLevel GetServerTraceLevel()
		{
			global::Ade.CommonRemoting.Internal.TagInfo[] inArgs = new global::Ade.CommonRemoting.Internal.TagInfo[0];
			object[] args = new object[0];
			global::Ade.CommonRemoting.Internal.TagInfo returnType = new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.Enum, global::Ade.CommonRemoting.AdeMarshalType.Normal, typeof(global::Arp.Services.OpcUAServer.Services.TraceLevel), false);
			// This Byte element tag matches the one on SetServerTraceLevel's parameter, so the
			// enum is described in the same form in both directions.
			returnType.ElementTag = new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.Byte, global::Ade.CommonRemoting.AdeMarshalType.Normal, null, false);
			global::Ade.CommonRemoting.Internal.CallMessage callMessage = new global::Ade.CommonRemoting.Internal.CallMessage(inArgs, args, returnType);
			global::Ade.CommonRemoting.Internal.ResponseMessage responseMessage = Invoke(callMessage, 1);
			return (global::Arp.Services.OpcUAServer.Services.TraceLevel)responseMessage.ReturnValue;
		}

		public bool SetServerTraceLevel(global::Arp.Services.OpcUAServer.Services.TraceLevel level)
		{
			global::Ade.CommonRemoting.Internal.TagInfo[] inArgs = new global::Ade.CommonRemoting.Internal.TagInfo[1]
			{
				new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.Enum, global::Ade.CommonRemoting.AdeMarshalType.Normal, typeof(global::Arp.Services.OpcUAServer.Services.TraceLevel), false)
			};
			// Without this element tag the Enum descriptor would give no form for the level's
			// value; it mirrors the return descriptor of GetServerTraceLevel.
			inArgs[0].ElementTag = new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.Byte, global::Ade.CommonRemoting.AdeMarshalType.Normal, null, false);
			object[] args = new object[1] { level };
			global::Ade.CommonRemoting.Internal.TagInfo returnType = new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.Bool, global::Ade.CommonRemoting.AdeMarshalType.Normal, typeof(bool), false);
			global::Ade.CommonRemoting.Internal.CallMessage callMessage = new global::Ade.CommonRemoting.Internal.CallMessage(inArgs, args, returnType);
			global::Ade.CommonRemoting.Internal.ResponseMessage responseMessage = Invoke(callMessage, 2);
			// The remote side answers with a bool, which is unboxed and returned unchanged,
			// leaving the meaning of false to the caller.
			return (bool)responseMessage.ReturnValue;
		}
	}
}
