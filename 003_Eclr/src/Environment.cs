/*
 * Provides the runtime environment calls on the desktop: a microsecond tick, domain and GC
 * queries, CPU affinity, the image header and an abort flag. The public wrappers pass
 * AppDomainHandle, which the static constructor sets once, to internal overloads. Here those
 * overloads are fixed stubs, so the handle is null, GC capacity is 0, affinity cannot be set and
 * the image header stays zeroed. Cooperative abort works through a static flag: SetAbortRequest
 * raises it, CheckState throws while it is raised, and ResetAbortRequest clears it.
 * CreateException turns numeric runtime error types into exception objects.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;

namespace Eclr
{
  public static class Environment
  {
    public static uint GetMicroTickCount()
    {
      // Ticks count 100 ns, so dividing by 10 gives microseconds. The cast keeps only the low 32
      // bits, so the value wraps about every 71.6 minutes (2^32 µs) and only differences between
      // nearby readings are meaningful.
      return (uint)(DateTime.Now.Ticks / 10);
    }

    public static bool IsThreading()
    {
      return true;
    }

    public static bool IsEclr()
    {
      return false;
    }

    [Managed]
    internal static unsafe void* AppDomainHandle;

    [Managed]
    static unsafe Environment()
    {
      // GetAppDomainHandle returns null here, so every wrapper below passes a null handle.
      AppDomainHandle = GetAppDomainHandle(typeof(Environment));
    }

    internal static unsafe void* GetAppDomainHandle(object obj)
    {
      return null;
    }

    internal static unsafe bool IsPrimaryDomain(void* domainHandle)
    {
      return false;
    }

    internal static unsafe bool IsPrimaryDomain2(void* domainHandle, object o)
    {
      // On the desktop the process that runs the start is the only domain, so it is the primary one.
      return true;
    }

    internal static bool SetCPUAffinity(int threadId, int coreId)
    {
      return false;
    }

    internal static int GetCPUAffinity(int threadId)
    {
      return 0;
    }

    internal static void SetInitialCulture(CultureId cultureId)
    {
    }

    internal static CultureId GetInitialCulture()
    {
      return CultureId.Invariant;
    }

    internal static unsafe uint GCGetCapacity(void* domainHndl)
    {
      return 0;
    }

    internal static unsafe bool IsGcImplicit(void* domainHndl)
    {
      return false;
    }

    internal static unsafe void SetGcImplicit(void* domainHndl, int threshold)
    {
    }

    internal static unsafe void SetGcExplicit(void* domainHndl)
    {
    }

    internal static unsafe void GetImageHeader(void* domainHndl, byte* header)
    {
    }

    internal static unsafe void DisableDownloadChange(void* domainHndl)
    {
    }

    internal static unsafe void EnableDownloadChange(void* domainHndl)
    {
    }

    [Managed]
    public static unsafe uint GCGetCapacity()
    {
      return GCGetCapacity(AppDomainHandle);
    }

    [Managed]
    public static unsafe bool IsGcImplicit()
    {
      return IsGcImplicit(AppDomainHandle);
    }

    [Managed]
    public static unsafe void SetGcImplicit(int threshold)
    {
      SetGcImplicit(AppDomainHandle, threshold);
    }

    [Managed]
    public static unsafe void SetGcExplicit()
    {
      SetGcExplicit(AppDomainHandle);
    }

    /// <summary>
    /// Affinity is keyed by ManagedThreadId, and the internal overload refuses every request here.
    /// </summary>
    [Managed]
    public static bool SetCPUAffinity(Thread thread, int coreId)
    {
      return SetCPUAffinity(thread.ManagedThreadId, coreId);
    }

    [Managed]
    public static int GetCPUAffinity(Thread thread)
    {
      return GetCPUAffinity(thread.ManagedThreadId);
    }

    /// <summary>
    /// The fixed 0x80-byte layout lets GetImageHeader fill the struct as raw bytes; only the fields
    /// at offsets 0, 0x50 and 0x54 are read.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 0x80)]
    [Managed]
    public struct ImageHeader
    {
      [FieldOffset(0x0)]
      uint sign;
      [FieldOffset(0x50)]
      uint metaSign;
      [FieldOffset(0x54)]
      uint codeSign;

      public uint MetaSign
      {
        get
        {
          return metaSign;
        }
      }

      public uint CodeSign
      {
        get
        {
          return codeSign;
        }
      }

      public bool IsValid
      {
        get
        {
          // The four characters are packed little-endian, so the check passes when the first four
          // header bytes are 'R', 'L', 'C', 'E' in that order on a little-endian machine.
          return (sign == ('R' + ('L' << 8) + ('C' << 16) + ('E' << 24)));
        }
      }

      public string Name
      {
        get
        {
          // Comes from the current .NET AppDomain, not from the header bytes.
          return System.AppDomain.CurrentDomain.FriendlyName;
        }
      }
    }

    [Managed]
    public static unsafe void GetImageHeader(out ImageHeader head)
    {
      // Zeroed first, so with the empty native fill here every field is 0 and IsValid is false.
      head = default(ImageHeader);
      fixed (ImageHeader* pHead = &head)
      {
        GetImageHeader(AppDomainHandle, (byte*)pHead);
      }
    }

    [Managed]
    public static unsafe nuint GetCurrentDomainHandle()
    {
      // This is zero here, because AppDomainHandle is null.
      nuint handle = new UIntPtr(AppDomainHandle);
      return handle;
    }

    [Managed]
    public static unsafe bool IsPrimaryDomain(object o)
    {
      return IsPrimaryDomain2(AppDomainHandle, o);
    }

    [Managed]
    public static unsafe void EnableDownloadChange()
    {
      EnableDownloadChange(AppDomainHandle);
    }

    [Managed]
    public static unsafe void DisableDownloadChange()
    {
      DisableDownloadChange(AppDomainHandle);
    }

    [Managed]
    private static bool abortRequest;

    [Managed]
    [Export]
    internal static object CreateException(int exceptionType, int exceptionCode)
    {
      // Maps the runtime's error type numbers to exception objects. The numbers 1, 2, 3, 6 and 20
      // have their own types, and every other number, including 0, gives a plain SystemException.
      // The exception is returned, not thrown.
      Exception ex = null;
      if (exceptionType == 1)
        ex = new OutOfMemoryException();
      else if (exceptionType == 2)
        ex = new DivideByZeroException();
      else if (exceptionType == 3)
        ex = new IndexOutOfRangeException();
      else if (exceptionType == 6)
        ex = new NullReferenceException();
      else if (exceptionType == 20)
        ex = new OverflowException();
      else
        ex = new SystemException();
      return ex;
    }

    [Managed]
    public static void CheckState()
    {
      // The flag stays raised after the throw, so every later CheckState throws again until
      // ResetAbortRequest.
      if (Environment.abortRequest)
        ThrowThreadInterruptedException();
    }

    [Export]
    [Managed]
    public static void SetAbortRequest()
    {
      Environment.abortRequest = true;
    }

    [Export]
    [Managed]
    public static void ResetAbortRequest()
    {
      Environment.abortRequest = false;
    }

    [Managed]
    internal static void ThrowThreadInterruptedException()
    {
      throw new ThreadInterruptedException();
    }

    [Managed]
    internal static void ThrowArgumentNullException()
    {
      throw new ArgumentNullException();
    }
  }
}
