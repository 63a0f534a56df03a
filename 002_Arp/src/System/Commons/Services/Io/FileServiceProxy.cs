/*
 * Checks, moves and writes single files through remote calls. Each method declares TagInfo
 * descriptors for its parameters in call order, puts the matching values in _args, and describes
 * the expected result. It passes the resulting CallMessage to the inherited Invoke under its
 * operation id and then casts ResponseMessage.ReturnValue. Exists yields a Boolean, while Move and
 * Write yield a FileSystemError carried as an enum over I4. Write is the only method here that
 * sends a stream, together with a struct array for the traits.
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
    /// Client stub for file operations, with operation ids 1 to 3. Paths are sent as strings of a
    /// fixed length.
    /// </summary>
    public class FileServiceProxy : RemotingProxyBase, IFileService {
        public global::System.Boolean Exists(global::System.String path) {
            TagInfo[] _requestTags = new TagInfo[] {
                    new TagInfo(
                        CoreType.ComparableString,
                        AdeMarshalType.ByFixedLengthValue,
                        typeof(global::System.String),
                        isNullable: false)};
            Object[] _args = new Object[] {
                    path};
            TagInfo _resultTag = new TagInfo(
                        CoreType.Boolean,
                        0,
                        typeof(global::System.Boolean),
                        isNullable: false);
            CallMessage _message = new CallMessage(_requestTags, _args, _resultTag);
            ResponseMessage _response = this.Invoke(_message, 1);
            // Unboxing cast to Boolean: a null ReturnValue throws NullReferenceException rather
            // than returning false.
            return (global::System.Boolean)_response.ReturnValue;
        }
        /// <summary>
        /// The two flags come first, then the source and destination paths.
        /// </summary>
        public FileSystemError Move(global::System.Boolean createDirectory, global::System.Boolean overwrite, global::System.String sourcePath, global::System.String destinationPath) {
            // The four tags follow the signature: two Boolean flags, then two strings. The flags
            // share one descriptor and so do the paths, so swapping createDirectory with
            // overwrite, or sourcePath with destinationPath, in _args would go unnoticed by the
            // descriptors.
            TagInfo[] _requestTags = new TagInfo[] {
                    new TagInfo(
                        CoreType.Boolean,
                        0,
                        typeof(global::System.Boolean),
                        isNullable: false),
                    new TagInfo(
                        CoreType.Boolean,
                        0,
                        typeof(global::System.Boolean),
                        isNullable: false),
                    new TagInfo(
                        CoreType.ComparableString,
                        AdeMarshalType.ByFixedLengthValue,
                        typeof(global::System.String),
                        isNullable: false),
                    new TagInfo(
                        CoreType.ComparableString,
                        AdeMarshalType.ByFixedLengthValue,
                        typeof(global::System.String),
                        isNullable: false)};
            Object[] _args = new Object[] {
                    createDirectory,
                    overwrite,
                    sourcePath,
                    destinationPath};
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
            // This Move takes its flags first, unlike the directory Move, which takes the paths
            // first and the overwrite flag last. Code that switches between the two must reorder
            // its arguments.
            ResponseMessage _response = this.Invoke(_message, 2);
            return (FileSystemError)_response.ReturnValue;
        }
        /// <summary>
        /// The file content is sent as a stream, from its current position to its end. TraitItem
        /// has no fields on the wire.
        /// </summary>
        public FileSystemError Write(global::System.String path, global::System.Boolean overwrite, TraitItem[] traits, global::System.IO.Stream data) {
            // The trait array's Struct element tag has FieldCount = 0, so the number of traits is
            // carried by the array while each element describes no fields. If TraitItem gains wire
            // fields, this count must change with it.
            TagInfo[] _requestTags = new TagInfo[] {
                    new TagInfo(
                        CoreType.ComparableString,
                        AdeMarshalType.ByFixedLengthValue,
                        typeof(global::System.String),
                        isNullable: false),
                    new TagInfo(
                        CoreType.Boolean,
                        0,
                        typeof(global::System.Boolean),
                        isNullable: false),
                    new TagInfo(
                        CoreType.Array,
                        0,
                        typeof(TraitItem[]),
                        isNullable: false) {
                            ElementTag = new TagInfo(
                                CoreType.Struct,
                                0,
                                typeof(TraitItem),
                                isNullable: false) {
                                    FieldCount = 0}},
                    new TagInfo(
                        CoreType.Stream,
                        0,
                        typeof(global::System.IO.Stream),
                        isNullable: false)};
            // The stream comes last in both arrays. The proxy neither rewinds nor disposes data,
            // so the caller owns it and sets its position before the call.
            Object[] _args = new Object[] {
                    path,
                    overwrite,
                    traits,
                    data};
            // The result descriptor is the same Enum-over-I4 pair that Move uses.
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
            // FileSystemError is unboxed from ReturnValue, and an integer that matches no enum
            // member still converts without error.
            return (FileSystemError)_response.ReturnValue;
        }
    }
}
