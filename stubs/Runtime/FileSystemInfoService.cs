// Stand-in for the device's file-system-info service
// (Arp.System.Commons.Services.Io.IFileSystemInfoService of the RSC provider "Arp"): changes the
// POSIX permissions of files and directories on the local file system of this machine.
using System;
using System.IO;
using System.Runtime.Versioning;
using Arp.System.Commons.Services.Io;

namespace Stubs.Runtime
{
    /// <summary>
    /// Permission changes on the local file system. <see cref="Permissions"/> has the bit values of
    /// the POSIX mode, as <see cref="UnixFileMode"/> does.
    /// </summary>
    public class FileSystemInfoService : IFileSystemInfoService
    {
        /// <summary>
        /// Set the given permission bits; PathNotFound if the path does not exist
        /// </summary>
        [UnsupportedOSPlatform("windows")]
        public FileSystemError AddPermissions(string path, Permissions permissions)
        {
            try
            {
                File.SetUnixFileMode(path, File.GetUnixFileMode(path) | (UnixFileMode)permissions);
                return FileSystemError.None;
            }
            catch (Exception e)
            {
                return FileService.ErrorOf(e);
            }
        }

        /// <summary>
        /// Clear the given permission bits; PathNotFound if the path does not exist
        /// </summary>
        [UnsupportedOSPlatform("windows")]
        public FileSystemError RemovePermissions(string path, Permissions permissions)
        {
            try
            {
                File.SetUnixFileMode(path, File.GetUnixFileMode(path) & ~(UnixFileMode)permissions);
                return FileSystemError.None;
            }
            catch (Exception e)
            {
                return FileService.ErrorOf(e);
            }
        }
    }
}
