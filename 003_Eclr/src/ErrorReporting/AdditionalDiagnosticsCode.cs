namespace Eclr.ErrorReporting
{
  /// <summary>
  /// Diagnostic codes (wDiagCode) of the function blocks, in the Error category 0xC000.
  /// </summary>
  public enum AdditionalDiagnosticsCode : ushort
  {
    /// <summary>
    /// A file or directory permission could not be read or set (0xC34A, the code the file
    /// blocks report for "Permission denied").
    /// </summary>
    FilePermissionError = 0xC34A
  }
}
