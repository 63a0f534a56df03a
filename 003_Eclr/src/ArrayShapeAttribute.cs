/*
 * A field attribute that records an array's shape as one to eight unsigned lengths, one
 * constructor per rank.
 */
using System;

namespace Eclr
{
  [Skip]
  [AttributeUsage(AttributeTargets.Field)]
  public class ArrayShapeAttribute : Attribute
  {
    /// <summary>
    /// The constructors store nothing, so the lengths exist only as the attribute's constructor
    /// arguments in the field's metadata.
    /// </summary>
    public ArrayShapeAttribute(uint l0) {}
    public ArrayShapeAttribute(uint l0, uint l1) {}
    public ArrayShapeAttribute(uint l0, uint l1, uint l2) {}
    public ArrayShapeAttribute(uint l0, uint l1, uint l2, uint l3) {}
    public ArrayShapeAttribute(uint l0, uint l1, uint l2, uint l3, uint l4) {}
    public ArrayShapeAttribute(uint l0, uint l1, uint l2, uint l3, uint l4, uint l5) {}
    public ArrayShapeAttribute(uint l0, uint l1, uint l2, uint l3, uint l4, uint l5, uint l6) {}
    public ArrayShapeAttribute(uint l0, uint l1, uint l2, uint l3, uint l4, uint l5, uint l6, uint l7) {}
  }
}
