/*
 * Lists, looks up, registers and sends notifications through remote calls. Each method builds
 * TagInfo descriptors for its parameters in signature order and pairs them with the argument
 * values in a CallMessage. It passes that message to the inherited Invoke under its operation id
 * and casts the ResponseMessage's ReturnValue wherever a result is expected.
 * GetAllKnownNotificationNameIds and RegisterNotification return UInt32 name ids, the same type
 * that GetNotificationName and SendNotification take as input.
 */
namespace Arp.System.Nm.Services {
    #region Using Directives

    using global::System;
    using global::System.Runtime.CompilerServices;

    using Ade.CommonRemoting;
    using Ade.CommonRemoting.Internal;
    using Ade.CommonRemoting.Services;

    #endregion Using Directives

    /// <summary>
    /// Client stub for the notification manager, with operation ids 1 to 4.
    /// </summary>
    public class NotificationManagerServiceProxy : RemotingProxyBase, INotificationManagerService {
        public global::System.UInt32[] GetAllKnownNotificationNameIds() {
            // There are no parameters, so the tag array and _args are both empty. CallMessage
            // still receives them as zero-length arrays rather than null.
            TagInfo[] _requestTags = new TagInfo[] {
                    };
            Object[] _args = new Object[] {
                    };
            // An array of U4 elements, unsigned 32-bit, which matches UInt32 on the C# side.
            TagInfo _resultTag = new TagInfo(
                        CoreType.Array,
                        0,
                        typeof(global::System.UInt32[]),
                        isNullable: false) {
                            ElementTag = new TagInfo(
                                CoreType.U4,
                                0,
                                typeof(global::System.UInt32),
                                isNullable: false)};
            CallMessage _message = new CallMessage(_requestTags, _args, _resultTag);
            ResponseMessage _response = this.Invoke(_message, 1);
            return (global::System.UInt32[])_response.ReturnValue;
        }
        public global::System.String GetNotificationName(global::System.UInt32 notificationNameId) {
            TagInfo[] _requestTags = new TagInfo[] {
                    new TagInfo(
                        CoreType.U4,
                        0,
                        typeof(global::System.UInt32),
                        isNullable: false)};
            Object[] _args = new Object[] {
                    notificationNameId};
            // The name comes back under the same fixed-length string descriptor that is used for
            // outgoing strings.
            TagInfo _resultTag = new TagInfo(
                        CoreType.ComparableString,
                        AdeMarshalType.ByFixedLengthValue,
                        typeof(global::System.String),
                        isNullable: false);
            CallMessage _message = new CallMessage(_requestTags, _args, _resultTag);
            ResponseMessage _response = this.Invoke(_message, 2);
            // This is a reference cast, so a null ReturnValue reaches the caller as null rather
            // than throwing.
            return (global::System.String)_response.ReturnValue;
        }
        /// <summary>
        /// The severity enum travels as a 32-bit signed value.
        /// </summary>
        public global::System.UInt32 RegisterNotification(global::System.String notificationName, global::System.String senderName, Severity severity, global::System.String payloadTypeName) {
            // Four tags: three strings around one Enum tag. The three string tags are
            // interchangeable, so a misplaced string argument in _args would not show up as a
            // descriptor mismatch, while only severity's slot is checked by its Enum tag.
            TagInfo[] _requestTags = new TagInfo[] {
                    new TagInfo(
                        CoreType.ComparableString,
                        AdeMarshalType.ByFixedLengthValue,
                        typeof(global::System.String),
                        isNullable: false),
                    new TagInfo(
                        CoreType.ComparableString,
                        AdeMarshalType.ByFixedLengthValue,
                        typeof(global::System.String),
                        isNullable: false),
                    new TagInfo(
                        CoreType.Enum,
                        0,
                        typeof(Severity),
                        isNullable: false) {
                            ElementTag = new TagInfo(
                                CoreType.I4,
                                0,
                                (Type)null,
                                isNullable: false)},
                    new TagInfo(
                        CoreType.ComparableString,
                        AdeMarshalType.ByFixedLengthValue,
                        typeof(global::System.String),
                        isNullable: false)};
            // severity is boxed as Severity, which matches the Enum tag in the third slot.
            Object[] _args = new Object[] {
                    notificationName,
                    senderName,
                    severity,
                    payloadTypeName};
            TagInfo _resultTag = new TagInfo(
                        CoreType.U4,
                        0,
                        typeof(global::System.UInt32),
                        isNullable: false);
            CallMessage _message = new CallMessage(_requestTags, _args, _resultTag);
            ResponseMessage _response = this.Invoke(_message, 3);
            // Unboxing cast to UInt32: a null ReturnValue would throw NullReferenceException.
            return (global::System.UInt32)_response.ReturnValue;
        }
        public void SendNotification(global::System.UInt32 notificationNameId, global::System.DateTime timestamp, global::System.String payload) {
            // DateTime travels under its own CoreType, and the proxy passes timestamp as given,
            // without changing its Kind or converting it.
            TagInfo[] _requestTags = new TagInfo[] {
                    new TagInfo(
                        CoreType.U4,
                        0,
                        typeof(global::System.UInt32),
                        isNullable: false),
                    new TagInfo(
                        CoreType.DateTime,
                        0,
                        typeof(global::System.DateTime),
                        isNullable: false),
                    new TagInfo(
                        CoreType.ComparableString,
                        AdeMarshalType.ByFixedLengthValue,
                        typeof(global::System.String),
                        isNullable: false)};
            Object[] _args = new Object[] {
                    notificationNameId,
                    timestamp,
                    payload};
            // A Void result tag still has to be supplied. Because the response is not read
            // afterward, SendNotification gives the caller no result beyond Invoke returning.
            TagInfo _resultTag = new TagInfo(
                        CoreType.Void,
                        0,
                        typeof(void),
                        isNullable: false);
            CallMessage _message = new CallMessage(_requestTags, _args, _resultTag);
            this.Invoke(_message, 4);
        }
    }
}
