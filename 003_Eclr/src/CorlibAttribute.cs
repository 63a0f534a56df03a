/*
 * An assembly marker whose internal constructor means only code that can see it can apply the
 * attribute.
 */
using System;

namespace Eclr
{
  [Skip]
  [AttributeUsage(AttributeTargets.Assembly)]
  class CorlibAttribute : Attribute
  {
    internal CorlibAttribute()
    {
    }
  }
}
