/*
 * Checks, creates, copies and moves directories through remote calls. Each method lists TagInfo
 * descriptors for its parameters in the same order as the values in _args and describes the result
 * type. It bundles both into a CallMessage, passes it to the inherited Invoke with the operation
 * id, and casts the response's ReturnValue to the declared type. Exists returns a Boolean, while
 * Create, Copy and Move report a FileSystemError whose descriptor nests an I4 element tag for the
 * enum's underlying value. Copy and Move share the same request layout and differ only in the
 * operation id.
 */
namespace Arp.System.Commons.Services.Io {
    #region Using Directives

    using global::System;
    using global::System.Runtime.CompilerServices;

    using Ade.CommonRemoting;
    using Ade.CommonRemoting.Internal;
    using Ade.CommonRemoting.Services;

    #endregion Using Directives

    /// <summary>
    /// Client stub for directory operations, with operation ids 1 to 4. Paths are sent as strings
    /// of a fixed length.
    /// </summary>
    public class DirectoryServiceProxy : RemotingProxyBase, IDirectoryService {
        public global::System.Boolean Exists(global::System.String path) {
            TagInfo[] _requestTags = new TagInfo[] {
                    new TagInfo(
                        CoreType.ComparableString,
                        AdeMarshalType.ByFixedLengthValue,
                        typeof(global::System.String),
                        isNullable: false)};
            Object[] _args = new Object[] {
                    path};
            // A Boolean result is described by one flat tag with no ElementTag.
            TagInfo _resultTag = new TagInfo(
                        CoreType.Boolean,
                        0,
                        typeof(global::System.Boolean),
                        isNullable: false);
            CallMessage _message = new CallMessage(_requestTags, _args, _resultTag);
            ResponseMessage _response = this.Invoke(_message, 1);
            // This is an unboxing cast. A null ReturnValue throws NullReferenceException, and a
            // value that is not a Boolean throws InvalidCastException, instead of returning false.
            return (global::System.Boolean)_response.ReturnValue;
        }
        public FileSystemError Create(global::System.String path) {
            TagInfo[] _requestTags = new TagInfo[] {
                    new TagInfo(
                        CoreType.ComparableString,
                        AdeMarshalType.ByFixedLengthValue,
                        typeof(global::System.String),
                        isNullable: false)};
            Object[] _args = new Object[] {
                    path};
            // The Enum tag names FileSystemError. Its ElementTag, typed only by CoreType.I4 with a
            // null CLR type, gives the 32-bit signed wire form of the code.
            TagInfo _resultTag = new TagInfo(
                        CoreType.Enum,
                        0,
                        typeof(FileSystemError),
                        isNullable: false) {
                            ElementTag = new TagInfo(
                                CoreType.I4,
                                0,
                                (Type)null,
                                isNullable: false)};
            CallMessage _message = new CallMessage(_requestTags, _args, _resultTag);
            ResponseMessage _response = this.Invoke(_message, 2);
            // Create reports its outcome as a FileSystemError value rather than a Boolean, so
            // callers check the returned code.
            return (FileSystemError)_response.ReturnValue;
        }
        public FileSystemError Copy(global::System.String sourcePath, global::System.String destinationPath, global::System.Boolean overwrite) {
            // The three tags come in the order source, destination, overwrite and line up index by
            // index with _args. Both paths share the same descriptor, so swapping sourcePath and
            // destinationPath in _args would not show up as a type mismatch.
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
                        CoreType.Boolean,
                        0,
                        typeof(global::System.Boolean),
                        isNullable: false)};
            Object[] _args = new Object[] {
                    sourcePath,
                    destinationPath,
                    overwrite};
            TagInfo _resultTag = new TagInfo(
                        CoreType.Enum,
                        0,
                        typeof(FileSystemError),
                        isNullable: false) {
                            ElementTag = new TagInfo(
                                CoreType.I4,
                                0,
                                (Type)null,
                                isNullable: false)};
            CallMessage _message = new CallMessage(_requestTags, _args, _resultTag);
            ResponseMessage _response = this.Invoke(_message, 3);
            return (FileSystemError)_response.ReturnValue;
        }
        public FileSystemError Move(global::System.String sourcePath, global::System.String destinationPath, global::System.Boolean overwrite) {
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
                        CoreType.Boolean,
                        0,
                        typeof(global::System.Boolean),
                        isNullable: false)};
            Object[] _args = new Object[] {
                    sourcePath,
                    destinationPath,
                    overwrite};
            TagInfo _resultTag = new TagInfo(
                        CoreType.Enum,
                        0,
                        typeof(FileSystemError),
                        isNullable: false) {
                            ElementTag = new TagInfo(
                                CoreType.I4,
                                0,
                                (Type)null,
                                isNullable: false)};
            CallMessage _message = new CallMessage(_requestTags, _args, _resultTag);
            ResponseMessage _response = this.Invoke(_message, 4);
            // The result is unboxed to FileSystemError. An integer that matches no declared member
            // still converts without error, so callers should not assume the code is one of the
            // named values.
            return (FileSystemError)_response.ReturnValue;
        }
    }
}
