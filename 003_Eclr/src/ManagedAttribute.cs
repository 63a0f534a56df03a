/*
 * A marker without arguments that can go on assemblies, types, members, interfaces and delegates.
 * It carries no data, so only its presence on an element counts.
 */
using System;

namespace Eclr
{
  [Skip]
  [AttributeUsage(AttributeTargets.Assembly |
                  AttributeTargets.Class |
                  AttributeTargets.Struct |
                  AttributeTargets.Enum |
                  AttributeTargets.Constructor |
                  AttributeTargets.Method |
                  AttributeTargets.Property |
                  AttributeTargets.Field |
                  AttributeTargets.Interface |
                  AttributeTargets.Delegate)]
  public class ManagedAttribute : Attribute
  {
    public ManagedAttribute()
    {
    }
  }
}
