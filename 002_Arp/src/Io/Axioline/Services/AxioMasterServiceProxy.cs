/*
 * Forwards control and configuration calls for an Axioline master to a remote service through the
 * inherited Invoke. AxioControl exchanges raw UInt16 arrays and returns a plain UInt16. The
 * configuration methods take a UInt16 frameReference and return an AxioResult, a three-field
 * Struct. Configuration data moves in both directions as an array of three-field
 * AxioDeviceConfiguration structs: ReadConfiguration fills it through an out parameter and
 * WriteConfiguration sends it. Each method is a single Invoke, numbered 1 to 7 in declaration
 * order, and the shown code imposes no order on create, write, activate or deactivate calls.
 */
namespace Arp.Io.Axioline.Services {
    #region Using Directives

    using global::System;
    using global::System.Runtime.CompilerServices;

    using Ade.CommonRemoting.Internal;
    using Ade.CommonRemoting.Services;

    #endregion Using Directives

    public class AxioMasterServiceProxy : RemotingProxyBase, IAxioMasterService {
        /// <summary>
        /// Input and output are both UInt16 arrays with U2 element tags. The input tag is not
        /// nullable, while the output tag is nullable because the caller sends null for it.
        /// </summary>
        public global::System.UInt16 AxioControl(global::System.UInt16[] inData, out global::System.UInt16[] outData) {
            TagInfo[] _requestTags = new TagInfo[] {
                    new TagInfo(
                        CoreType.Array,
                        0,
                        typeof(global::System.UInt16[]),
                        isNullable: false) {
                            ElementTag = new TagInfo(
                                CoreType.U2,
                                0,
                                typeof(global::System.UInt16),
                                isNullable: false)},
                    new TagInfo(
                        CoreType.Array,
                        0,
                        typeof(global::System.UInt16[]),
                        isNullable: true) {
                            ElementTag = new TagInfo(
                                CoreType.U2,
                                0,
                                typeof(global::System.UInt16),
                                isNullable: false)}};
            // inData fills slot 0 and null holds slot 1 for the output array.
            Object[] _args = new Object[] {
                    inData,
                    null};
            // Unlike the other methods here, the result is a bare U2 value rather than an
            // AxioResult, so the return value is unboxed directly to UInt16.
            TagInfo _resultTag = new TagInfo(
                        CoreType.U2,
                        0,
                        typeof(global::System.UInt16),
                        isNullable: false);
            CallMessage _message = new CallMessage(_requestTags, _args, _resultTag);
            ResponseMessage _response = this.Invoke(_message, 1);
            // The output array is taken from OutArgs[1]. Index 0 corresponds to inData, which is
            // not read back.
            outData = ((global::System.UInt16[])((Object[])_response.OutArgs)[1]);
            return (global::System.UInt16)_response.ReturnValue;
        }
        /// <summary>
        /// Sends only the frame reference. ActivateConfiguration and DeactivateConfiguration build
        /// an identical message, so the numbers 2, 5 and 6 passed to Invoke are the only values
        /// that tell these three calls apart.
        /// </summary>
        public AxioResult CreateConfiguration(global::System.UInt16 frameReference) {
            TagInfo[] _requestTags = new TagInfo[] {
                    new TagInfo(
                        CoreType.U2,
                        0,
                        typeof(global::System.UInt16),
                        isNullable: false)};
            Object[] _args = new Object[] {
                    frameReference};
            // The result tag is the three-field AxioResult Struct shared by every method here
            // except AxioControl.
            TagInfo _resultTag = new TagInfo(
                        CoreType.Struct,
                        0,
                        typeof(AxioResult),
                        isNullable: false) {
                            FieldCount = 3};
            CallMessage _message = new CallMessage(_requestTags, _args, _resultTag);
            ResponseMessage _response = this.Invoke(_message, 2);
            return (AxioResult)_response.ReturnValue;
        }
        /// <summary>
        /// Reads the configuration for a frame. The array tag is nullable with a null placeholder,
        /// and its elements are tagged as AxioDeviceConfiguration structs with three fields.
        /// </summary>
        public AxioResult ReadConfiguration(global::System.UInt16 frameReference, out AxioDeviceConfiguration[] configuration) {
            TagInfo[] _requestTags = new TagInfo[] {
                    new TagInfo(
                        CoreType.U2,
                        0,
                        typeof(global::System.UInt16),
                        isNullable: false),
                    new TagInfo(
                        CoreType.Array,
                        0,
                        typeof(AxioDeviceConfiguration[]),
                        isNullable: true) {
                            ElementTag = new TagInfo(
                                CoreType.Struct,
                                0,
                                typeof(AxioDeviceConfiguration),
                                isNullable: false) {
                                    FieldCount = 3}}};
            Object[] _args = new Object[] {
                    frameReference,
                    null};
            TagInfo _resultTag = new TagInfo(
                        CoreType.Struct,
                        0,
                        typeof(AxioResult),
                        isNullable: false) {
                            FieldCount = 3};
            CallMessage _message = new CallMessage(_requestTags, _args, _resultTag);
            ResponseMessage _response = this.Invoke(_message, 3);
            // The configuration array is taken from OutArgs[1], the position of the out parameter;
            // frameReference at index 0 is not read back.
            configuration = ((AxioDeviceConfiguration[])((Object[])_response.OutArgs)[1]);
            return (AxioResult)_response.ReturnValue;
        }
        /// <summary>
        /// Mirrors ReadConfiguration with the same element tag, but the array tag is not nullable
        /// and the caller's array fills slot 1. Only the result struct comes back.
        /// </summary>
        public AxioResult WriteConfiguration(global::System.UInt16 frameReference, AxioDeviceConfiguration[] configuration) {
            TagInfo[] _requestTags = new TagInfo[] {
                    new TagInfo(
                        CoreType.U2,
                        0,
                        typeof(global::System.UInt16),
                        isNullable: false),
                    new TagInfo(
                        CoreType.Array,
                        0,
                        typeof(AxioDeviceConfiguration[]),
                        isNullable: false) {
                            ElementTag = new TagInfo(
                                CoreType.Struct,
                                0,
                                typeof(AxioDeviceConfiguration),
                                isNullable: false) {
                                    FieldCount = 3}}};
            Object[] _args = new Object[] {
                    frameReference,
                    configuration};
            TagInfo _resultTag = new TagInfo(
                        CoreType.Struct,
                        0,
                        typeof(AxioResult),
                        isNullable: false) {
                            FieldCount = 3};
            CallMessage _message = new CallMessage(_requestTags, _args, _resultTag);
            ResponseMessage _response = this.Invoke(_message, 4);
            return (AxioResult)_response.ReturnValue;
        }
        /// <summary>
        /// Sends the same single U2 tag and argument as CreateConfiguration, but with number 5.
        /// </summary>
        public AxioResult ActivateConfiguration(global::System.UInt16 frameReference) {
            TagInfo[] _requestTags = new TagInfo[] {
                    new TagInfo(
                        CoreType.U2,
                        0,
                        typeof(global::System.UInt16),
                        isNullable: false)};
            Object[] _args = new Object[] {
                    frameReference};
            TagInfo _resultTag = new TagInfo(
                        CoreType.Struct,
                        0,
                        typeof(AxioResult),
                        isNullable: false) {
                            FieldCount = 3};
            CallMessage _message = new CallMessage(_requestTags, _args, _resultTag);
            ResponseMessage _response = this.Invoke(_message, 5);
            return (AxioResult)_response.ReturnValue;
        }
        /// <summary>
        /// Identical in shape to ActivateConfiguration apart from the number 6 passed to Invoke.
        /// </summary>
        public AxioResult DeactivateConfiguration(global::System.UInt16 frameReference) {
            TagInfo[] _requestTags = new TagInfo[] {
                    new TagInfo(
                        CoreType.U2,
                        0,
                        typeof(global::System.UInt16),
                        isNullable: false)};
            Object[] _args = new Object[] {
                    frameReference};
            TagInfo _resultTag = new TagInfo(
                        CoreType.Struct,
                        0,
                        typeof(AxioResult),
                        isNullable: false) {
                            FieldCount = 3};
            CallMessage _message = new CallMessage(_requestTags, _args, _resultTag);
            ResponseMessage _response = this.Invoke(_message, 6);
            return (AxioResult)_response.ReturnValue;
        }
        /// <summary>
        /// Takes no parameters, so both arrays are empty. The result is still the three-field
        /// AxioResult read from ReturnValue, not discarded as in a void call.
        /// </summary>
        public AxioResult ResetMaster() {
            TagInfo[] _requestTags = new TagInfo[] {
                    };
            Object[] _args = new Object[] {
                    };
            TagInfo _resultTag = new TagInfo(
                        CoreType.Struct,
                        0,
                        typeof(AxioResult),
                        isNullable: false) {
                            FieldCount = 3};
            CallMessage _message = new CallMessage(_requestTags, _args, _resultTag);
            ResponseMessage _response = this.Invoke(_message, 7);
            return (AxioResult)_response.ReturnValue;
        }
    }
}
