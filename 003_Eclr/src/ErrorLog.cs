/*
 * Keeps a bounded in-memory list of error and warning entries and also echoes each message to the
 * log. SetError(string) and SetWarning pass the fixed identifier 0x12, with qualifier 0x8000 or
 * 0x2000, to SetError2. SetError2 writes the log line, builds an ErrorMessage with a microsecond
 * timestamp and appends it under the list lock. The overloads that take numeric fields keep
 * nothing. The readers take the same lock, so a count or an index is consistent within one call
 * but can shift between calls.
 */
using System.Collections.Generic;

namespace Eclr
{
  public static class ErrorLog
  {
    public static unsafe void SetError(ushort errorQualifier, ushort errorIdentifier, ushort uModuleHandle, ushort errorType, void* errorInfo, ushort infoSize)
    {
    }

    public static void SetError(ushort errorQualifier, ushort errorIdentifier, ushort uModuleHandle)
    {
    }

    internal unsafe static void SetError2(ushort errorQualifier, ushort errorIdentifier, ushort uModuleHandle, string message)
    {
      // The message goes to the log output; the list keeps the entry, dropping the oldest one when
      // it is full.
      if (errorQualifier == 0x8000)
        Log.Error("{0}", message);
      else
        Log.Warning("{0}", message);

      ErrorMessage entry = new ErrorMessage();
      entry.SetErrorNumber(errorIdentifier, errorQualifier);
      entry.uErrorTimeStamp = Environment.GetMicroTickCount();
      entry.wErrorModul = uModuleHandle;
      lock (errors)
      {
        // At 100 entries the oldest one is removed before the new one is added, so the count never
        // exceeds 100.
        if (errors.Count == GetMaximumErrorListSize())
          errors.RemoveAt(0);
        errors.Add(entry);
      }
    }

    private static readonly List<ErrorMessage> errors = new List<ErrorMessage>();

    [Managed]
    public static void SetError(string message)
    {
      ErrorLog.SetError2(0x8000, 0x12, Helper.GetHandle(), message);
    }

    [Managed]
    public static void SetWarning(string message)
    {
      ErrorLog.SetError2(0x2000, 0x12, Helper.GetHandle(), message);
    }

    public static void ClearErrorLog()
    {
      lock (errors)
      {
        errors.Clear();
      }
    }

    public static int GetMaximumErrorListSize()
    {
      return 100;
    }

    public static int GetCurrentNumberOfErrors()
    {
      lock (errors)
      {
        return errors.Count;
      }
    }

    public static int GetError(int nErrorNumber, ref ErrorMessage zErrMsg)
    {
      // Entry 0 is the oldest. Returns 0 when the entry exists and -1 otherwise.
      lock (errors)
      {
        if (nErrorNumber < 0 || nErrorNumber >= errors.Count)
          return -1;
        zErrMsg = errors[nErrorNumber];
        return 0;
      }
    }
  }
}
