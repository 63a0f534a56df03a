/*
 * A marker without arguments for assemblies, types, enums and methods; DataAccessValue and
 * SocketInternal carry it.
 */
using System;

namespace Eclr
{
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
