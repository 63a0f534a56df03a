/*
 * Queries device status remotely by identifier, either one at a time or as a batch. Each method
 * assembles TagInfo descriptors for its arguments and result and wraps them with the argument
 * values in a CallMessage. It hands that message to the inherited Invoke along with an operation
 * id, then casts ResponseMessage.ReturnValue to the declared type. The descriptor layout is the
 * same as in the device information proxy, and the two differ only in the contract they implement.
 */
namespace Arp.Device.Interface.Services {
    #region Using Directives

    using global::System;
    using global::System.Runtime.CompilerServices;

    using Ade.CommonRemoting;
    using Ade.CommonRemoting.Internal;
    using Ade.CommonRemoting.Services;

    #endregion Using Directives

    /// <summary>
    /// Client stub for device status, with operation ids 1 and 2.
    /// </summary>
    public class DeviceStatusServiceProxy : RemotingProxyBase, IDeviceStatusService {
        /// <summary>
        /// The state comes back boxed in its own type (e.g. a byte or a string), or null when it is
        /// not available.
        /// </summary>
        public global::System.Object GetItem(global::System.String identifier) {
            TagInfo[] _requestTags = new TagInfo[] {
                    new TagInfo(
                        CoreType.ComparableString,
                        AdeMarshalType.ByFixedLengthValue,
                        typeof(global::System.String),
                        isNullable: false)};
            Object[] _args = new Object[] {
                    identifier};
            // The Object result tag leaves the concrete type to the response, so callers have to
            // test what they receive before using it.
            TagInfo _resultTag = new TagInfo(
                        CoreType.Object,
                        AdeMarshalType.ByFixedLengthValue,
                        typeof(global::System.Object),
                        isNullable: false);
            CallMessage _message = new CallMessage(_requestTags, _args, _resultTag);
            ResponseMessage _response = this.Invoke(_message, 1);
            return (global::System.Object)_response.ReturnValue;
        }
        /// <summary>
        /// One state per identifier, in the order of the identifiers.
        /// </summary>
        public global::System.Object[] GetItems(global::System.String[] identifiers) {
            // An outer Array tag with a ComparableString ElementTag means a batch, for example
            // three identifiers, goes out as one array argument rather than three arguments. That
            // is why _args holds a single entry.
            TagInfo[] _requestTags = new TagInfo[] {
                    new TagInfo(
                        CoreType.Array,
                        0,
                        typeof(global::System.String[]),
                        isNullable: false) {
                            ElementTag = new TagInfo(
                                CoreType.ComparableString,
                                AdeMarshalType.ByFixedLengthValue,
                                typeof(global::System.String),
                                isNullable: false)}};
            Object[] _args = new Object[] {
                    identifiers};
            TagInfo _resultTag = new TagInfo(
                        CoreType.Array,
                        0,
                        typeof(global::System.Object[]),
                        isNullable: false) {
                            ElementTag = new TagInfo(
                                CoreType.Object,
                                AdeMarshalType.ByFixedLengthValue,
                                typeof(global::System.Object),
                                isNullable: false)};
            CallMessage _message = new CallMessage(_requestTags, _args, _resultTag);
            ResponseMessage _response = this.Invoke(_message, 2);
            // The cast to Object[] does not touch the elements, so each item keeps whatever boxed
            // type it arrived with.
            return (global::System.Object[])_response.ReturnValue;
        }
    }
}
