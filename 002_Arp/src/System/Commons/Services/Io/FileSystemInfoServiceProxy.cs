/*
 * Grants and revokes permissions on a file system path through remote calls. Both methods send the
 * path as a string tag and the Permissions value as an enum tag over I4. They wrap these with
 * their values in a CallMessage and pass it to the inherited Invoke, differing only in the
 * operation id. The reply is a FileSystemError unboxed from the response's ReturnValue.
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
    /// Client stub for file system properties, with operation ids 1 and 2. The permissions enum
    /// travels as a 32-bit signed value.
    /// </summary>
    public class FileSystemInfoServiceProxy : RemotingProxyBase, IFileSystemInfoService {
        public FileSystemError AddPermissions(global::System.String path, Permissions permissions) {
            // The path comes first, then the enum. The ElementTag under the Permissions tag
            // supplies the underlying I4 representation, and its null Type means that inner tag
            // has no CLR type of its own.
            TagInfo[] _requestTags = new TagInfo[] {
                    new TagInfo(
                        CoreType.ComparableString,
                        AdeMarshalType.ByFixedLengthValue,
                        typeof(global::System.String),
                        isNullable: false),
                    new TagInfo(
                        CoreType.Enum,
                        0,
                        typeof(Permissions),
                        isNullable: false) {
                            ElementTag = new TagInfo(
                                CoreType.I4,
                                0,
                                (Type)null,
                                isNullable: false)}};
            // permissions is boxed as its enum type, which matches the outer Enum tag rather than
            // the inner I4 tag.
            Object[] _args = new Object[] {
                    path,
                    permissions};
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
            ResponseMessage _response = this.Invoke(_message, 1);
            // Unboxing cast: a null ReturnValue throws NullReferenceException instead of returning
            // a default error code.
            return (FileSystemError)_response.ReturnValue;
        }
        public FileSystemError RemovePermissions(global::System.String path, Permissions permissions) {
            TagInfo[] _requestTags = new TagInfo[] {
                    new TagInfo(
                        CoreType.ComparableString,
                        AdeMarshalType.ByFixedLengthValue,
                        typeof(global::System.String),
                        isNullable: false),
                    new TagInfo(
                        CoreType.Enum,
                        0,
                        typeof(Permissions),
                        isNullable: false) {
                            ElementTag = new TagInfo(
                                CoreType.I4,
                                0,
                                (Type)null,
                                isNullable: false)}};
            Object[] _args = new Object[] {
                    path,
                    permissions};
            // The result descriptor is the same Enum-over-I4 pair that AddPermissions uses.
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
            // Operation id 2 is the only difference from AddPermissions, since the request and
            // result descriptors are identical.
            ResponseMessage _response = this.Invoke(_message, 2);
            return (FileSystemError)_response.ReturnValue;
        }
    }
}
