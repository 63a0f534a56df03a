/*
 * Checks the PLCnextBase.Commons helpers with fixed inputs and expected outputs: edge detection,
 * IEC number and time parsing, IEC type names, IPv4 and MAC conversion, date parsing, path
 * joining, raw memory, 64-bit pointers and elementary IEC array recognition. The tests share no
 * state. The one declared type is the array struct that the last test passes to ArrayUtils through
 * its runtime type handle.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Types;
using PLCnextBase.Commons.Signal;
using PLCnextBase.Commons.Util;
using Xunit;
using IecConvert = PLCnextBase.Commons.Iec61131.Convert;
using IecTypeCode = PLCnextBase.Commons.Iec61131.TypeCode;
using IecTypeInfo = PLCnextBase.Commons.Iec61131.TypeInfo;

namespace Tests
{
    public class CommonsTests
    {
        /// <summary>
        /// IEC ARRAY[0..3] OF BYTE, declared like the generated array types
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 4)]
        [Array(1)]
        [ArrayDimension(0, 0, 3)]
        [DataType("BYTE")]
        public struct TEST_ARR_BYTE_0_3
        {
            /// <summary>
            /// The byte at offset 0 only marks where element 0 lies. The struct's 4-byte size holds
            /// all four elements, 0..3.
            /// </summary>
            [FieldOffset(0)]
            public byte Anchor;
        }

        [Fact]
        public void EdgeTriggerRaisesRisingAndFalling()
        {
            List<string> edges = new List<string>();
            EdgeTrigger trigger = new EdgeTrigger();
            trigger.Rising += (sender, e) => edges.Add("rising");
            trigger.Falling += (sender, e) => edges.Add("falling");
            // Only changes of Value raise events. The first true raises Rising, the repeated true
            // raises nothing, and false raises Falling, which gives the two-entry list.
            trigger.Value = true;
            trigger.Value = true;
            trigger.Value = false;
            Assert.Equal(new[] { "rising", "falling" }, edges);
        }

        [Fact]
        public void ConvertParsesNumbersAndTime()
        {
            int dint;
            long lint;
            int time;
            Assert.True(IecConvert.TryParse("-42", out dint));
            Assert.Equal(-42, dint);
            Assert.True(IecConvert.TryParse("9000000000", out lint));
            Assert.Equal(9000000000L, lint);
            // As LTIME the text counts nanoseconds. 1 h 2 min 3 s is 3723 s, or 3723000000000 ns,
            // and .0000015 s adds 1500 ns, giving 3723000001500.
            Assert.True(IecConvert.TryParse("1:02:03.0000015", out lint, IecTypeCode.LTIME));
            Assert.Equal(3723000001500L, lint);
            // As TIME the same form counts milliseconds: 3723 s and .5 s give 3723500.
            Assert.True(IecConvert.TryParse("1:02:03.5", out time, IecTypeCode.TIME));
            Assert.Equal(3723500, time);
        }

        [Fact]
        public void TypeInfoMapsIecNames()
        {
            IecTypeCode code;
            Assert.Equal(IecTypeCode.TIME_OF_DAY, IecTypeInfo.GetDataType("TOD"));
            // Each name gives the code of its own size, a bit string that of the unsigned integer
            Assert.Equal(new[] { "INT", "UINT", "UINT", "SINT" }, Array.ConvertAll(new[] { "INT", "UINT", "WORD", "SINT" }, name => IecTypeInfo.GetDataType(name).ToString()));
            // Lowercase "dint" is not found, so the names must match in case.
            Assert.False(IecTypeInfo.TryGetDataType("dint", out code));
        }

        [Fact]
        public void NetworkUtilsConvertsAndValidates()
        {
            // Each octet is one byte, with the first one most significant: 192, 168, 1, 10 become
            // C0 A8 01 0A.
            Assert.Equal(0xC0A8010Au, NetworkUtils.IPv4ToUint32("192.168.1.10"));
            Assert.Equal("192.168.1.10", NetworkUtils.Uint32ToIPv4(0xC0A8010A));
            // The six MAC bytes fill the low 48 bits in the same order. The reverse writes
            // uppercase hex pairs joined by colons.
            Assert.Equal(0x0011223344FFUL, NetworkUtils.MacToUint64("00:11:22:33:44:FF"));
            Assert.Equal("00:11:22:33:44:FF", NetworkUtils.Uint64ToMac(0x0011223344FF));
            Assert.True(NetworkUtils.IsValidIPv4SubnetMask("255.255.255.0"));
            Assert.True(NetworkUtils.IsValidIPv4SubnetMask("255.255.255.255"));
            Assert.False(NetworkUtils.IsValidIPv4SubnetMask("255.0.255.0"));
            Assert.True(NetworkUtils.IsValidIPv4Address("192.168.1.10"));
            Assert.False(NetworkUtils.IsValidIPv4Address("10"));
            Assert.False(NetworkUtils.IsValidIPv4Address("::1"));
        }

        [Fact]
        public void DateTimeUtilsParses24HourTime()
        {
            DateTime result;
            Assert.True(DateTimeUtils.TryParseDateTime("1997-07-16 19:20:30.45", out result));
            Assert.Equal(new DateTime(1997, 7, 16, 19, 20, 30, 450), result);
            Assert.True(DateTimeUtils.TryParseDateTime("1997-07-16 19:20:30", out result));
            Assert.Equal(new DateTime(1997, 7, 16, 19, 20, 30), result);
            Assert.True(DateTimeUtils.TryParseDateTime("13:14:15", out result));
            Assert.Equal(new TimeSpan(13, 14, 15), result.TimeOfDay);
        }

        [Fact]
        public void FileSystemUtilsCombinesAndValidates()
        {
            Assert.Equal("a/b/c", FileSystemUtils.PathCombine("a", "b\\", "c"));
            Assert.Equal("/x/y", FileSystemUtils.PathCombine(true, "a", "//x//", "y"));
            Assert.True(FileSystemUtils.PathIsValid("a"));
            Assert.False(FileSystemUtils.PathIsValid(""));
        }

        [Fact]
        public unsafe void MemoryUtilsCopiesComparesAndSets()
        {
            byte[] source = { 1, 2, 3, 4 };
            byte[] target = new byte[4];
            fixed (byte* s = source, t = target)
            {
                MemoryUtils.Memcpy(t, s, 4);
                Assert.Equal(0, MemoryUtils.Memcmp(t, s, 4));
                // After Memset the target reads 9,9,3,4 against 1,2,3,4. The first difference, 9
                // over 1, gives exactly 1, not the difference 8.
                MemoryUtils.Memset(t, 9, 2);
                Assert.Equal(1, MemoryUtils.Memcmp(t, s, 4));
            }
            Assert.Equal(new byte[] { 9, 9, 3, 4 }, target);
        }

        [Fact]
        public void PointerUtilsKeeps64BitPointers()
        {
            // The pointers lie above 4 GiB, so any loss of the upper 32 bits would show. Adding 4
            // keeps 0x1_0000_0014, and the distance to 0x1_0000_0000 is 0x10.
            UIntPtr pointer = new UIntPtr(0x1_0000_0010UL);
            Assert.Equal(new UIntPtr(0x1_0000_0014UL), PointerUtils.Add(pointer, 4u));
            Assert.Equal(new IntPtr(0x1_0000_0014L), PointerUtils.Add(new IntPtr(0x1_0000_0010L), 4u));
            Assert.Equal(0x10UL, PointerUtils.Substract(pointer, new UIntPtr(0x1_0000_0000UL)));
        }

        [Fact]
        public void ArrayUtilsRecognizesElementaryIecArray()
        {
            int length;
            Eclr.TypeCode type;
            // Length 4 matches the 0..3 dimension and the 4-byte size, and Byte matches the BYTE
            // data type declared on the struct.
            Assert.True(ArrayUtils.IsElementaryArray(Eclr.TypeInfo.GetHandleFromType(typeof(TEST_ARR_BYTE_0_3)), out length, out type));
            Assert.Equal(4, length);
            Assert.Equal(Eclr.TypeCode.Byte, type);
        }
    }
}
