namespace Eclr.Pcos
{
  /// <summary>
  /// The data type of the value handed to PcosDomain.PddWrite.
  /// </summary>
  public enum PddDataType
  {
    BooleanType,
    UsintType,
    SintType,
    IntType,
    UintType,
    DintType,
    UdintType,
    LintType,
    UlintType,
    RealType,
    LrealType,
    VarStringType
  }
}
