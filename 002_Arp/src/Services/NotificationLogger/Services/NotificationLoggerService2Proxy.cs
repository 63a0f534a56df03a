/*
 * Calls a remote notification-logger service through RemotingProxyBase to read stored
 * notifications, delete them and list archive names. Every method follows the same sequence: it
 * describes each parameter with a TagInfo, using a nested ElementTag for array elements and enum
 * values and a FieldCount for structs. It puts the values in an args array of the same order,
 * describes the return value, and sends a CallMessage through the inherited Invoke with the
 * numbers 1, 2 and 3. None of the methods has out parameters, so each result is cast from
 * ReturnValue. The filter struct and the returned notification struct are both described with a
 * field count of 10.
 */
using System;

namespace Arp.Services.NotificationLogger.Services
{
	public class NotificationLoggerService2Proxy : global::Ade.CommonRemoting.Services.RemotingProxyBase, global::Arp.Services.NotificationLogger.Services.INotificationLoggerService2
	{
		public global::Arp.Services.NotificationLogger.Services.StoredNotification2[] ReadStoredNotifications(string[] archives, global::Arp.Services.NotificationLogger.Services.NotificationFilter2 filter, int limit, global::Arp.Services.NotificationLogger.Services.SortOrder sortOrder, bool includePayloadXml)
		{
			// Five descriptors follow the parameter order archives, filter, limit, sortOrder,
			// includePayloadXml, and the args array below must keep exactly that order.
			global::Ade.CommonRemoting.Internal.TagInfo[] inArgs = new global::Ade.CommonRemoting.Internal.TagInfo[5]
			{
				new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.Array, global::Ade.CommonRemoting.AdeMarshalType.Ansistring, typeof(string[]), false),
				new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.Struct, global::Ade.CommonRemoting.AdeMarshalType.Normal, typeof(global::Arp.Services.NotificationLogger.Services.NotificationFilter2), false),
				new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.Int32, global::Ade.CommonRemoting.AdeMarshalType.Normal, typeof(int), false),
				new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.Enum, global::Ade.CommonRemoting.AdeMarshalType.Normal, typeof(global::Arp.Services.NotificationLogger.Services.SortOrder), false),
				new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.Bool, global::Ade.CommonRemoting.AdeMarshalType.Normal, typeof(bool), false)
			};
			// The string[] descriptor needs an element tag so that each archive name is handled as
			// an ANSI string.
			inArgs[0].ElementTag = new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.ComparableString, global::Ade.CommonRemoting.AdeMarshalType.Ansistring, typeof(string), false);
			// The NotificationFilter2 descriptor gets a field count of 10, the same count set
			// later on the returned StoredNotification2 elements.
			inArgs[1].FieldCount = 10;
			// SortOrder is an enum, so its descriptor needs an Int32 element tag for the values.
			inArgs[3].ElementTag = new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.Int32, global::Ade.CommonRemoting.AdeMarshalType.Normal, null, false);
			object[] args = new object[5] { archives, filter, limit, sortOrder, includePayloadXml };
			// The result is an array; its element tag describes each StoredNotification2 struct,
			// and the field count of 10 goes on that element tag, not on the array itself.
			global::Ade.CommonRemoting.Internal.TagInfo returnType = new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.Array, global::Ade.CommonRemoting.AdeMarshalType.Normal, typeof(global::Arp.Services.NotificationLogger.Services.StoredNotification2[]), false);
			returnType.ElementTag = new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.Struct, global::Ade.CommonRemoting.AdeMarshalType.Normal, typeof(global::Arp.Services.NotificationLogger.Services.StoredNotification2), false);
			returnType.ElementTag.FieldCount = 10;
			global::Ade.CommonRemoting.Internal.CallMessage callMessage = new global::Ade.CommonRemoting.Internal.CallMessage(inArgs, args, returnType);
			global::Ade.CommonRemoting.Internal.ResponseMessage responseMessage = Invoke(callMessage, 1);
			// ReturnValue is cast straight to StoredNotification2[]; limit and sortOrder are only
			// sent along, and the proxy returns the array as received.
			return (global::Arp.Services.NotificationLogger.Services.StoredNotification2[])responseMessage.ReturnValue;
		}

		public int DeleteNotifications(string[] archives, global::Arp.Services.NotificationLogger.Services.NotificationFilter2 filter)
		{
			global::Ade.CommonRemoting.Internal.TagInfo[] inArgs = new global::Ade.CommonRemoting.Internal.TagInfo[2]
			{
				new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.Array, global::Ade.CommonRemoting.AdeMarshalType.Ansistring, typeof(string[]), false),
				new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.Struct, global::Ade.CommonRemoting.AdeMarshalType.Normal, typeof(global::Arp.Services.NotificationLogger.Services.NotificationFilter2), false)
			};
			// The archives and filter descriptors are built exactly as in ReadStoredNotifications,
			// including the ANSI element tag and field count 10, so both operations send the
			// filter in the same form.
			inArgs[0].ElementTag = new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.ComparableString, global::Ade.CommonRemoting.AdeMarshalType.Ansistring, typeof(string), false);
			inArgs[1].FieldCount = 10;
			object[] args = new object[2] { archives, filter };
			global::Ade.CommonRemoting.Internal.TagInfo returnType = new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.Int32, global::Ade.CommonRemoting.AdeMarshalType.Normal, typeof(int), false);
			global::Ade.CommonRemoting.Internal.CallMessage callMessage = new global::Ade.CommonRemoting.Internal.CallMessage(inArgs, args, returnType);
			global::Ade.CommonRemoting.Internal.ResponseMessage responseMessage = Invoke(callMessage, 2);
			// The Int32 result is unboxed to int and returned without further interpretation.
			return (int)responseMessage.ReturnValue;
		}

		public string[] GetArchiveNames()
		{
			// No parameters are sent, so the descriptor and value arrays are empty arrays rather
			// than null.
			global::Ade.CommonRemoting.Internal.TagInfo[] inArgs = new global::Ade.CommonRemoting.Internal.TagInfo[0];
			object[] args = new object[0];
			global::Ade.CommonRemoting.Internal.TagInfo returnType = new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.Array, global::Ade.CommonRemoting.AdeMarshalType.Ansistring, typeof(string[]), false);
			// Archive names come back as an ANSI string array, described the same way as the
			// archives parameter that the other two methods take.
			returnType.ElementTag = new global::Ade.CommonRemoting.Internal.TagInfo(global::Ade.CommonRemoting.Internal.CoreType.ComparableString, global::Ade.CommonRemoting.AdeMarshalType.Ansistring, typeof(string), false);
			global::Ade.CommonRemoting.Internal.CallMessage callMessage = new global::Ade.CommonRemoting.Internal.CallMessage(inArgs, args, returnType);
			global::Ade.CommonRemoting.Internal.ResponseMessage responseMessage = Invoke(callMessage, 3);
			return (string[])responseMessage.ReturnValue;
		}
	}
}
