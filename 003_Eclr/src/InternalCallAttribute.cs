/*
 * A method-only marker with an internal-use name and no arguments.
 */
using System;

namespace Eclr
{
  [Skip]
  [AttributeUsage(AttributeTargets.Method)]
  class InternalCallAttribute : Attribute
  {
    public InternalCallAttribute()
    {
    }
  }
}
