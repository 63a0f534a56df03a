/*
 * A field marker with no arguments and no data.
 */
using System;

namespace Eclr
{
  [Skip]
  [AttributeUsage(AttributeTargets.Field)]
  public class ReadOnlyAttribute : Attribute
  {
    public ReadOnlyAttribute()
    {
    }
  }
}
