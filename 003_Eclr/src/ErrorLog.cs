namespace Eclr
{
  /// <summary>
  /// Error and warning log entries.
  /// </summary>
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
    }

    [Managed]
    public static void SetError(string message)
    {
      // Errors use qualifier 0x8000 and warnings use 0x2000, both with identifier 0x12 and this
      // module's handle.
      ErrorLog.SetError2(0x8000, 0x12, Helper.GetHandle(), message);
    }

    [Managed]
    public static void SetWarning(string message)
    {
      ErrorLog.SetError2(0x2000, 0x12, Helper.GetHandle(), message);
    }

    public static void ClearErrorLog()
    {
    }

    public static int GetMaximumErrorListSize()
    {
      // The list holds at most 100 entries.
      return 100;
    }

    public static int GetCurrentNumberOfErrors()
    {
      return 0;
    }

    public static int GetError(int nErrorNumber, ref ErrorMessage zErrMsg)
    {
      return 0;
    }
  }
}
