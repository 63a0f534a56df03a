/*
 * Supplies the low-level helpers the runtime calls: byte-wise copy, move, fill and clear over raw
 * pointers, a date-time formatter, and throw helpers. Most conversion, comparison and handle
 * functions are fixed stubs that return 0, null, true or false without reading their arguments.
 * ImageFileExist narrows the file name to one byte per character and passes it to a private check
 * that returns false.
 */
using System;

namespace Eclr
{
  static public class Helper
  {
    [Managed]
    internal static void ThrowInvalidCastException()
    {
      throw new InvalidCastException();
    }

    [Managed]
    internal static void ThrowNullReferenceException()
    {
      throw new NullReferenceException();
    }

    private static object isinst(object o, nuint type)
    {
      return null;
    }

    /// <summary>
    /// Copies size bytes forward, one at a time; a size of 0 copies nothing.
    /// </summary>
    public static unsafe void Copy(void* dst, void* src, uint size)
    {
      byte* pDst = (byte*)dst;
      byte* pSrc = (byte*)src;
      for (uint i = 0; i < size; ++i)
      {
        *pDst++ = *pSrc++;
      }
    }

    public static unsafe void Move(void* dst, void* src, uint size)
    {
      // Copies backward when dst is past src, so overlapping regions keep the source bytes; any
      // other case goes forward through Copy.
      if (dst > src)
      {
        // Starts one byte past each end. With dst = src + 1 and size 3, source bytes 2, 1 and 0
        // are copied in that order, so each is read before it is overwritten.
        byte* pDst = (byte*)dst + size;
        byte* pSrc = (byte*)src + size;
        for (uint i = 0; i < size; ++i)
        {
          *--pDst = *--pSrc;
        }
      }
      else
      {
        Copy(dst, src, size);
      }
    }

    /// <summary>
    /// Stores only the low byte of val, so 0x1FF fills with 0xFF.
    /// </summary>
    public static unsafe void Memset(void* dst, int val, uint size)
    {
      byte* pDst = (byte*)dst;
      for (uint i = 0; i < size; ++i)
      {
        *pDst++ = (byte)val;
      }
    }

    public static unsafe int Memcmp(void* p1, void* p2, uint size)
    {
      return 0;
    }

    public static unsafe void Clear(void* dst, nuint size)
    {
      byte* pDst = (byte*)dst;
      // The size is narrowed to uint, so only its low 32 bits count.
      for (uint i = 0; i < (uint)size; ++i)
      {
        *pDst++ = 0;
      }
    }

    public static bool StackAvailable(int size)
    {
      return true;
    }

    public static ushort GetType(nuint rthndl)
    {
      return 0;
    }

    public unsafe static void printf(byte* buffer)
    {
    }

    public unsafe static void ItoS(byte* buffer, byte* format, int value)
    {
    }

    public unsafe static void ItoS(byte* buffer, byte* format, long value)
    {
    }

    public unsafe static void ItoS(byte* buffer, byte* format, int value, ushort type)
    {
    }

    public unsafe static void ItoS(byte* buffer, byte* format, long value, ushort type)
    {
    }

    public unsafe static void FtoS(byte* buffer, byte* format, float value)
    {
    }

    public unsafe static void DtoS(byte* buffer, byte* format, double value)
    {
    }

    public unsafe static int StoI(byte* buffer, byte* format)
    {
      return 0;
    }

    public unsafe static float StoF(byte* buffer, byte* format)
    {
      return 0;
    }

    public unsafe static double StoD(byte* buffer, byte* format)
    {
      return 0;
    }

    public unsafe static float StoF2(byte* buffer, bool* bConversionPerformed)
    {
      return 0;
    }

    public unsafe static double StoD2(byte* buffer, bool* bConversionPerformed)
    {
      return 0;
    }

    public unsafe static byte* StrStr(byte* buffer, byte* search)
    {
      return null;
    }

    public static bool IsLittleEndian()
    {
      return true;
    }

    public unsafe static int StrCmp(byte* string1, byte* string2)
    {
      return 0;
    }

    [Managed]
    public static void DTNow(ref DateTime dateTime)
    {
      dateTime = DateTime.Now;
    }

    [Managed]
    public unsafe static void DTtoS(byte* buffer, byte* format, ref DateTime dateTime)
    {
      // Only the "DT#" prefix of format is checked; the rest of format is ignored and the layout
      // below is fixed.
      if(format[0]=='D' && format[1]=='T' && format[2]=='#')
      {
        *buffer++=(byte)'D';
        *buffer++=(byte)'T';
        *buffer++=(byte)'#';
      }
      // Writes YYYY-MM-DD-hh:mm:ss.mmm, which is 23 bytes, or 26 with the prefix. No zero
      // terminator follows, so the caller's buffer needs that room and the caller must end the
      // text itself.
      buffer+=DTtoS_itoa(buffer, dateTime.Year, 4);
      *buffer++=(byte)'-';
      buffer+=DTtoS_itoa(buffer, dateTime.Month, 2);
      *buffer++=(byte)'-';
      buffer+=DTtoS_itoa(buffer, dateTime.Day, 2);
      *buffer++=(byte)'-';
      
      buffer+=DTtoS_itoa(buffer, dateTime.Hour, 2);
      *buffer++=(byte)':';
      buffer+=DTtoS_itoa(buffer, dateTime.Minute, 2);
      *buffer++=(byte)':';
      buffer+=DTtoS_itoa(buffer, dateTime.Second, 2);
      *buffer++=(byte)'.';
      buffer+=DTtoS_itoa(buffer, dateTime.Millisecond, 3);
    }

    [Managed]
    unsafe static int DTtoS_itoa(byte* buffer, int val, int ndigits)
    {
      byte* base_buf = buffer;
      
      // Splits off the four lowest decimal digits and writes only the last ndigits of them, so
      // 12345 with 4 gives "2345" and 7 with 2 gives "07".
      int mod0 = val%10; val /= 10;
      int mod1 = val%10; val /= 10;
      int mod2 = val%10; val /= 10;
      int mod3 = val%10;
      
      if (ndigits==4)
      {
        *base_buf++ = (byte)('0'+mod3);
      }
      if (ndigits>=3)
      {
        *base_buf++ = (byte)('0'+mod2);
      }
      *base_buf++ = (byte)('0'+mod1);
      *base_buf++ = (byte)('0'+mod0);
      
      // Returns ndigits so that the caller can move its pointer past the digits.
      return ndigits;
    }

    public static ushort GetHandle()
    {
      return 0;
    }

    public static bool IsEnum(nuint rthndl)
    {
      return false;
    }

    public static ushort GetEnumUnderlyingType(nuint rthndl)
    {
      return 0;
    }

    public static int GetStackConsumption(int threadId)
    {
      return 0;
    }

    internal static void CheckState()
    {
    }

    public static ulong GetHandleFromObject(object obj)
    {
      return 0UL;
    }

    public static object GetObjectFromHandle(ulong objHandle)
    {
      return null;
    }

    [Managed]
    public static unsafe bool ImageFileExist(string fileName)
    {
      // One byte per character, keeping the low byte, plus the zero terminator that the array
      // already holds in its last slot.
      byte[] fileNameUtf8 = new byte[fileName.Length + 1];
      for (int i = 0; i < fileName.Length; ++i)
      {
        fileNameUtf8[i] = (byte)fileName[i];
      }

      fixed (byte* pFileName = fileNameUtf8)
      {
        return ImageFileExist(Environment.AppDomainHandle, pFileName);
      }
    }

    private unsafe static bool ImageFileExist(void* appDomain, byte* fileName)
    {
      return false;
    }
  }
}
