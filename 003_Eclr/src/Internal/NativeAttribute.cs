using System;

namespace Eclr.Internal
{
  /// <summary>
  /// Marks the natives of the System library, as Eclr.NativeAttribute does in this one. Allowed on
  /// the assembly, classes, structs, enums and methods, but not on fields.
  /// </summary>
  [Skip]
  [AttributeUsage(AttributeTargets.Assembly |
                  AttributeTargets.Class |
                  AttributeTargets.Struct |
                  AttributeTargets.Enum |
                  AttributeTargets.Method)]
  public class NativeAttribute : Attribute
  {
    public NativeAttribute()
    {
    }
  }
}
