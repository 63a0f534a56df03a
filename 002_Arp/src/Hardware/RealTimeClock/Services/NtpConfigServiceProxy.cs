/*
 * Forwards reads and writes of a list of NTP configuration entries to a remote service through the
 * inherited Invoke. GetEntries sends two null placeholders and unpacks both out values from the
 * response. SetEntries sends a UInt32 version count, the entry array and a restart flag, and
 * returns only an NtpConfigError. Both methods describe the entries as an Array whose element tag
 * is a four-field Struct, and both read the result as an enum with an I4 element.
 */
namespace Arp.Hardware.RealTimeClock.Services {
    #region Using Directives

    using global::System;
    using global::System.Runtime.CompilerServices;

    using Ade.CommonRemoting.Internal;
    using Ade.CommonRemoting.Services;

    #endregion Using Directives

    public class NtpConfigServiceProxy : RemotingProxyBase, INtpConfigService {
        /// <summary>
        /// Both parameters are out, so both request tags are nullable and both argument slots are
        /// null. The response supplies the values at OutArgs indexes 0 and 1, in parameter order.
        /// </summary>
        public NtpConfigError GetEntries(out global::System.UInt32 versionCount, out NtpConfigEntry[] entries) {
            TagInfo[] _requestTags = new TagInfo[] {
                    new TagInfo(
                        CoreType.U4,
                        0,
                        typeof(global::System.UInt32),
                        isNullable: true),
                    new TagInfo(
                        CoreType.Array,
                        0,
                        typeof(NtpConfigEntry[]),
                        isNullable: true) {
                            ElementTag = new TagInfo(
                                CoreType.Struct,
                                0,
                                typeof(NtpConfigEntry),
                                isNullable: false) {
                                    FieldCount = 4}}};
            Object[] _args = new Object[] {
                    null,
                    null};
            TagInfo _resultTag = new TagInfo(
                        CoreType.Enum,
                        0,
                        typeof(NtpConfigError),
                        isNullable: false) {
                            ElementTag = new TagInfo(
                                CoreType.I4,
                                0,
                                (Type)null,
                                isNullable: false)};
            CallMessage _message = new CallMessage(_requestTags, _args, _resultTag);
            // Sent with number 1; SetEntries uses 2.
            ResponseMessage _response = this.Invoke(_message, 1);
            // versionCount is unboxed from OutArgs[0] as UInt32. The first request tag declares U4
            // with that Type, so the tag and this cast must stay in agreement.
            versionCount = ((global::System.UInt32)((Object[])_response.OutArgs)[0]);
            // The entry array is taken from OutArgs[1] by a reference cast.
            entries = ((NtpConfigEntry[])((Object[])_response.OutArgs)[1]);
            return (NtpConfigError)_response.ReturnValue;
        }
        /// <summary>
        /// Uses the same element description as GetEntries, but the array tag is not nullable
        /// because entries is an input here. The UInt32 version count goes first and restartDaemon
        /// is sent as a Boolean tag in third position.
        /// </summary>
        public NtpConfigError SetEntries(global::System.UInt32 versionCount, NtpConfigEntry[] entries, global::System.Boolean restartDaemon) {
            TagInfo[] _requestTags = new TagInfo[] {
                    new TagInfo(
                        CoreType.U4,
                        0,
                        typeof(global::System.UInt32),
                        isNullable: false),
                    new TagInfo(
                        CoreType.Array,
                        0,
                        typeof(NtpConfigEntry[]),
                        isNullable: false) {
                            ElementTag = new TagInfo(
                                CoreType.Struct,
                                0,
                                typeof(NtpConfigEntry),
                                isNullable: false) {
                                    FieldCount = 4}},
                    new TagInfo(
                        CoreType.Boolean,
                        0,
                        typeof(global::System.Boolean),
                        isNullable: false)};
            // The argument order must match the three request tags exactly: count, entries, then
            // the flag.
            Object[] _args = new Object[] {
                    versionCount,
                    entries,
                    restartDaemon};
            TagInfo _resultTag = new TagInfo(
                        CoreType.Enum,
                        0,
                        typeof(NtpConfigError),
                        isNullable: false) {
                            ElementTag = new TagInfo(
                                CoreType.I4,
                                0,
                                (Type)null,
                                isNullable: false)};
            CallMessage _message = new CallMessage(_requestTags, _args, _resultTag);
            ResponseMessage _response = this.Invoke(_message, 2);
            return (NtpConfigError)_response.ReturnValue;
        }
    }
}
