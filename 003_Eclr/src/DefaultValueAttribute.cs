/*
 * A field marker with no arguments, allowed at most once per field.
 */
using System;

namespace Eclr
{
  [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
  [Managed]
  class DefaultValueAttribute : Attribute
  {
    public DefaultValueAttribute()
    {
    }
  }
}
