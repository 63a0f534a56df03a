namespace Eclr.ErrorReporting
{
  /// <summary>
  /// Additional diagnostic codes (wAddDiagCode) that go with an AdditionalDiagnosticsCode.
  /// </summary>
  public enum AdditionalDiagnosticsSubCode : ushort
  {
    /// <summary>
    /// A cause not told apart further (0x1000, the bit the file blocks set for unmatched output).
    /// </summary>
    Other = 0x1000
  }
}
