/*
 * Forwards three device-control calls to a remote service through the Invoke method inherited from
 * RemotingProxyBase. Each method follows the same path. It describes each parameter and the result
 * with TagInfo entries and packs the argument values, in the same order, into an Object array. It
 * then wraps both in a CallMessage and passes that to Invoke with a number of its own. For the two
 * methods that return a value, the response's ReturnValue is cast to AccessErrorCode.
 */
namespace Arp.Device.Interface.Services {
    #region Using Directives

    using global::System;
    using global::System.Runtime.CompilerServices;

    using Ade.CommonRemoting.Internal;
    using Ade.CommonRemoting.Services;

    #endregion Using Directives

    public class DeviceControlServiceProxy : RemotingProxyBase, IDeviceControlService {
        /// <summary>
        /// Takes no arguments and returns nothing, so both arrays are empty, the result tag is
        /// Void, and the response from Invoke is discarded.
        /// </summary>
        public void RestartDevice() {
            TagInfo[] _requestTags = new TagInfo[] {
                    };
            Object[] _args = new Object[] {
                    };
            TagInfo _resultTag = new TagInfo(
                        CoreType.Void,
                        0,
                        typeof(void),
                        isNullable: false);
            CallMessage _message = new CallMessage(_requestTags, _args, _resultTag);
            // The message built here has the same content as any other parameterless void call, so
            // the number passed to Invoke is the only value that sets this call apart.
            this.Invoke(_message, 1);
        }
        public AccessErrorCode ResetToFactoryDefaults(global::System.UInt16 resetType) {
            TagInfo[] _requestTags = new TagInfo[] {
                    new TagInfo(
                        CoreType.U2,
                        0,
                        typeof(global::System.UInt16),
                        isNullable: false)};
            Object[] _args = new Object[] {
                    resetType};
            // The enum result is tagged Enum with an I4 element tag whose Type is null, which
            // describes the underlying 32-bit value; the cast below turns it back into
            // AccessErrorCode.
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
            ResponseMessage _response = this.Invoke(_message, 2);
            return (AccessErrorCode)_response.ReturnValue;
        }
        /// <summary>
        /// Builds the same message shape as ResetToFactoryDefaults, a single UInt16 tagged U2 with
        /// an enum result, but is sent with number 3 instead of 2.
        /// </summary>
        public AccessErrorCode StartFirmwareUpdate(global::System.UInt16 updateType) {
            TagInfo[] _requestTags = new TagInfo[] {
                    new TagInfo(
                        CoreType.U2,
                        0,
                        typeof(global::System.UInt16),
                        isNullable: false)};
            Object[] _args = new Object[] {
                    updateType};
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
            return (AccessErrorCode)_response.ReturnValue;
        }
    }
}
