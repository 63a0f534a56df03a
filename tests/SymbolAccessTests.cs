/*
 * Drives blocks that reach PLC variables by path or by address (data access, structure-to-array
 * mapping, parameter files, parameter backup and instance names) against the program Sym of
 * TestVariables, whose field order Prog follows. The static sym pointer is taken once and used by
 * every test to set variables and read results, while Plc helpers or RunBackup cycle the blocks
 * until a condition on those variables holds. xUnit creates an instance per test, so each test
 * gets its own temporary folder for map, parameter and backup files, which Dispose deletes again.
 */
using System;
using System.IO;
using System.Iec61131Lib;
using System.Runtime.InteropServices;
using System.Threading;
using Eclr.Pcos;
using Iec61131.Engineering.Prototypes.Types;
using PLCnextBase.Commons.Types;
using PLCnextBase.Conversion;
using PLCnextBase.Internals.Iec61131;
using PLCnextBase.Parametrization;
using PLCnextBase.SystemFunctions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Blocks that reach PLC variables by name or address, on the program "Sym" of TestVariables
    /// </summary>
    public unsafe class SymbolAccessTests : IDisposable
    {
        // The variables are written through their addresses, which the compiler does not see.
#pragma warning disable CS0649
        /// <summary>
        /// Members at the natural offsets 0, 4, 8 and 16; 24 bytes
        /// </summary>
        [Structure]
        internal struct Record
        {
            public bool xFlag;
            public int diCount;
            public short iLevel;
            public double lrValue;
        }

        [Structure]
        internal struct Inner
        {
            /// <summary>
            /// Naturally iA sits at 0 and lrB at 8, 16 bytes in all.
            /// </summary>
            public int iA;
            public double lrB;
        }

        /// <summary>
        /// A structure that holds one; naturally 24 bytes, of which the last 6 are padding
        /// </summary>
        [Structure]
        internal struct Nested
        {
            /// <summary>
            /// stInner fills bytes 0 to 15 and iTail sits at 16; packed to 4 bytes, iA is at 0, lrB
            /// at 4 and iTail at 12, 14 bytes of data.
            /// </summary>
            public Inner stInner;
            public short iTail;
        }

        /// <summary>
        /// The 32-byte destination, declared by its attributes as elements 0 to 31; only first is
        /// named, and tests read other bytes at an offset from its address.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 32)]
        [Array(1)]
        [ArrayDimension(0, 0, 31)]
        internal struct ArrByte
        {
            [FieldOffset(0)]
            public byte first;
        }

        /// <summary>
        /// sym-&gt;field has to reach the same memory the blocks find by path, such as Sym.daPath,
        /// so Prog follows the field order of Sym.
        /// </summary>
        internal struct Prog
        {
            public int daPath;
            public int daValue;
            public Record mapSrc;
            public Nested mapNested;
            public ArrByte mapDst;
            public int psCount;
            public IecString80 psText;
            public int psTime;
            public int pbValue;
            public IecString80 pbText;
        }
#pragma warning restore CS0649

        private static readonly Prog* sym;

        /// <summary>
        /// A fresh folder for each test instance, removed in Dispose together with its contents.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory().FullName;

        static SymbolAccessTests()
        {
            // Address of the program Sym inside TestVariables.Root, taken once for all tests.
            sym = &TestVariables.Root->Sym;
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Builds an activated data-access block on path with Sym.daValue as its value; its initial
        /// execution mode reads the path's variable into daValue, as the next test shows.
        /// </summary>
        private static PBCL_SysDataAccess_1 DataAccess(string path)
        {
            PBCL_SysDataAccess_1 block = Plc.Init(new PBCL_SysDataAccess_1());
            block.strAccessPath.s.Init(path);
            block.anyValue = Plc.AnyOf(&sym->daValue);
            block.xActivate = true;
            return block;
        }

        [Fact]
        public void SysDataAccessReadsWritesAndSwapsAVariableByPath()
        {
            // Three modes are run in turn: reading copies 5 into daValue, Write copies 7 out to
            // daPath, and one ReadWrite cycle writes 9 to daPath while reading the earlier 7 into
            // daValue, so the two trade places.
            sym->daPath = 5;
            // The path names the component Arp.Plc.Eclr before the program.
            PBCL_SysDataAccess_1 block = DataAccess("Arp.Plc.Eclr/Sym.daPath");

            Plc.RunUntil(block, () => sym->daValue == 5);
            block.enExecutionMode = PBCL_enExecutionMode.Write;
            sym->daValue = 7;
            Plc.RunUntil(block, () => sym->daPath == 7);
            block.enExecutionMode = PBCL_enExecutionMode.ReadWrite;
            sym->daValue = 9;
            block.__Process();

            Assert.Equal((9, 7), (sym->daPath, sym->daValue));
            Assert.False(block.xError);
        }

        [Fact]
        public void SysDataAccessReportsAnUnknownSymbol()
        {
            // Sym.none is not declared; the block reports this through xError and the
            // unknown-symbol diagnosis.
            PBCL_SysDataAccess_1 block = DataAccess("Sym.none");

            Plc.RunUntil(block, () => block.xError);

            Assert.Equal((ushort)PBCL_enDiagPou.DataAccessSymbolUnknown, block.wDiagCode);
        }

        /// <summary>
        /// Maps mapSrc or mapNested into mapDst, which is zeroed first so that any value seen after
        /// a run was written by this block.
        /// </summary>
        private static PBCL_ConvDataMap_1 DataMap(PBCL_enDataMapMode mode, bool nested = false)
        {
            PBCL_ConvDataMap_1 block = Plc.Init(new PBCL_ConvDataMap_1());
            block.enMode = mode;
            block.anySrc = nested ? Plc.AnyOf(&sym->mapNested) : Plc.AnyOf(&sym->mapSrc);
            block.anyDst = Plc.AnyOf(&sym->mapDst);
            sym->mapDst = default;
            block.xActivate = true;
            return block;
        }

        /// <summary>
        /// Each row gives lrValue's offset and the required length: Align1 packs 1+4+2 bytes, so
        /// lrValue runs from 7 to 15; Align2 puts the int and short at 2 and 6, so lrValue starts
        /// at 8; Align4 puts the short at 8 and lrValue at 12; Align8 matches the natural layout.
        /// </summary>
        [Theory]
        [InlineData(PBCL_enDataMapMode.Naturally, 16, 24u)]
        [InlineData(PBCL_enDataMapMode.Align1, 7, 15u)]
        [InlineData(PBCL_enDataMapMode.Align2, 8, 16u)]
        [InlineData(PBCL_enDataMapMode.Align4, 12, 20u)]
        [InlineData(PBCL_enDataMapMode.Align8, 16, 24u)]
        public void ConvDataMapLaysAStructureOutInAnArray(PBCL_enDataMapMode mode, int lrValueOffset, uint length)
        {
            sym->mapSrc.lrValue = 2.5;
            PBCL_ConvDataMap_1 block = DataMap(mode);

            // mapDst was zeroed, so 2.5 at that offset appears only once the block has copied the
            // member there.
            Plc.RunUntil(block, () => *(double*)(&sym->mapDst.first + lrValueOffset) == 2.5);

            Assert.Equal(length, block.udiDstLengthRequired);
        }

        [Fact]
        public void ConvDataMapRequiredLengthHoldsTheTailPadding()
        {
            // Both blocks write the same mapDst, natural first; the natural length 24 counts the 6
            // padding bytes after iTail, while Align4 rounds 14 data bytes up to 16.
            PBCL_ConvDataMap_1 natural = DataMap(PBCL_enDataMapMode.Naturally, true);
            PBCL_ConvDataMap_1 packed = DataMap(PBCL_enDataMapMode.Align4, true);
            sym->mapNested.iTail = 7;

            Plc.RunUntil(natural, () => *(short*)(&sym->mapDst.first + 16) == 7);
            Plc.RunUntil(packed, () => *(short*)(&sym->mapDst.first + 12) == 7);

            Assert.Equal((24u, 16u), (natural.udiDstLengthRequired, packed.udiDstLengthRequired));
        }

        [Fact]
        public void ConvDataMapSavesItsMapAndLoadsItFromTheFile()
        {
            // file and error are IEC strings passed by ref; error is constructed empty.
            IecString80 file = new IecString80();
            file.Init(Path.Combine(folder, "map.json"));
            IecString80 error = new IecString80();
            error.ctor();
            PBCL_ConvDataMap_1 saver = DataMap(PBCL_enDataMapMode.Align1, true);

            // SaveAsync is called each cycle until it reports Done; code 0 with an empty message
            // confirms the save.
            Plc.RunUntil(saver, () => saver.SaveAsync(ref file.s, false) == PBCL_AsyncMethodState.Done);
            Assert.Equal(0u, saver.GetLastError(ref error.s));
            Assert.Equal("", error.ToString());

            // The members of the inner structure are saved by their path below the structure
            PBCL_ConvDataMap_1 loader = DataMap(PBCL_enDataMapMode.MapFile, true);
            loader.strMapFilePath.Init(file.ToString());
            sym->mapNested.stInner.lrB = 2.5;
            // The map saved with Align1 puts iA at 0, lrB at 4 and iTail at 12, so lrB is found at
            // 4 and the required length is 12 + 2 = 14.
            Plc.RunUntil(loader, () => *(double*)(&sym->mapDst.first + 4) == 2.5);
            Assert.Equal(14u, loader.udiDstLengthRequired);
        }

        [Fact]
        public void ConvDataMapReportsAMissingMapFile()
        {
            PBCL_ConvDataMap_1 block = DataMap(PBCL_enDataMapMode.MapFile);
            // No file was created at this path in the test folder.
            block.strMapFilePath.Init(Path.Combine(folder, "missing.json"));

            Plc.RunUntil(block, () => block.xError);

            Assert.Equal((ushort)PBCL_enDiagFirmware.FileOpen, block.wDiagCode);
        }

        /// <summary>
        /// Initialises the block, sets the parameter file path and runs it until xDone or xError.
        /// </summary>
        private static PBCL_ParamSet_1 ParamSet(string file)
        {
            PBCL_ParamSet_1 block = Plc.Init(new PBCL_ParamSet_1());
            block.strPath.s.Init(file);
            return Plc.Execute(block);
        }

        [Fact]
        public void ParamSetWritesTheValuesOfAParameterFileIntoVariables()
        {
            string file = Path.Combine(folder, "parameters.xml");
            // The DINT value carries its IEC type prefix; the TIME value 0:01:30.500 is stored as
            // 90500, that is 90 s plus 500 ms in milliseconds.
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<ParameterInformation><Based><Info/><ParameterList>\n" +
                "<Parameter VariableName=\"Sym.psCount\" Value=\"DINT#42\" DataType=\"DINT\"/>\n" +
                "<Parameter VariableName=\"Sym.psText\" Value=\"Hello\" DataType=\"STRING\"/>\n" +
                "<Parameter VariableName=\"Sym.psTime\" Value=\"0:01:30.500\" DataType=\"TIME\"/>\n" +
                "</ParameterList></Based></ParameterInformation>");
            // psText is constructed before the block writes the string into it.
            sym->psText.ctor();

            PBCL_ParamSet_1 block = ParamSet(file);

            Assert.True(block.xDone);
            Assert.Equal((42, "Hello", 90500), (sym->psCount, sym->psText.ToString(), sym->psTime));

            // A value that does not parse leaves the variable as it is
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<ParameterInformation><Based><ParameterList>\n" +
                "<Parameter VariableName=\"Sym.psCount\" Value=\"forty\" DataType=\"DINT\"/>\n" +
                "</ParameterList></Based></ParameterInformation>");
            block = ParamSet(file);
            Assert.Equal((true, 42), (block.xDone, sym->psCount));
        }

        [Fact]
        public void ParamSetReportsAMissingParameterFile()
        {
            PBCL_ParamSet_1 block = ParamSet(Path.Combine(folder, "missing.xml"));

            Assert.Equal((true, (ushort)0xC340, (ushort)7), (block.xError, block.wDiagCode, block.wAddDiagCode));
        }

        /// <summary>
        /// Runs cycles of the management block and of the backup block, if any, until done() holds
        /// </summary>
        private static bool RunBackup(PBCL_ParamBackupMngt_1 mngt, Func<bool> done, params PBCL_ParamBackup_1[] backups)
        {
            // Returns false if done() does not hold within 10 s; callers assert the result, or
            // pass () => true for a single settling pass.
            return SpinWait.SpinUntil(() =>
            {
                mngt.__Process();
                foreach (PBCL_ParamBackup_1 backup in backups)
                {
                    backup.__Process();
                }
                return done();
            }, 10000);
        }

        private static PBCL_ParamBackupMngt_1 BackupMngt(string file)
        {
            // Unlike Plc.Init this only runs __Init; xActivate is set so the following cycles
            // bring the block to xActive.
            PBCL_ParamBackupMngt_1 mngt = new PBCL_ParamBackupMngt_1();
            mngt.__Init();
            mngt.strPath.s.Init(file);
            mngt.xActivate = true;
            return mngt;
        }

        [Fact]
        public void ParamBackupWritesAChangedVariableToTheFileAndReloadsIt()
        {
            string file = Path.Combine(folder, "backup.txt");
            PBCL_ParamBackupMngt_1 mngt = BackupMngt(file);
            mngt.xActivateBackupOnChange = true;
            PBCL_ParamBackup_1 backup = new PBCL_ParamBackup_1();
            backup.__Init();
            // Each backup instance is bound to one variable through its ANY.
            backup.anyVar = Plc.AnyOf(&sym->pbValue);
            PBCL_ParamBackup_1 text = new PBCL_ParamBackup_1();
            text.__Init();
            sym->pbText.ctor();
            text.anyVar = Plc.AnyOf(&sym->pbText);
            // An instance whose variable is not there holds no value and is left out of the file
            PBCL_ParamBackup_1 unbound = new PBCL_ParamBackup_1();
            // The ANY carries only a type handle, with no address or length.
            unbound.anyVar = new Any { pRuntimeTypeHandle = Eclr.TypeInfo.GetHandleFromType(typeof(int)) };

            Assert.True(RunBackup(mngt, () => mngt.xActive, backup, text, unbound));
            sym->pbValue = 42;
            Assert.True(RunBackup(mngt, () => mngt.xDoneBackup, backup, text, unbound));
            // Each line reads path=value, with an integer written in decimal.
            Assert.Equal("Sym.pbValue=42", File.ReadAllLines(file)[0]);
            // A STRING is written too, once the first write has ended
            Assert.True(RunBackup(mngt, () => !mngt.xDoneBackup, backup, text));
            // A STRING is stored as the hex of the whole IecString80 memory, as the check after
            // 'Again' below confirms.
            sym->pbText.Init("Hello");
            Assert.True(RunBackup(mngt, () => mngt.xDoneBackup, backup, text));

            // With backup on change off and one settling pass, clearing the variables below does
            // not reach the file before recovery reads it.
            mngt.xActivateBackupOnChange = false;
            RunBackup(mngt, () => true, backup, text);
            sym->pbValue = 0;
            sym->pbText.Init("");
            // Raising xExecuteRecover reloads both variables from the file.
            mngt.xExecuteRecover = true;
            Assert.True(RunBackup(mngt, () => mngt.xDoneRecover, backup, text));
            Assert.Equal((42, "Hello"), (sym->pbValue, sym->pbText.ToString()));

            // A value that does not parse ends the recovery in error, with no done pulse
            string hex = Convert.ToHexString(new ReadOnlySpan<byte>(&sym->pbText, sizeof(IecString80)));
            File.WriteAllText(file, "Sym.pbText=" + hex.Substring(0, hex.Length - 2) + "ZZ\nSym.pbValue=forty\n");
            mngt.xExecuteRecover = false;
            RunBackup(mngt, () => true, backup, text);
            mngt.xExecuteRecover = true;
            bool done = false;
            // done keeps any xDoneRecover seen in any cycle, and the loop also stops on an error
            // once the status is no longer Busy; no pulse, ErrorLoadValue and an unchanged 42 must
            // follow.
            Assert.True(RunBackup(mngt, () => (done |= mngt.xDoneRecover) || (mngt.xError && mngt.enStatus != PBCL_enParamBackupDiag_1.Busy), backup, text));
            Assert.False(done);
            Assert.Equal(PBCL_enParamBackupDiag_1.ErrorLoadValue, mngt.enStatus);
            Assert.Equal(42, sym->pbValue);

            // A STRING of another length is not restored, and its changes are written after that
            File.WriteAllText(file, "Sym.pbText=4100\n");
            // A new management block activates on that file and recovers; with backup on change
            // then on, 'Again' lands in the file as the hex of the whole variable.
            mngt = BackupMngt(file);
            Assert.True(RunBackup(mngt, () => mngt.xActive, backup, text));
            mngt.xExecuteRecover = true;
            Assert.True(RunBackup(mngt, () => mngt.xDoneRecover, backup, text));
            mngt.xActivateBackupOnChange = true;
            sym->pbText.Init("Again");
            Assert.True(RunBackup(mngt, () => mngt.xDoneBackup, backup, text));
            Assert.Contains("Sym.pbText=" + Convert.ToHexString(new ReadOnlySpan<byte>(&sym->pbText, sizeof(IecString80))), File.ReadAllText(file));

            // A file in a missing folder is written once the folder is there
            file = Path.Combine(folder, "new", "backup.txt");
            mngt = BackupMngt(file);
            mngt.xActivateBackupOnChange = true;
            Assert.True(RunBackup(mngt, () => mngt.xActive, backup, text));
            sym->pbValue = 43;
            RunBackup(mngt, () => true, backup, text);
            // The change to 43 comes while the folder is missing, and the pause gives the block
            // time to try that write.
            Thread.Sleep(500);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // Only this change, made after the folder exists, must reach the file, as its first
            // line.
            sym->pbValue = 44;
            Assert.True(RunBackup(mngt, () => mngt.xDoneBackup, backup, text));
            Assert.Equal("Sym.pbValue=44", File.ReadAllLines(file)[0]);
        }

        [Fact]
        public void ParamBackupReloadWithoutABackupFileEndsQuietly()
        {
            PBCL_ParamBackupMngt_1 mngt = BackupMngt(Path.Combine(folder, "missing.txt"));

            // Recovery with no backup file still gives xDoneRecover, with no error.
            Assert.True(RunBackup(mngt, () => mngt.xActive));
            mngt.xExecuteRecover = true;

            Assert.True(RunBackup(mngt, () => mngt.xDoneRecover));
            Assert.False(mngt.xError);
        }

        [Fact]
        public void ParamBackupMngtIsActivatedAgain()
        {
            PBCL_ParamBackupMngt_1 mngt = BackupMngt(Path.Combine(folder, "backup.txt"));

            // Dropping xActivate must take xActive down and raising it must bring it back, without
            // a new instance.
            Assert.True(RunBackup(mngt, () => mngt.xActive));
            mngt.xActivate = false;
            Assert.True(RunBackup(mngt, () => !mngt.xActive));
            mngt.xActivate = true;

            Assert.True(RunBackup(mngt, () => mngt.xActive));
        }

        /// <summary>
        /// Runs one cycle of an instance of the library's internal PBCL_SysGetInstanceName_1, declared
        /// as an FB instance of the program under path when path is given
        /// </summary>
        private static string GetInstanceName(string path)
        {
            // The type is internal, so it is found by name in the library's assembly, then
            // created, initialised and run by reflection.
            Type type = typeof(PBCL_SysDataAccess_1).Assembly.GetType("PLCnextBase.SystemFunctions.PBCL_SysGetInstanceName_1");
            object block = Activator.CreateInstance(type);
            if (path != null)
            {
                // The block is registered as an instance at path; the name it returns is that path
                // without its last segment, so Sym.user.getName gives Sym.user.
                PlcVariables.DeclareInstance(path, block);
            }
            type.GetMethod("__Init").Invoke(block, null);
            type.GetMethod("__Process").Invoke(block, null);
            return type.GetField("strInstanceName").GetValue(block).ToString();
        }

        [Fact]
        public void SysGetInstanceNameGivesTheInstanceHoldingIt()
        {
            Assert.Equal("Sym.user", GetInstanceName("Sym.user.getName"));
        }

        [Fact]
        public void SysGetInstanceNameOfAnUndeclaredInstanceIsEmpty()
        {
            // Without a declaration no holding instance is found, and the name is empty.
            Assert.Equal("", GetInstanceName(null));
        }
    }
}
