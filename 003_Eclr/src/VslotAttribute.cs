/*
 * A method marker whose internal constructor takes a slot number and keeps nothing.
 */
using System;

namespace Eclr
{
  [Skip]
  [AttributeUsage(AttributeTargets.Method)]
  class VslotAttribute : Attribute
  {
    internal VslotAttribute(int vslot)
    {
    }
  }
}
