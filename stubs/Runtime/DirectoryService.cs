// Stand-in for the device's directory service (Arp.System.Commons.Services.Io.IDirectoryService of
// the RSC provider "Arp"): works on the local file system of this machine.
using System;
using System.IO;
using Arp.System.Commons.Services.Io;

namespace Stubs.Runtime
{
    /// <summary>
    /// Directory operations on the local file system; failures are returned as <see cref="FileSystemError"/>
    /// </summary>
    public class DirectoryService : IDirectoryService
    {
        /// <summary>
        /// True if the path is an existing directory
        /// </summary>
        public bool Exists(string path)
        {
            return Directory.Exists(path);
        }

        /// <summary>
        /// Create the directory and any missing parents; AlreadyExists if the path exists
        /// </summary>
        public FileSystemError Create(string path)
        {
            try
            {
                if (Directory.Exists(path) || File.Exists(path))
                {
                    return FileSystemError.AlreadyExists;
                }
                Directory.CreateDirectory(path);
                return FileSystemError.None;
            }
            catch (Exception e)
            {
                return FileService.ErrorOf(e);
            }
        }

        /// <summary>
        /// Copy the directory's content into the destination (created as needed): SourceNotExist
        /// without a source directory, ReplaceOrInsertNotAllowed on an existing destination (unless
        /// overwrite, which merges and replaces files)
        /// </summary>
        public FileSystemError Copy(string sourcePath, string destinationPath, bool overwrite)
        {
            try
            {
                if (!Directory.Exists(sourcePath))
                {
                    return FileSystemError.SourceNotExist;
                }
                if (!overwrite && (Directory.Exists(destinationPath) || File.Exists(destinationPath)))
                {
                    return FileSystemError.ReplaceOrInsertNotAllowed;
                }
                Directory.CreateDirectory(destinationPath);
                foreach (string directory in Directory.GetDirectories(sourcePath, "*", SearchOption.AllDirectories))
                {
                    Directory.CreateDirectory(Path.Combine(destinationPath, Path.GetRelativePath(sourcePath, directory)));
                }
                foreach (string file in Directory.GetFiles(sourcePath, "*", SearchOption.AllDirectories))
                {
                    File.Copy(file, Path.Combine(destinationPath, Path.GetRelativePath(sourcePath, file)), true);
                }
                return FileSystemError.None;
            }
            catch (Exception e)
            {
                return FileService.ErrorOf(e);
            }
        }

        /// <summary>
        /// Move the directory: SourceNotExist without a source directory, ParentNotExist without the
        /// destination's parent, ReplaceOrInsertNotAllowed on an existing destination (unless
        /// overwrite, which deletes it first)
        /// </summary>
        public FileSystemError Move(string sourcePath, string destinationPath, bool overwrite)
        {
            try
            {
                if (!Directory.Exists(sourcePath))
                {
                    return FileSystemError.SourceNotExist;
                }
                if (!Directory.Exists(Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(Path.GetFullPath(destinationPath)))))
                {
                    return FileSystemError.ParentNotExist;
                }
                bool isDirectory = Directory.Exists(destinationPath);
                if (isDirectory || File.Exists(destinationPath))
                {
                    if (!overwrite)
                    {
                        return FileSystemError.ReplaceOrInsertNotAllowed;
                    }
                    if (isDirectory)
                    {
                        Directory.Delete(destinationPath, true);
                    }
                    else
                    {
                        File.Delete(destinationPath);
                    }
                }
                Directory.Move(sourcePath, destinationPath);
                return FileSystemError.None;
            }
            catch (Exception e)
            {
                return FileService.ErrorOf(e);
            }
        }
    }
}
