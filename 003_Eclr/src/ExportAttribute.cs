/*
 * A marker for constructors and methods that carries no data.
 */
using System;

namespace Eclr
{
  [Skip]
  [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method)]
  public class ExportAttribute : Attribute
  {
    public ExportAttribute() {}
  }
}
