/*
 * A marker without arguments for assemblies, types, methods and fields. It carries the mark
 * itself, as the other marker attributes here do.
 */
using System;

namespace Eclr
{
  [Skip]
  [AttributeUsage(AttributeTargets.Assembly |
                  AttributeTargets.Class |
                  AttributeTargets.Struct |
                  AttributeTargets.Method |
                  AttributeTargets.Field)]
  public class SkipAttribute : Attribute
  {
    public SkipAttribute()
    {
    }
  }
}
