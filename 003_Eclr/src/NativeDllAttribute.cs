/*
 * An assembly-level marker that takes a path string; the constructor keeps nothing.
 */
using System;

namespace Eclr
{
  [Skip]
  [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
  public sealed class NativeDllAttribute : Attribute
  {
    public NativeDllAttribute(string path) { }
  }
}
