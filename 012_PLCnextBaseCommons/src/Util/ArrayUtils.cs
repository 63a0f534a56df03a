namespace PLCnextBase.Commons.Util
{
	using System;
	using Eclr;
	using Eclr.Pcos;

	/// <summary>
	/// A collection of utility methods to work with Arrays.
	/// </summary>
	public abstract class ArrayUtils
	{
		#region methods

        /// <summary>
        /// Determines if an array with this handle type is of a elementary type.
        /// </summary>
        /// <param name="pTypeHandle">Pointer to the array type</param>
        /// <param name="arrLength">Retrieves the number of elements in the array</param>
        /// <param name="Type">Retrieves the type of elements stored in the array</param>
        /// <returns>true if the array is of a elementary type; otherwise false</returns>
        public static bool IsElementaryArray(UIntPtr pTypeHandle, out int arrLength, out Eclr.TypeCode Type)
        {
            // Outputs are set first so every return path, including the catch, leaves defined
            // values.
            arrLength = 0;
            Type = Eclr.TypeCode.None;

            try
            {
                if (Eclr.Pcos.TypeInfo.IsIecArray(pTypeHandle))
                {
                    UIntPtr pElementType;
                    int dimensions;
                    Eclr.Pcos.TypeInfo.GetIecArrayProperty(pTypeHandle, out pElementType, out arrLength, out dimensions);

                    Type = (Eclr.TypeCode)Eclr.TypeInfo.GetType(pElementType);
                    // Relies on elementary type codes being ordered below Eclr.TypeCode.Type in
                    // the enumeration.
                    return Type < Eclr.TypeCode.Type;
                }
                else
                    return false;
            }
            catch (Exception e)
            {
                // Any failure while reading type info is logged and reported as a non-elementary
                // array.
                Log.Error(e.Message);
                return false;
            }
        }

		#endregion methods
	}
}
