/*
 * An assembly-level marker that takes a file name; the constructor keeps nothing.
 */
using System;

namespace Eclr
{
  [Skip]
  [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
  public sealed class NativeDllFileNameAttribute : Attribute
  {
    public NativeDllFileNameAttribute(string name) { }
  }
}
