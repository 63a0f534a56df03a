/*
 * Forwards acyclic read and write requests to a remote service, each addressed by a PdiParam value
 * described as a four-field Struct. Data travels as a Byte array whose element tag is U1. Both
 * calls return a PdiResult, a three-field Struct rather than an enum, which is cast straight from
 * ReturnValue. Each builds a CallMessage and passes it to the inherited Invoke with number 1 or 2.
 */
namespace Arp.Io.Axioline.Services {
    #region Using Directives

    using global::System;
    using global::System.Runtime.CompilerServices;

    using Ade.CommonRemoting.Internal;
    using Ade.CommonRemoting.Services;

    #endregion Using Directives

    public class AcyclicCommunicationServiceProxy : RemotingProxyBase, IAcyclicCommunicationService {
        /// <summary>
        /// The data array is an out parameter, so its tag is nullable and null fills its argument
        /// slot. The bytes read come back in OutArgs[1], matching the parameter position.
        /// </summary>
        public PdiResult PdiRead(PdiParam pdiParam, out global::System.Byte[] data) {
            TagInfo[] _requestTags = new TagInfo[] {
                    new TagInfo(
                        CoreType.Struct,
                        0,
                        typeof(PdiParam),
                        isNullable: false) {
                            FieldCount = 4},
                    new TagInfo(
                        CoreType.Array,
                        0,
                        typeof(global::System.Byte[]),
                        isNullable: true) {
                            ElementTag = new TagInfo(
                                CoreType.U1,
                                0,
                                typeof(global::System.Byte),
                                isNullable: false)}};
            Object[] _args = new Object[] {
                    pdiParam,
                    null};
            // The result is described only by its FieldCount of 3, with no ElementTag, unlike the
            // enum results of the other proxies.
            TagInfo _resultTag = new TagInfo(
                        CoreType.Struct,
                        0,
                        typeof(PdiResult),
                        isNullable: false) {
                            FieldCount = 3};
            CallMessage _message = new CallMessage(_requestTags, _args, _resultTag);
            ResponseMessage _response = this.Invoke(_message, 1);
            data = ((global::System.Byte[])((Object[])_response.OutArgs)[1]);
            return (PdiResult)_response.ReturnValue;
        }
        /// <summary>
        /// Sends the caller's byte array with a non-nullable tag and reads nothing back except the
        /// result struct.
        /// </summary>
        public PdiResult PdiWrite(PdiParam pdiParam, global::System.Byte[] data) {
            TagInfo[] _requestTags = new TagInfo[] {
                    new TagInfo(
                        CoreType.Struct,
                        0,
                        typeof(PdiParam),
                        isNullable: false) {
                            FieldCount = 4},
                    new TagInfo(
                        CoreType.Array,
                        0,
                        typeof(global::System.Byte[]),
                        isNullable: false) {
                            ElementTag = new TagInfo(
                                CoreType.U1,
                                0,
                                typeof(global::System.Byte),
                                isNullable: false)}};
            // The PdiParam value goes in slot 0 and the data in slot 1, in the order of the
            // request tags.
            Object[] _args = new Object[] {
                    pdiParam,
                    data};
            TagInfo _resultTag = new TagInfo(
                        CoreType.Struct,
                        0,
                        typeof(PdiResult),
                        isNullable: false) {
                            FieldCount = 3};
            CallMessage _message = new CallMessage(_requestTags, _args, _resultTag);
            ResponseMessage _response = this.Invoke(_message, 2);
            return (PdiResult)_response.ReturnValue;
        }
    }
}
