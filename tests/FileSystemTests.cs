/*
 * Runs the PBCL file blocks against real files in a temporary folder and checks their outputs and
 * the files they leave. Each helper creates a block with Plc.Init, sets its inputs and returns it
 * from Plc.Execute. Tests then read xDone, xError and the diagnostic codes, and some call
 * __Process again for further results. Membership in the xUnit collection RemoteServices keeps
 * these tests from running in parallel with others of that collection. The FTP test also starts
 * python3 with pyftpdlib.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Iec61131Lib;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Threading;
using Iec61131.Engineering.Prototypes.Types;
using PLCnextBase.Commons.Types;
using PLCnextBase.FileSystem;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 011's FileSystem blocks run as the runtime runs them, against the file services and the
    /// command-line stand-in, on files in a temporary folder; each with good input and one
    /// mistake its code checks for
    /// </summary>
    [Collection("RemoteServices")]
    public unsafe class FileSystemTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder. Dispose
        /// removes that folder with everything the blocks wrote into it.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory().FullName;

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Makes the file (and its folders) in the temporary folder, its name as content
        /// </summary>
        private string Make(string name)
        {
            string path = Path.Combine(folder, name);
            // Creating the parent folders first lets names such as "sub/a.txt" work.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Writing the name as content lets later checks see which file ended up where, e.g.
            // "sub/a.txt" read back from renamed/b.txt.
            File.WriteAllText(path, name);
            return path;
        }

        /// <summary>
        /// The block ended in an error with these codes
        /// </summary>
        private static void AssertError(ushort diagCode, ushort addDiagCode, PLCnextBase.Internals.Iec61131.AbstractServicePou block)
        {
            Assert.True(block.xError);
            Assert.Equal(diagCode, block.wDiagCode);
            Assert.Equal(addDiagCode, block.wAddDiagCode);
        }

        private static PBCL_FileExists_1 Exists(string path)
        {
            // Every block helper follows the same order: Init the fresh block, set its inputs,
            // then Execute and return it for the checks.
            PBCL_FileExists_1 block = Plc.Init(new PBCL_FileExists_1());
            block.strPath = new PBCL_STR_500(path);
            return Plc.Execute(block);
        }

        [Fact]
        public void FileExistsTellsFileDirectoryAndNothing()
        {
            // The same block tells a file, a directory and a missing path apart. For the missing
            // path it still ends Done, with xExists false and type None, rather than in an error.
            Assert.Equal(PBCL_enPathType.File, Exists(Make("a.txt")).enPathType);
            Assert.Equal(PBCL_enPathType.Directory, Exists(folder).enPathType);
            PBCL_FileExists_1 missing = Exists(Path.Combine(folder, "missing"));
            Assert.True(missing.xDone);
            Assert.False(missing.xExists);
            Assert.Equal(PBCL_enPathType.None, missing.enPathType);
        }

        [Fact]
        public void FileMakeDirCreatesNestedDirectories()
        {
            PBCL_FileMakeDir_1 block = Plc.Init(new PBCL_FileMakeDir_1());
            block.strPath = new PBCL_STR_500(Path.Combine(folder, "x", "y"));
            Assert.True(Plc.Execute(block).xDone);
            Assert.True(Directory.Exists(Path.Combine(folder, "x", "y")));

            // A block whose path was never set ends in error 0xC110 with additional code 1.
            AssertError(0xC110, 1, Plc.Execute(Plc.Init(new PBCL_FileMakeDir_1())));
        }

        private static PBCL_FileRename_1 Rename(string path, string newName)
        {
            PBCL_FileRename_1 block = Plc.Init(new PBCL_FileRename_1());
            block.strPath = new PBCL_STR_500(path);
            block.strNewName = new PBCL_STR_500(newName);
            return Plc.Execute(block);
        }

        [Fact]
        public void FileRenameRenamesFileAndDirectory()
        {
            // strNewName is a bare name, so a.txt becomes b.txt in the same folder. Renaming the
            // folder "sub" then carries b.txt along.
            Assert.True(Rename(Make("sub/a.txt"), "b.txt").xDone);
            Assert.True(Rename(Path.Combine(folder, "sub"), "renamed").xDone);
            Assert.Equal("sub/a.txt", File.ReadAllText(Path.Combine(folder, "renamed", "b.txt")));

            // Renaming a missing path gives 0xC100 with 1.
            AssertError(0xC100, 1, Rename(Path.Combine(folder, "missing"), "b.txt"));
        }

        private static PBCL_FileDelete_1 Delete(string path, Any age)
        {
            PBCL_FileDelete_1 block = Plc.Init(new PBCL_FileDelete_1());
            block.strPath = new PBCL_STR_500(path);
            // The age is an Any: either a pointer to a ushort of minutes, or a default Any with no
            // data.
            block.uiAge = age;
            return Plc.Execute(block);
        }

        [Fact]
        public void FileDeleteRemovesPathOrOldFiles()
        {
            string old = Make("old/old.txt");
            string young = Make("old/young.txt");
            // old.txt is set two hours back, past the 30-minute age, while young.txt was just
            // written. So only old.txt goes and the folder stays.
            File.SetLastWriteTime(old, DateTime.Now.AddHours(-2));
            ushort minutes = 30;
            Assert.True(Delete(Path.Combine(folder, "old"), Plc.AnyOf(&minutes)).xDone);
            Assert.False(File.Exists(old));
            Assert.True(File.Exists(young));

            // Without an age, the whole path is removed, the folder and its remaining file alike.
            Assert.True(Delete(Path.Combine(folder, "old"), new Any()).xDone);
            Assert.False(Directory.Exists(Path.Combine(folder, "old")));

            AssertError(0xC110, 1, Delete(Path.Combine(folder, "missing"), new Any()));
        }

        private PBCL_FileCopy_1 Copy(string source, bool move)
        {
            PBCL_FileCopy_1 block = Plc.Init(new PBCL_FileCopy_1());
            // Sources lie under "src" and the target is the folder "dst". xDeleteSrc true turns
            // the copy into a move.
            block.strSrcPath = new PBCL_STR_500(Path.Combine(folder, "src", source));
            block.strDstPath = new PBCL_STR_500(Path.Combine(folder, "dst"));
            block.xDeleteSrc = move;
            return Plc.Execute(block);
        }

        [Fact]
        public void FileCopyCopiesAndMovesFileAndWildcard()
        {
            string file = Make("src/a.txt");
            string log = Make("src/b.log");
            Make("src/c.log");
            Assert.True(Copy("a.txt", false).xDone);
            Assert.True(File.Exists(file));
            Assert.Equal("src/a.txt", File.ReadAllText(Path.Combine(folder, "dst", "a.txt")));

            // The wildcard takes b.log and c.log and deletes the sources after moving them. dst
            // then holds a.txt, b.log and c.log, three files.
            Assert.True(Copy("*.log", true).xDone);
            Assert.False(File.Exists(log));
            Assert.Equal(3, Directory.GetFiles(Path.Combine(folder, "dst")).Length);

            // A missing source gives 0xC34A with 1.
            AssertError(0xC34A, 1, Copy("missing.txt", false));
        }

        [Fact]
        public void FileListListsRecursivelyAndSelectsEntries()
        {
            Make("a.txt");
            string nested = Make("sub/c.txt");
            // The folder holds a.txt, the folder sub and sub/c.txt: three entries in a recursive
            // listing. udiElement, counted from 1, picks the entry shown in udtPathInformation.
            PBCL_FileList_1 block = Plc.Init(new PBCL_FileList_1());
            block.strPath = new PBCL_STR_500(folder);
            block.xEnableRecursive = true;
            block.udiElement = 3;
            // The test calls __Process after Execute before reading the entry. Later it changes
            // udiElement and calls only __Process, with no new Execute, to read entry 2.
            Plc.Execute(block).__Process();
            Assert.Equal(3, block.uiFileCount);
            Assert.Equal(nested, block.udtPathInformation.strPath.ToString());
            // This process just wrote the files, so the owner is the current user and the change
            // year is the current year.
            Assert.Equal(Environment.UserName, block.udtPathInformation.strOwner.ToString());
            Assert.Equal(DateTime.Now.Year, block.udtPathInformation.diChangeYear);
            block.udiElement = 2;
            block.__Process();
            Assert.Equal(PBCL_enPathType.Directory, block.udtPathInformation.enPathType);

            // A file path lists just that file, as a single entry.
            PBCL_FileList_1 single = Plc.Init(new PBCL_FileList_1());
            single.strPath = new PBCL_STR_500(nested);
            single.udiElement = 1;
            Plc.Execute(single).__Process();
            Assert.Equal(1, single.uiFileCount);
            Assert.Equal(nested, single.udtPathInformation.strPath.ToString());

            PBCL_FileList_1 missing = Plc.Init(new PBCL_FileList_1());
            missing.strPath = new PBCL_STR_500(Path.Combine(folder, "missing"));
            AssertError(0xC110, 1, Plc.Execute(missing));

            // With no command-line service the listing fails, and the block says so
            PBCL_FileList_1 noShell = Plc.Init(new PBCL_FileList_1());
            noShell.strPath = new PBCL_STR_500(folder);
            // Stopping the service returned by Start leaves the block with no command-line
            // service. The finally block starts one again on the same port and working directory,
            // so later tests of the collection find it.
            Stubs.Runtime.CommandLineService shell = Stubs.Runtime.CommandLineService.Start();
            shell.Stop();
            try
            {
                Assert.True(Plc.Execute(noShell).xError);
            }
            finally
            {
                Stubs.Runtime.CommandLineService.Start(shell.Port, shell.WorkingDirectory);
            }
        }

        private static PBCL_FileGetPermissions_1 GetPermissions(string path)
        {
            PBCL_FileGetPermissions_1 block = Plc.Init(new PBCL_FileGetPermissions_1());
            block.strPath = new PBCL_STR_500(path);
            return Plc.Execute(block);
        }

        [Fact]
        [UnsupportedOSPlatform("windows")]
        public void FileGetPermissionsReadsTheMode()
        {
            string file = Make("p.txt");
            // This sets user r-x, group -w-, others r-- (mode 0542). The expected flags read
            // owner, group, others, each as read, write, execute.
            File.SetUnixFileMode(file, UnixFileMode.UserRead | UnixFileMode.UserExecute | UnixFileMode.GroupWrite | UnixFileMode.OtherRead);
            PBCL_udtPathPermission_1 p = GetPermissions(file).udtPermission;
            // The path given comes back in strDirectory.
            Assert.Equal(file, p.strDirectory.ToString());
            Assert.Equal(new[] { true, false, true, false, true, false, true, false, false },
                new[] { p.xOwnerRead, p.xOwnerWrite, p.xOwnerExecute, p.xGroupRead, p.xGroupWrite, p.xGroupExecute, p.xOthersRead, p.xOthersWrite, p.xOthersExecute });

            // A missing path gives 0xC100 with 2 here, where the rename block gave 1.
            AssertError(0xC100, 2, GetPermissions(Path.Combine(folder, "missing")));
        }

        private static PBCL_FileSetPermissions_1 SetPermissions(string path)
        {
            PBCL_FileSetPermissions_1 block = Plc.Init(new PBCL_FileSetPermissions_1());
            // Only four flags are set and the rest stay false, which asks for mode 0641: user rw-,
            // group r--, others --x.
            block.udtPermission.strDirectory = new PBCL_STR_500(path);
            block.udtPermission.xOwnerRead = true;
            block.udtPermission.xOwnerWrite = true;
            block.udtPermission.xGroupRead = true;
            block.udtPermission.xOthersExecute = true;
            return Plc.Execute(block);
        }

        [Fact]
        [UnsupportedOSPlatform("windows")]
        public void FileSetPermissionsSetsTheMode()
        {
            string file = Make("p.txt");
            Assert.True(SetPermissions(file).xDone);
            Assert.Equal(UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.GroupRead | UnixFileMode.OtherExecute, File.GetUnixFileMode(file));

            // A missing file gives 0xC34A with 0x0103.
            AssertError(0xC34A, 0x0103, SetPermissions(Path.Combine(folder, "missing")));
        }

        private static PBCL_FileCompression_1 Compress(string path)
        {
            PBCL_FileCompression_1 block = Plc.Init(new PBCL_FileCompression_1());
            block.strFile = new PBCL_STR_500(path);
            return Plc.Execute(block);
        }

        [Fact]
        public void FileCompressionGzipsFileAndDirectory()
        {
            string file = Make("f.txt");
            Make("pack/g.txt");
            // A file is replaced by file.gz next to it. A directory is packed into pack.tar.gz
            // beside it.
            Assert.True(Compress(file).xDone);
            Assert.True(File.Exists(file + ".gz"));
            Assert.False(File.Exists(file));
            Assert.True(Compress(Path.Combine(folder, "pack")).xDone);
            Assert.True(File.Exists(Path.Combine(folder, "pack.tar.gz")));

            AssertError(0xC110, 1, Compress(Path.Combine(folder, "missing")));
        }

        /// <summary>
        /// One row of the CSV table, laid out as the CSV blocks lay out DINT;INT;BOOL;LREAL;STRING
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 104)]
        private struct Row
        {
            /// <summary>
            /// Each field sits at its natural alignment: DINT at 0, INT at 4, BOOL at 6, then one
            /// pad byte so the LREAL starts at 8. The 86-byte STRING[80] at 16 ends at 102, and two
            /// pad bytes round the row up to 104, a multiple of 8.
            /// </summary>
            [FieldOffset(0)] public int Count;
            [FieldOffset(4)] public short Delta;
            [FieldOffset(6)] public bool Flag;
            [FieldOffset(8)] public double Value;
            [FieldOffset(16)] public IecString80 Name;
        }

        /// <summary>
        /// Three rows with indexes 0..2 take 312 bytes. Only the first row is named; the others are
        /// reached by pointer arithmetic from it.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 3 * 104)]
        [Array(1)]
        [ArrayDimension(0, 0, 2)]
        private struct Table
        {
            [FieldOffset(0)] public Row First;
        }

        /// <summary>
        /// Two LTIME values of 8 bytes each, indexes 0..1.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 2 * 8)]
        [Array(1)]
        [ArrayDimension(0, 0, 1)]
        private struct LtimeTable
        {
            [FieldOffset(0)] public long First;
        }

        private static PBCL_FileCsvWrite_1 CsvWrite(string file, string types, Any table, uint rows)
        {
            PBCL_FileCsvWrite_1 write = Plc.Init(new PBCL_FileCsvWrite_1());
            write.strFileName = new PBCL_STR_500(file);
            // The type list uses the same ";" as the delimiter, with one type per column.
            write.strDataTypes.s.Init(types);
            write.strDelimiter.Init(";");
            // udiRowCnt gives how many table rows to write; the read block reports the rows read
            // in the same output.
            write.udiRowCnt = rows;
            write.anyTable = table;
            return Plc.Execute(write);
        }

        private static PBCL_FileCsvRead_1 CsvRead(string file, string types, Any table)
        {
            PBCL_FileCsvRead_1 reader = Plc.Init(new PBCL_FileCsvRead_1());
            reader.strFileName = new PBCL_STR_500(file);
            reader.strDataTypes.s.Init(types);
            reader.strDelimiter.Init(";");
            reader.anyTable = table;
            return Plc.Execute(reader);
        }

        [Fact]
        public void FileCsvWriteThenReadGivesTheTableBack()
        {
            string file = Path.Combine(folder, "t.csv");
            Table written = new Table();
            Row* rows = &written.First;
            for (int i = 0; i < 3; i++)
            {
                // Row i holds Count -1000*i, Delta i+1, Flag only for i = 1, Value 2.5*i and Name
                // "row i". Row 1 is therefore -1000, 2, true, 2.5, "row 1".
                rows[i].Count = -1000 * i;
                rows[i].Delta = (short)(i + 1);
                rows[i].Flag = i == 1;
                rows[i].Value = 2.5 * i;
                rows[i].Name.Init("row " + i);
            }
            Assert.True(CsvWrite(file, "DINT;INT;BOOL;LREAL;STRING", Plc.AnyOf(&written), 3).xDone);
            // The second text line holds row 1, so the file has no header. BOOL is written as 1,
            // and LREAL in exponent form with six decimals.
            Assert.Equal("-1000;2;1;2.500000E+000;row 1", File.ReadAllLines(file)[1]);

            Table read = new Table();
            PBCL_FileCsvRead_1 reader = CsvRead(file, "DINT;INT;BOOL;LREAL;STRING", Plc.AnyOf(&read));
            Assert.True(reader.xDone);
            Assert.Equal(3u, reader.udiRowCnt);
            // Both tables start zeroed, so comparing all 312 bytes, padding and string tails
            // included, shows the read restored exactly the written bytes.
            Assert.Equal(new Span<byte>(&written, sizeof(Table)).ToArray(), new Span<byte>(&read, sizeof(Table)).ToArray());

            // A write block with no inputs gives 0xC110 with 1; reading a missing file gives 49984
            // with 0.
            AssertError(0xC110, 1, Plc.Execute(Plc.Init(new PBCL_FileCsvWrite_1())));
            AssertError(49984, 0, CsvRead(Path.Combine(folder, "missing.csv"), "DINT", Plc.AnyOf(&read)));
            // A field whose alignment padding takes it past the table's end is not read
            byte* cells = stackalloc byte[5];
            // BYTE takes offset 0, and DINT, aligned to 4, would need offsets 4 to 7, past the 5
            // bytes given. The write therefore fails with 0xC110 and 2.
            AssertError(0xC110, 2, CsvWrite(Path.Combine(folder, "p.csv"), "BYTE;DINT", Plc.AnyOf(cells, 5), 1));

            // Rows that cannot be written, on a full device, end in an error and not in Done
            double* values = stackalloc double[1000];
            PBCL_FileCsvWrite_1 full = CsvWrite("/dev/full", "LREAL", Plc.AnyOf(values, 1000), 1000);
            // The failure shows only later, so __Process is called for up to 10 s until xError is
            // set.
            Assert.True(SpinWait.SpinUntil(() => { full.__Process(); return full.xError; }, 10000));
            Assert.False(full.xDone);
        }

        [Fact]
        public void FileCsvWriteThenReadKeepsLtimeNanoseconds()
        {
            string file = Path.Combine(folder, "l.csv");
            LtimeTable written = new LtimeTable();
            (&written.First)[0] = 90061123456789L; // 1 d 1 h 1 min 1.123456789 s
            (&written.First)[1] = 5L;
            Assert.True(CsvWrite(file, "LTIME", Plc.AnyOf(&written), 2).xDone);
            // Each value is written as days:hours:minutes:seconds with nine fraction digits, so 5
            // ns becomes 0:00:00:00.000000005. These two lines are the whole file.
            Assert.Equal(new[] { "1:01:01:01.123456789", "0:00:00:00.000000005" }, File.ReadAllLines(file));

            LtimeTable read = new LtimeTable();
            Assert.True(CsvRead(file, "LTIME", Plc.AnyOf(&read)).xDone);
            // Both values must come back unchanged, nanoseconds included.
            Assert.Equal((written.First, (&written.First)[1]), (read.First, (&read.First)[1]));
        }

        [Fact]
        public void FileCopyFtpUploadsMatchingFilesAndDeletesThem()
        {
            string server = Directory.CreateDirectory(Path.Combine(folder, "server")).FullName;
            string csv = Make("local/a.csv");
            Make("local/b.csv");
            string keep = Make("local/keep.txt");
            // Listening on port 0 lets the system pick a free port, which is then released for the
            // FTP server to take.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // The FTP server of the Debian package python3-pyftpdlib, anonymous with write access
            using (Process ftp = Process.Start("/usr/bin/python3", new[] { "-m", "pyftpdlib", "-i", "127.0.0.1", "-p", port.ToString(), "-w", "-d", server }))
            {
                try
                {
                    // Waits up to 10 s for the server to accept connections.
                    Assert.True(SpinWait.SpinUntil(() => Connects(port), 10000));
                    PBCL_FileCopyFtp_1 block = Plc.Init(new PBCL_FileCopyFtp_1());
                    // The port goes into the host text after a colon.
                    block.strFtpHostAddress.Init("127.0.0.1:" + port);
                    block.strUser.Init("anonymous");
                    block.strPassword.Init("test");
                    block.strPath = new PBCL_STR_500(Path.Combine(folder, "local"));
                    block.strFilter.Init("*.csv");
                    Assert.True(Plc.Execute(block, 30000).xDone);
                    // Both .csv files reach the server and leave the local folder. keep.txt does
                    // not match the filter and stays.
                    Assert.Equal("local/b.csv", File.ReadAllText(Path.Combine(server, "b.csv")));
                    Assert.True(File.Exists(Path.Combine(server, "a.csv")));
                    Assert.False(File.Exists(csv));
                    Assert.True(File.Exists(keep));

                    block = Plc.Init(new PBCL_FileCopyFtp_1());
                    block.strPath = new PBCL_STR_500(Path.Combine(folder, "local"));
                    // With no host, user or password set, the block gives 0xC902 with 1.
                    AssertError(0xC902, 1, Plc.Execute(block));
                }
                finally
                {
                    // Kills the server and removes ftpCommandFile.sh from the process's working
                    // directory so it does not outlast the test. File.Delete does nothing when the
                    // file is absent.
                    ftp.Kill();
                    File.Delete("ftpCommandFile.sh");
                }
            }
        }

        /// <summary>
        /// Returns true when a TCP connection to the loopback port succeeds. A refused connection
        /// throws SocketException and gives false, so SpinUntil keeps polling.
        /// </summary>
        private static bool Connects(int port)
        {
            try
            {
                new TcpClient("127.0.0.1", port).Dispose();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }
}
