using System;

namespace Iec61131.Engineering.Prototypes.Types
{
    /// <summary>
    /// Marks a class as an IEC function block: an instance keeps its fields between cycles.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class FunctionBlockAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a static class as an IEC function: it has no instance and keeps nothing between calls.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class FunctionAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Struct, AllowMultiple = false)]
    public sealed class StructureAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Enum, AllowMultiple = false)]
    public sealed class EnumerationAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks an explicit-size struct as an IEC STRING holding at most Length characters.
    /// </summary>
    [AttributeUsage(AttributeTargets.Struct, AllowMultiple = false)]
    public sealed class StringAttribute : Attribute
    {
        public StringAttribute(int length)
        {
            Length = length;
        }

        public int Length { get; private set; }
    }

    /// <summary>
    /// Marks an explicit-size struct as an IEC ARRAY of Rank dimensions; each dimension's bounds
    /// come from its own ArrayDimension attribute, the element type from DataType.
    /// </summary>
    [AttributeUsage(AttributeTargets.Struct, AllowMultiple = false)]
    public sealed class ArrayAttribute : Attribute
    {
        public ArrayAttribute(int rank)
        {
            Rank = rank;
        }

        public int Rank { get; private set; }
    }

    /// <summary>
    /// One per dimension, so several may sit on one struct; Dimension counts from 0 and both
    /// bounds are inclusive (0, 0, 35 is 36 elements).
    /// </summary>
    [AttributeUsage(AttributeTargets.Struct, AllowMultiple = true)]
    public sealed class ArrayDimensionAttribute : Attribute
    {
        public ArrayDimensionAttribute(int dimension, int lowerBound, int upperBound)
        {
            Dimension = dimension;
            LowerBound = lowerBound;
            UpperBound = upperBound;
        }

        public int Dimension { get; private set; }
        public int LowerBound { get; private set; }
        public int UpperBound { get; private set; }
    }

    /// <summary>
    /// Chooses how an enumeration's values are serialized; set through the named argument
    /// Attributes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum, AllowMultiple = false)]
    public sealed class EnumTypeSerializationAttribute : Attribute
    {
        public TypeSerializationAttributes Attributes { get; set; }
    }

    public enum TypeSerializationAttributes
    {
        /// <summary>
        /// Not 0, so that an attribute without the named argument does not read as Extended.
        /// </summary>
        Extended = 1,
    }
}
