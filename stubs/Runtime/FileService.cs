// Stand-in for the device's file service (Arp.System.Commons.Services.Io.IFileService of the RSC
// provider "Arp"): works on the local file system of this machine.
using System;
using System.IO;
using Arp.System.Commons.Services.Io;

namespace Stubs.Runtime
{
    /// <summary>
    /// File operations on the local file system; failures are returned as <see cref="FileSystemError"/>
    /// </summary>
    public class FileService : IFileService
    {
        /// <summary>
        /// True if the path is an existing file (not a directory)
        /// </summary>
        public bool Exists(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// Move a file: SourceNotExist without a source file, ParentNotExist without the destination's
        /// directory (unless createDirectory), ReplaceOrInsertNotAllowed on an existing destination
        /// (unless overwrite)
        /// </summary>
        public FileSystemError Move(bool createDirectory, bool overwrite, string sourcePath, string destinationPath)
        {
            try
            {
                if (!File.Exists(sourcePath))
                {
                    return FileSystemError.SourceNotExist;
                }
                string parent = Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(Path.GetFullPath(destinationPath)));
                if (!Directory.Exists(parent))
                {
                    if (!createDirectory)
                    {
                        return FileSystemError.ParentNotExist;
                    }
                    Directory.CreateDirectory(parent);
                }
                if (!overwrite && (File.Exists(destinationPath) || Directory.Exists(destinationPath)))
                {
                    return FileSystemError.ReplaceOrInsertNotAllowed;
                }
                File.Move(sourcePath, destinationPath, overwrite);
                return FileSystemError.None;
            }
            catch (Exception e)
            {
                return ErrorOf(e);
            }
        }

        /// <summary>
        /// Write the stream from its position to its end into the file; ReplaceOrInsertNotAllowed on
        /// an existing file (unless overwrite). The traits are ignored.
        /// </summary>
        public FileSystemError Write(string path, bool overwrite, TraitItem[] traits, Stream data)
        {
            try
            {
                if (!overwrite && File.Exists(path))
                {
                    return FileSystemError.ReplaceOrInsertNotAllowed;
                }
                using (FileStream file = new FileStream(path, FileMode.Create))
                {
                    data.CopyTo(file);
                }
                return FileSystemError.None;
            }
            catch (Exception e)
            {
                return ErrorOf(e);
            }
        }

        /// <summary>
        /// The error a failed System.IO call stands for (shared by the file system stand-ins)
        /// </summary>
        internal static FileSystemError ErrorOf(Exception e)
        {
            if (e is FileNotFoundException || e is DirectoryNotFoundException)
            {
                return FileSystemError.PathNotFound;
            }
            if (e is UnauthorizedAccessException)
            {
                return FileSystemError.AccessDenied;
            }
            if (e is ArgumentException)
            {
                return FileSystemError.InvalidArgument;
            }
            return FileSystemError.Unknown;
        }
    }
}
