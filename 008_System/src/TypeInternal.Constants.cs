namespace System {
  /// <summary>
  /// Values of the VM's type info: GetTypeEnum returns the ECMA-335 element type of a type, and
  /// GetTypeInfoFlags carries the wrapper kind in its low bits.
  /// </summary>
  internal static partial class TypeInternal {
      internal static class Enums {
          internal const int CorElementTypeBoolean = 0x02;
          internal const int CorElementTypeChar = 0x03;
          internal const int CorElementTypeI1 = 0x04;
          internal const int CorElementTypeU1 = 0x05;
          internal const int CorElementTypeI2 = 0x06;
          internal const int CorElementTypeU2 = 0x07;
          internal const int CorElementTypeI4 = 0x08;
          internal const int CorElementTypeU4 = 0x09;
          internal const int CorElementTypeI8 = 0x0a;
          internal const int CorElementTypeU8 = 0x0b;
          internal const int CorElementTypeR4 = 0x0c;
          internal const int CorElementTypeR8 = 0x0d;
          internal const int CorElementTypeSzPtr = 0x0f;
      }

      internal static class TypeEnum {
          internal const int Int8 = Enums.CorElementTypeI1;
          internal const int Byte = Enums.CorElementTypeU1;
          internal const int Int16 = Enums.CorElementTypeI2;
          internal const int UInt16 = Enums.CorElementTypeU2;
          internal const int Int32 = Enums.CorElementTypeI4;
          internal const int UInt32 = Enums.CorElementTypeU4;
          internal const int Int64 = Enums.CorElementTypeI8;
          internal const int UInt64 = Enums.CorElementTypeU8;
          internal const int Single = Enums.CorElementTypeR4;
          internal const int Double = Enums.CorElementTypeR8;
      }

      internal static class Flags {
          internal const int WrapperTypeMask = 0x3;
          /// <summary>
          /// A pointer or array type, whose element type GetElementTypeInfo returns.
          /// </summary>
          internal const int WrapperTypePtrArray = 0x1;
      }
  }
}
