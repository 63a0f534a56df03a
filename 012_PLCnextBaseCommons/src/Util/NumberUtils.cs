namespace PLCnextBase.Commons.Util
{
	/// <summary>
	/// This class represents an encapsulation for all number related functionality
	/// </summary>
	public abstract class NumberUtils
    {
        #region Public methods

        /// <summary>
        /// Checks if the given object is of a floatingpoint type
        /// </summary>
        /// <param name="o">The object to check</param>
        /// <returns>True if the type of the object is floatingpoint, otherwise false</returns>
        public static bool IsFloatingpoint(object o)
        {
            // Only double and float count; decimal is not floating point here.
            return o is double || o is float;
        }

        /// <summary>
        /// Checks if the given object is an integer type
        /// </summary>
        /// <param name="o">The object to check</param>
        /// <returns>True if the type of the object is an integer, otherwise false</returns>
        public static bool IsInteger(object o)
        {
            // Only the eight built-in integer types; char, bool and decimal return false.
            return o is sbyte || o is byte ||
                    o is int || o is uint ||
                    o is short || o is ushort ||
                    o is long || o is ulong;
        }

        /// <summary>
        /// Checks if the given object is a numeric type according
        /// to "https://msdn.microsoft.com/en-us/library/system.double(v=vs.110).aspx"
        /// </summary>
        /// <param name="o">The object to check</param>
        /// <returns>True if the type of the object is numeric, otherwise false</returns>
        public static bool IsNumeric(object o)
        {
            // Boxed decimal and char are neither integer nor floating point, so they return false.
            return IsInteger(o) || IsFloatingpoint(o);
        }
        #endregion
    }
}
