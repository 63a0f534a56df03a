/*
 * Reads and writes device settings through remote calls, either one at a time or in batches. Each
 * method builds TagInfo descriptors for its parameters and result and pairs them by position with
 * the argument values in a CallMessage. It passes that message to the inherited Invoke with its
 * operation id and casts the ResponseMessage's ReturnValue to the declared type. Reads return
 * DeviceSettingResult and writes return AccessErrorCode. The batch forms send arrays whose element
 * tags repeat the descriptors of the single-item forms.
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
    /// Client stub for device settings, with operation ids 1 to 4. DeviceSettingResult and
    /// DeviceSettingItem both have two fields on the wire.
    /// </summary>
    public class DeviceSettingsServiceProxy : RemotingProxyBase, IDeviceSettingsService {
        public DeviceSettingResult ReadValue(global::System.String setting) {
            TagInfo[] _requestTags = new TagInfo[] {
                    new TagInfo(
                        CoreType.ComparableString,
                        AdeMarshalType.ByFixedLengthValue,
                        typeof(global::System.String),
                        isNullable: false)};
            Object[] _args = new Object[] {
                    setting};
            // FieldCount tells the descriptor how many fields the struct carries. It is set to 2
            // for DeviceSettingResult and has to be updated together with the struct if the
            // struct's wire layout changes.
            TagInfo _resultTag = new TagInfo(
                        CoreType.Struct,
                        0,
                        typeof(DeviceSettingResult),
                        isNullable: false) {
                            FieldCount = 2};
            CallMessage _message = new CallMessage(_requestTags, _args, _resultTag);
            ResponseMessage _response = this.Invoke(_message, 1);
            // ReturnValue is cast straight to DeviceSettingResult with no check, so a value of
            // another runtime type raises InvalidCastException here.
            return (DeviceSettingResult)_response.ReturnValue;
        }
        /// <summary>
        /// One result per setting, in the order of the settings.
        /// </summary>
        public DeviceSettingResult[] ReadValues(global::System.String[] settings) {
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
                    settings};
            // The result is an array tag whose ElementTag is the same two-field Struct tag used by
            // ReadValue, so each element is decoded like a single read. For settings {"a", "b"},
            // the caller gets a two-element array, with index 0 belonging to "a".
            TagInfo _resultTag = new TagInfo(
                        CoreType.Array,
                        0,
                        typeof(DeviceSettingResult[]),
                        isNullable: false) {
                            ElementTag = new TagInfo(
                                CoreType.Struct,
                                0,
                                typeof(DeviceSettingResult),
                                isNullable: false) {
                                    FieldCount = 2}};
            CallMessage _message = new CallMessage(_requestTags, _args, _resultTag);
            ResponseMessage _response = this.Invoke(_message, 2);
            return (DeviceSettingResult[])_response.ReturnValue;
        }
        public AccessErrorCode WriteValue(DeviceSettingItem settingItem) {
            TagInfo[] _requestTags = new TagInfo[] {
                    new TagInfo(
                        CoreType.Struct,
                        0,
                        typeof(DeviceSettingItem),
                        isNullable: false) {
                            FieldCount = 2}};
            Object[] _args = new Object[] {
                    settingItem};
            // An enum result is described on two levels. The outer Enum tag names AccessErrorCode,
            // and its ElementTag gives the underlying I4, a 32-bit signed value, with a null CLR
            // type.
            TagInfo _resultTag = new TagInfo(
                        CoreType.Enum,
                        0,
                        typeof(AccessErrorCode),
                        isNullable: false) {
                            ElementTag = new TagInfo(
                                CoreType.I4,
                                0,
                                (Type)null,
                                isNullable: false)};
            CallMessage _message = new CallMessage(_requestTags, _args, _resultTag);
            ResponseMessage _response = this.Invoke(_message, 3);
            // Because AccessErrorCode is an enum, this is an unboxing cast, so a null ReturnValue
            // would throw NullReferenceException instead of producing a default code.
            return (AccessErrorCode)_response.ReturnValue;
        }
        /// <summary>
        /// One error code per item, in the order of the items.
        /// </summary>
        public AccessErrorCode[] WriteValues(DeviceSettingItem[] settingItems) {
            TagInfo[] _requestTags = new TagInfo[] {
                    new TagInfo(
                        CoreType.Array,
                        0,
                        typeof(DeviceSettingItem[]),
                        isNullable: false) {
                            // Each element tag repeats the two-field struct descriptor that
                            // WriteValue uses, so single and batch writes describe an item in the
                            // same way.
                            ElementTag = new TagInfo(
                                CoreType.Struct,
                                0,
                                typeof(DeviceSettingItem),
                                isNullable: false) {
                                    FieldCount = 2}}};
            Object[] _args = new Object[] {
                    settingItems};
            // This descriptor nests three levels: an array of enum elements, each over I4. The
            // inner ElementTag is the same I4 tag that WriteValue's result uses.
            TagInfo _resultTag = new TagInfo(
                        CoreType.Array,
                        0,
                        typeof(AccessErrorCode[]),
                        isNullable: false) {
                            ElementTag = new TagInfo(
                                CoreType.Enum,
                                0,
                                typeof(AccessErrorCode),
                                isNullable: false) {
                                    ElementTag = new TagInfo(
                                        CoreType.I4,
                                        0,
                                        (Type)null,
                                        isNullable: false)}};
            CallMessage _message = new CallMessage(_requestTags, _args, _resultTag);
            // ReturnValue is cast to AccessErrorCode[] with no check, so a null response value
            // comes back to the caller as null.
            ResponseMessage _response = this.Invoke(_message, 4);
            return (AccessErrorCode[])_response.ReturnValue;
        }
    }
}
