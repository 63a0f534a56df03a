/*
 * Forwards nine network-load-limiter calls to a remote service through the inherited Invoke. Every
 * method takes the target interface as a single Byte tagged U1 in first position and returns a
 * NetloadLimiterErrorCode described by the same Enum tag with an I4 element. Inputs are tagged as
 * not nullable. Out parameters are still listed in the request tags, marked nullable, with null in
 * their argument slot, and their values are read back from OutArgs at the same index after Invoke
 * returns. Each method passes its own number to Invoke, counting from 1 to 9 in the order the
 * methods appear.
 */
namespace Arp.Hardware.Nim.Services {
    #region Using Directives

    using global::System;
    using global::System.Runtime.CompilerServices;

    using Ade.CommonRemoting.Internal;
    using Ade.CommonRemoting.Services;

    #endregion Using Directives

    public class NetloadLimiterServiceProxy : RemotingProxyBase, INetloadLimiterService {
        /// <summary>
        /// Reads the settings for one interface. The second tag describes NetloadLimiterSettings as
        /// a Struct with four fields, and it is nullable because the caller sends no value for an
        /// out parameter.
        /// </summary>
        public NetloadLimiterErrorCode GetSettings(global::System.Byte networkInterface, out NetloadLimiterSettings settings) {
            TagInfo[] _requestTags = new TagInfo[] {
                    new TagInfo(
                        CoreType.U1,
                        0,
                        typeof(global::System.Byte),
                        isNullable: false),
                    new TagInfo(
                        CoreType.Struct,
                        0,
                        typeof(NetloadLimiterSettings),
                        isNullable: true) {
                            FieldCount = 4}};
            // Null fills the out slot so the argument array keeps the same length and order as the
            // tag array: slot 0 pairs with the U1 tag and slot 1 with the Struct tag.
            Object[] _args = new Object[] {
                    networkInterface,
                    null};
            // The result tag marks an enum whose underlying value is described by an I4 element
            // tag with no Type, so the return value is cast back to NetloadLimiterErrorCode below.
            TagInfo _resultTag = new TagInfo(
                        CoreType.Enum,
                        0,
                        typeof(NetloadLimiterErrorCode),
                        isNullable: false) {
                            ElementTag = new TagInfo(
                                CoreType.I4,
                                0,
                                (Type)null,
                                isNullable: false)};
            CallMessage _message = new CallMessage(_requestTags, _args, _resultTag);
            ResponseMessage _response = this.Invoke(_message, 1);
            // OutArgs is cast to Object[] and indexed by parameter position, so index 1 is the
            // settings slot and index 0 belongs to networkInterface. Reordering the parameters
            // means changing this index together with the tag and argument arrays.
            settings = ((NetloadLimiterSettings)((Object[])_response.OutArgs)[1]);
            return (NetloadLimiterErrorCode)_response.ReturnValue;
        }
        /// <summary>
        /// Writes settings using the same four-field Struct tag as GetSettings, but marked not
        /// nullable because a value is sent. No out values are read back, only the error code.
        /// </summary>
        public NetloadLimiterErrorCode SetSettings(global::System.Byte networkInterface, NetloadLimiterSettings settings) {
            TagInfo[] _requestTags = new TagInfo[] {
                    new TagInfo(
                        CoreType.U1,
                        0,
                        typeof(global::System.Byte),
                        isNullable: false),
                    new TagInfo(
                        CoreType.Struct,
                        0,
                        typeof(NetloadLimiterSettings),
                        isNullable: false) {
                            FieldCount = 4}};
            // The caller's settings value goes in slot 1, matching the second request tag. The
            // interface byte stays in slot 0.
            Object[] _args = new Object[] {
                    networkInterface,
                    settings};
            TagInfo _resultTag = new TagInfo(
                        CoreType.Enum,
                        0,
                        typeof(NetloadLimiterErrorCode),
                        isNullable: false) {
                            ElementTag = new TagInfo(
                                CoreType.I4,
                                0,
                                (Type)null,
                                isNullable: false)};
            CallMessage _message = new CallMessage(_requestTags, _args, _resultTag);
            ResponseMessage _response = this.Invoke(_message, 2);
            return (NetloadLimiterErrorCode)_response.ReturnValue;
        }
        /// <summary>
        /// The byte limit is a UInt32 tagged U4, while SetPacketLimit takes a UInt16 tagged U2.
        /// Each tag's CoreType and Type must match the width of the value placed at the same index
        /// of the argument array.
        /// </summary>
        public NetloadLimiterErrorCode SetByteLimit(global::System.Byte networkInterface, global::System.UInt32 limit) {
            TagInfo[] _requestTags = new TagInfo[] {
                    new TagInfo(
                        CoreType.U1,
                        0,
                        typeof(global::System.Byte),
                        isNullable: false),
                    new TagInfo(
                        CoreType.U4,
                        0,
                        typeof(global::System.UInt32),
                        isNullable: false)};
            // The limit is boxed in its declared UInt32 width, so a value up to 4294967295 can be
            // sent unchanged.
            Object[] _args = new Object[] {
                    networkInterface,
                    limit};
            TagInfo _resultTag = new TagInfo(
                        CoreType.Enum,
                        0,
                        typeof(NetloadLimiterErrorCode),
                        isNullable: false) {
                            ElementTag = new TagInfo(
                                CoreType.I4,
                                0,
                                (Type)null,
                                isNullable: false)};
            CallMessage _message = new CallMessage(_requestTags, _args, _resultTag);
            ResponseMessage _response = this.Invoke(_message, 3);
            return (NetloadLimiterErrorCode)_response.ReturnValue;
        }
        /// <summary>
        /// Sends the packet limit as a UInt16, so callers are limited to values from 0 to 65535 by
        /// the parameter type itself.
        /// </summary>
        public NetloadLimiterErrorCode SetPacketLimit(global::System.Byte networkInterface, global::System.UInt16 limit) {
            TagInfo[] _requestTags = new TagInfo[] {
                    new TagInfo(
                        CoreType.U1,
                        0,
                        typeof(global::System.Byte),
                        isNullable: false),
                    new TagInfo(
                        CoreType.U2,
                        0,
                        typeof(global::System.UInt16),
                        isNullable: false)};
            // Slot 1 holds the boxed UInt16 limit, which the second request tag describes as U2.
            Object[] _args = new Object[] {
                    networkInterface,
                    limit};
            TagInfo _resultTag = new TagInfo(
                        CoreType.Enum,
                        0,
                        typeof(NetloadLimiterErrorCode),
                        isNullable: false) {
                            ElementTag = new TagInfo(
                                CoreType.I4,
                                0,
                                (Type)null,
                                isNullable: false)};
            CallMessage _message = new CallMessage(_requestTags, _args, _resultTag);
            ResponseMessage _response = this.Invoke(_message, 4);
            return (NetloadLimiterErrorCode)_response.ReturnValue;
        }
        /// <summary>
        /// The four enable and disable methods build identical tag arrays, argument arrays and
        /// result tags, each carrying only the interface byte. The numbers 5 to 8 passed to Invoke
        /// are the only values that distinguish them, so swapping two numbers would send one
        /// method's request under the other's number.
        /// </summary>
        public NetloadLimiterErrorCode EnableByteLimiter(global::System.Byte networkInterface) {
            TagInfo[] _requestTags = new TagInfo[] {
                    new TagInfo(
                        CoreType.U1,
                        0,
                        typeof(global::System.Byte),
                        isNullable: false)};
            Object[] _args = new Object[] {
                    networkInterface};
            TagInfo _resultTag = new TagInfo(
                        CoreType.Enum,
                        0,
                        typeof(NetloadLimiterErrorCode),
                        isNullable: false) {
                            ElementTag = new TagInfo(
                                CoreType.I4,
                                0,
                                (Type)null,
                                isNullable: false)};
            CallMessage _message = new CallMessage(_requestTags, _args, _resultTag);
            // Only the error code is returned; nothing from OutArgs is read because there are no
            // out parameters.
            ResponseMessage _response = this.Invoke(_message, 5);
            return (NetloadLimiterErrorCode)_response.ReturnValue;
        }
        public NetloadLimiterErrorCode DisableByteLimiter(global::System.Byte networkInterface) {
            TagInfo[] _requestTags = new TagInfo[] {
                    new TagInfo(
                        CoreType.U1,
                        0,
                        typeof(global::System.Byte),
                        isNullable: false)};
            Object[] _args = new Object[] {
                    networkInterface};
            TagInfo _resultTag = new TagInfo(
                        CoreType.Enum,
                        0,
                        typeof(NetloadLimiterErrorCode),
                        isNullable: false) {
                            ElementTag = new TagInfo(
                                CoreType.I4,
                                0,
                                (Type)null,
                                isNullable: false)};
            CallMessage _message = new CallMessage(_requestTags, _args, _resultTag);
            ResponseMessage _response = this.Invoke(_message, 6);
            return (NetloadLimiterErrorCode)_response.ReturnValue;
        }
        public NetloadLimiterErrorCode EnablePacketLimiter(global::System.Byte networkInterface) {
            TagInfo[] _requestTags = new TagInfo[] {
                    new TagInfo(
                        CoreType.U1,
                        0,
                        typeof(global::System.Byte),
                        isNullable: false)};
            Object[] _args = new Object[] {
                    networkInterface};
            TagInfo _resultTag = new TagInfo(
                        CoreType.Enum,
                        0,
                        typeof(NetloadLimiterErrorCode),
                        isNullable: false) {
                            ElementTag = new TagInfo(
                                CoreType.I4,
                                0,
                                (Type)null,
                                isNullable: false)};
            CallMessage _message = new CallMessage(_requestTags, _args, _resultTag);
            ResponseMessage _response = this.Invoke(_message, 7);
            return (NetloadLimiterErrorCode)_response.ReturnValue;
        }
        public NetloadLimiterErrorCode DisablePacketLimiter(global::System.Byte networkInterface) {
            TagInfo[] _requestTags = new TagInfo[] {
                    new TagInfo(
                        CoreType.U1,
                        0,
                        typeof(global::System.Byte),
                        isNullable: false)};
            Object[] _args = new Object[] {
                    networkInterface};
            TagInfo _resultTag = new TagInfo(
                        CoreType.Enum,
                        0,
                        typeof(NetloadLimiterErrorCode),
                        isNullable: false) {
                            ElementTag = new TagInfo(
                                CoreType.I4,
                                0,
                                (Type)null,
                                isNullable: false)};
            CallMessage _message = new CallMessage(_requestTags, _args, _resultTag);
            ResponseMessage _response = this.Invoke(_message, 8);
            return (NetloadLimiterErrorCode)_response.ReturnValue;
        }
        /// <summary>
        /// Reads the limiter state for one interface. Its tag is a nullable Struct with two fields,
        /// unlike the four-field settings struct, and the value is read back the same way as in
        /// GetSettings.
        /// </summary>
        public NetloadLimiterErrorCode GetState(global::System.Byte networkInterface, out NetloadLimiterState state) {
            TagInfo[] _requestTags = new TagInfo[] {
                    new TagInfo(
                        CoreType.U1,
                        0,
                        typeof(global::System.Byte),
                        isNullable: false),
                    new TagInfo(
                        CoreType.Struct,
                        0,
                        typeof(NetloadLimiterState),
                        isNullable: true) {
                            FieldCount = 2}};
            // Null fills slot 1 for the out parameter, keeping the argument array aligned with the
            // two request tags.
            Object[] _args = new Object[] {
                    networkInterface,
                    null};
            TagInfo _resultTag = new TagInfo(
                        CoreType.Enum,
                        0,
                        typeof(NetloadLimiterErrorCode),
                        isNullable: false) {
                            ElementTag = new TagInfo(
                                CoreType.I4,
                                0,
                                (Type)null,
                                isNullable: false)};
            CallMessage _message = new CallMessage(_requestTags, _args, _resultTag);
            ResponseMessage _response = this.Invoke(_message, 9);
            // The state is taken from OutArgs index 1, matching its position as the second
            // parameter.
            state = ((NetloadLimiterState)((Object[])_response.OutArgs)[1]);
            return (NetloadLimiterErrorCode)_response.ReturnValue;
        }
    }
}
