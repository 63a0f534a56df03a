/*
 * Tests reading and writing PLC variables that the runtime lays out in memory. TestVariables
 * declares the global struct and the per-task program structs once through PlcVariables.Declare,
 * then keeps a typed pointer to the task root. The variable tests write through a path-based
 * DataAccessValue, PddWrite or type metadata and check raw memory through that pointer, or they
 * write memory and resolve it back to a symbol with PddGetSym. ResourceTests checks that queued
 * start events run once and that a download change moves the counter.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using Eclr;
using Eclr.Pcos;
using Iec61131.Engineering.Prototypes.Types;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The PLC variables of the whole test run, declared once as the runtime declares them: each
    /// test class has its own program under the task root
    /// </summary>
    internal static unsafe class TestVariables
    {
        /// <summary>
        /// Each field name here is the first element of a path, so "Main.arr[2]" starts at the Main
        /// field.
        /// </summary>
        internal struct Tasks
        {
            public VariableAccessTests.Prog Main;
            public SymbolAccessTests.Prog Sym;
        }

#pragma warning disable CS0649
        internal struct Globals
        {
            public int gCount;
        }
#pragma warning restore CS0649

        internal static readonly Tasks* Root;

        static TestVariables()
        {
            // Declare must run before ProgramTaskRoot is read, so the root points at memory laid
            // out for these types.
            PlcVariables.Declare(typeof(Globals), typeof(Tasks));
            Root = (Tasks*)PlcVariables.ProgramTaskRoot;
        }
    }

    public unsafe class VariableAccessTests
    {
        // The variables are written through their addresses, which the compiler does not see.
#pragma warning disable CS0649
        [Structure]
        internal struct Point
        {
            public bool xValid;
            public short iX;
            public int diY;
        }

        /// <summary>
        /// Size 12 holds three 4-byte DINTs, and only the first is named. Path index 2 is element 1
        /// at byte offset 4, so valid indices here are 1 to 3 and index 4 is rejected.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 12)]
        [Array(1)]
        [ArrayDimension(0, 1, 3)]
        internal struct ArrDint
        {
            [FieldOffset(0)]
            public int first;
        }

        /// <summary>
        /// The two length shorts come first and the characters follow at offset 4, the same layout
        /// the symbol buffer below uses.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 26)]
        [String(20)]
        internal struct Str20
        {
            [FieldOffset(0)]
            public short maximumLength;
            [FieldOffset(2)]
            public short currentLength;
        }

        internal struct Prog
        {
            public Point pt;
            public ArrDint arr;
            public Str20 name;
        }
#pragma warning restore CS0649

        /// <summary>
        /// Each test reaches its own program through this pointer as tasks-&gt;Main.
        /// </summary>
        private static readonly TestVariables.Tasks* tasks;

        static VariableAccessTests()
        {
            tasks = TestVariables.Root;
        }

        [Fact]
        public void DataAccessValueReadsAndWritesByPath()
        {
            DataAccessValue root = new DataAccessValue(Resource.GetProgramTaskRootType().FullName);
            DataAccessValue element = new DataAccessValue("Main.arr[2]", root);

            Assert.True(element.SetValueInt32(42));
            // Path index 2 lands on the second DINT, so the check indexes the first field's
            // address by 1.
            Assert.Equal(42, (&tasks->Main.arr.first)[1]);
            Assert.Equal(42, element.GetValue());
            // The element is a DINT, so a double write is refused rather than converted.
            Assert.False(element.SetValueDouble(1.5));
            // Globals resolve against the global root type, not the task root.
            Assert.True(new DataAccessValue("gCount", new DataAccessValue(Resource.GetGlobalRootType().FullName)).SetValue(7));
            Assert.False(new DataAccessValue("Main.arr[4]", root).IsValid());
        }

        [Fact]
        public void TypeAndFieldInfoDescribeAnIecStruct()
        {
            nuint point = Eclr.TypeInfo.GetHandleFromType(typeof(Point));
            nuint iX = Eclr.TypeInfo.GetField(point, "iX");
            List<int> offsets = new List<int>();
            for (int i = 0; i < Eclr.TypeInfo.GetFieldAmount(point); i++)
            {
                offsets.Add(Eclr.FieldInfo.GetOffset(Eclr.TypeInfo.GetFieldInfo(point, i)));
            }

            // The BOOL sits at 0 and the INT aligns to 2, which puts the DINT at 4.
            Assert.Equal(new[] { 0, 2, 4 }, offsets);
            // A lookup by name and a lookup by index 1 give the same field handle.
            Assert.Equal(iX, Eclr.TypeInfo.GetFieldInfo(point, 1));
            Assert.Equal("iX", Marshal.PtrToStringUTF8((IntPtr)Eclr.FieldInfo.GetName(iX)));
            Assert.Equal((ushort)Eclr.TypeCode.Int16, Eclr.TypeInfo.GetTypeCode(Eclr.FieldInfo.GetTypeInfo(iX)));
            // An unknown field name yields a zero handle instead of throwing.
            Assert.Equal((nuint)0, Eclr.TypeInfo.GetField(point, "missing"));
        }

        [Fact]
        public void PddWriteAndPddGetSymRoundTrip()
        {
            // PddWrite reads a terminated byte string, so each name carries a trailing zero byte.
            byte[] name = Encoding.UTF8.GetBytes("Main.pt.diY\0");
            byte[] unknown = Encoding.UTF8.GetBytes("Main.pt.none\0");
            int value = 5;
            fixed (byte* pName = name, pUnknown = unknown)
            {
                // Return codes seen here: 0 on success, 3 when the declared type differs from
                // DINT, and 1 for an unknown symbol. None of these calls leaves any value but 5 in
                // diY.
                Assert.Equal(0, PcosDomain.PddWrite(pName, &value, sizeof(int), (ushort)PddDataType.DintType));
                Assert.Equal(3, PcosDomain.PddWrite(pName, &value, sizeof(int), (ushort)PddDataType.RealType));
                Assert.Equal(1, PcosDomain.PddWrite(pUnknown, &value, sizeof(int), (ushort)PddDataType.DintType));
            }
            Assert.Equal(5, tasks->Main.pt.diY);

            // Four bytes hold the maximum and current lengths, followed by 40 characters and one
            // spare byte. The maximum is set to 40 before the call.
            byte* symbol = stackalloc byte[4 + 40 + 1];
            *(short*)symbol = 40;
            nuint dint = Eclr.TypeInfo.GetHandleFromType(typeof(int));
            Assert.True(PcosDomain.PddGetSym(&tasks->Main.pt.diY, dint, symbol));
            Assert.Equal("Main.pt.diY", Encoding.UTF8.GetString(symbol + 4, *(short*)(symbol + 2)));
            // Two DINTs past the first element is the third, which the lower bound of 1 names as
            // index 3.
            Assert.True(PcosDomain.PddGetSym(&tasks->Main.arr.first + 2, dint, symbol));
            Assert.Equal("Main.arr[3]", Encoding.UTF8.GetString(symbol + 4, *(short*)(symbol + 2)));
        }
    }

    /// <summary>
    /// The resource's start events, in the collection that runs 011's start-up, so that no other
    /// test runs the queued start events at the same time
    /// </summary>
    [Collection("RemoteServices")]
    public class ResourceTests
    {
        /// <summary>
        /// The second RunStartEvents adds nothing, so each event runs once and in the order it was
        /// added.
        /// </summary>
        [Fact]
        public void ResourceRunsStartEventsOnceAndCountsDownloadChanges()
        {
            List<string> ran = new List<string>();
            Resource.AddStartEvent(() => ran.Add("first"));
            Resource.AddStartEvent(() => ran.Add("second"));
            int counter = Resource.GetDCGCounter();

            Resource.RunStartEvents();
            Resource.RunStartEvents();
            Resource.ChangeDownload();

            Assert.Equal(new[] { "first", "second" }, ran);
            Assert.NotEqual(counter, Resource.GetDCGCounter());
        }
    }
}
