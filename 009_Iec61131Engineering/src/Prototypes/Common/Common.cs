using System;

namespace Iec61131.Engineering.Prototypes.Common
{
    /// <summary>
    /// Names the IEC data type behind a C# declaration (BOOL, STRING, ANY, a user type ...): on a
    /// variable or parameter its type, on an array struct its element type, on an enumeration its
    /// base type, on a function its result type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Class
        | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method, AllowMultiple = false)]
    public sealed class DataTypeAttribute : Attribute
    {
        public DataTypeAttribute(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The enum form gives the same Name as the string form, "UINT" for DataTypeType.UINT.
        /// </summary>
        public DataTypeAttribute(DataTypeType type) : this(type.ToString()) { }

        public string Name { get; private set; }
    }

    public enum DataTypeType
    {
        UINT,
        DINT,
    }
}
