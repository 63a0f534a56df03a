/*
 * Drives the runtime's file, directory and permission services through proxies fetched from the
 * service manager, each test in its own new temporary folder. Results are checked both through the
 * error codes the services return and through the real file system with System.IO.
 */
using System;
using System.IO;
using System.Text;
using Arp.System.Commons.Services.Io;
using Arp.System.Rsc.Services;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 002's file, directory and file-system-info proxies, obtained from 001's ServiceManager,
    /// against the stand-ins from stubs/Runtime, on files in a temporary folder
    /// </summary>
    public class FileServicesTests : IDisposable
    {
        private readonly string folder;

        public FileServicesTests()
        {
            // xUnit builds the class once per test, so the runtime is started and a new folder
            // created before every test, and Dispose removes that folder with everything in it.
            Stubs.Runtime.RscRuntime.Start();
            folder = Directory.CreateTempSubdirectory().FullName;
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private static IFileService Files
        {
            // Each access asks the service manager again, passing the interface together with its
            // proxy type.
            get { return (IFileService)ServiceManager.Instance.GetService(typeof(IFileService), typeof(FileServiceProxy)); }
        }

        private static IDirectoryService Directories
        {
            get { return (IDirectoryService)ServiceManager.Instance.GetService(typeof(IDirectoryService), typeof(DirectoryServiceProxy)); }
        }

        private static IFileSystemInfoService FileSystemInfo
        {
            get { return (IFileSystemInfoService)ServiceManager.Instance.GetService(typeof(IFileSystemInfoService), typeof(FileSystemInfoServiceProxy)); }
        }

        [Fact]
        public void FileWriteExistsMove()
        {
            string source = Path.Combine(folder, "a.txt");
            string destination = Path.Combine(folder, "sub", "b.txt");
            MemoryStream data = new MemoryStream(Encoding.UTF8.GetBytes("content"));

            Assert.Equal(FileSystemError.None, Files.Write(source, true, new TraitItem[0], data));
            Assert.True(Files.Exists(source));
            // The destination's sub folder does not exist yet, so a successful Move also shows
            // that the missing parent is created.
            Assert.Equal(FileSystemError.None, Files.Move(true, false, source, destination));
            Assert.False(Files.Exists(source));
            Assert.Equal("content", File.ReadAllText(destination));
        }

        [Fact]
        public void FileMoveOfMissingSourceIsSourceNotExist()
        {
            // Neither path exists; the source check is what fails.
            Assert.Equal(FileSystemError.SourceNotExist, Files.Move(true, false, Path.Combine(folder, "missing"), Path.Combine(folder, "b")));
        }

        [Fact]
        public void DirectoryCreateCopyMove()
        {
            string created = Path.Combine(folder, "x");
            string copy = Path.Combine(folder, "y");
            string moved = Path.Combine(folder, "z");

            Assert.Equal(FileSystemError.None, Directories.Create(created));
            Assert.True(Directories.Exists(created));
            // The file is written with System.IO before the copy, so reading it from the moved
            // folder proves its contents went through both the copy and the move.
            File.WriteAllText(Path.Combine(created, "f.txt"), "f");
            Assert.Equal(FileSystemError.None, Directories.Copy(created, copy, false));
            Assert.Equal(FileSystemError.None, Directories.Move(copy, moved, false));
            Assert.False(Directories.Exists(copy));
            Assert.Equal("f", File.ReadAllText(Path.Combine(moved, "f.txt")));
        }

        [Fact]
        public void DirectoryMoveOntoExistingIsReplaceOrInsertNotAllowed()
        {
            Directory.CreateDirectory(Path.Combine(folder, "x"));
            Directory.CreateDirectory(Path.Combine(folder, "y"));
            // Both folders exist, and with the last argument false, moving onto an existing target
            // is refused.
            Assert.Equal(FileSystemError.ReplaceOrInsertNotAllowed, Directories.Move(Path.Combine(folder, "x"), Path.Combine(folder, "y"), false));
        }

        [Fact]
        public void AddAndRemovePermissions()
        {
            string path = Path.Combine(folder, "p.txt");
            File.WriteAllText(path, "p");

            // OwnerExecute corresponds to UserExecute and OtherWrite to OtherWrite in
            // UnixFileMode.
            Assert.Equal(FileSystemError.None, FileSystemInfo.AddPermissions(path, Permissions.OwnerExecute | Permissions.OtherWrite));
            Assert.Equal(FileSystemError.None, FileSystemInfo.RemovePermissions(path, Permissions.OwnerRead));
            UnixFileMode mode = new FileInfo(path).UnixFileMode;
            // Only the three touched bits are compared, since the rest of the mode depends on how
            // the system created the file. The two added bits must be set and UserRead cleared.
            Assert.Equal(UnixFileMode.UserExecute | UnixFileMode.OtherWrite, mode & (UnixFileMode.UserRead | UnixFileMode.UserExecute | UnixFileMode.OtherWrite));
        }

        [Fact]
        public void PermissionsOfMissingPathIsPathNotFound()
        {
            // A missing path yields PathNotFound rather than an exception.
            Assert.Equal(FileSystemError.PathNotFound, FileSystemInfo.AddPermissions(Path.Combine(folder, "missing"), Permissions.OwnerRead));
        }
    }
}
