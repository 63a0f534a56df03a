namespace Eclr
{
  /// <summary>
  /// Type codes returned by TypeInfo.GetType and GetTypeCode. The elementary codes are the CLI
  /// element types; several names stand for the same code, since callers use different
  /// vocabularies. Type and iecSTRUCT lie above every elementary code, so "code &lt; Type" and
  /// "code &lt; iecSTRUCT" test for an elementary type.
  /// </summary>
  public enum TypeCode : ushort
  {
    Empty = 0,
    None = 0,
    Boolean = 2,
    Char = 3,
    SByte = 4,
    Int8 = 4,
    TYPE_INT8 = 4,
    Byte = 5,
    UInt8 = 5,
    TYPE_UINT8 = 5,
    Int16 = 6,
    TYPE_INT16 = 6,
    UInt16 = 7,
    TYPE_UINT16 = 7,
    Int32 = 8,
    TYPE_INT32 = 8,
    UInt32 = 9,
    TYPE_UINT32 = 9,
    Int64 = 10,
    TYPE_INT64 = 10,
    UInt64 = 11,
    TYPE_UINT64 = 11,
    Single = 12,
    Double = 13,
    /// <summary>An IEC string: a value type that is no IEC structure (code 17, as ValueType).</summary>
    String = 17,
    Ptr = 15,
    /// <summary>A value type that is no IEC structure, such as an IEC string.</summary>
    ValueType = 17,
    ClassType = 18,
    Object = 28,
    Time = 29,
    LTime = 30,
    LTOD = 31,
    Type = 32,
    iecSTRUCT = 33
  }
}
