namespace PLCnextBase.Commons.Util
{
	using System;
	using System.Iec61131Lib;

	/// <summary>
	/// A collection of utility methods to work with types.
	/// </summary>
	public abstract class AnyUtils
	{
		#region methods

		/// <summary>
		/// Writes a boxed value into the variable behind an ANY. An integer is converted to any
		/// integer or floating point variable it fits into, a floating point number to a REAL or
		/// LREAL, a bool needs a BOOL and a string an IEC STRING, cut to its capacity.
		/// </summary>
		/// <param name="value">boxed value, e.g. an item of a device service</param>
		/// <param name="target">the variable</param>
		/// <returns>false if the value does not fit the type of the variable</returns>
		public static unsafe bool TrySetAny(object value, Any target)
		{
			if (value == null || target.pValue == null)
			{
				return false;
			}

			if (Eclr.Pcos.TypeInfo.IsIecString(target.pRuntimeTypeHandle))
			{
				string text = value as string;
				if (text == null)
				{
					return false;
				}
				((IecStringEx*)target.pValue)->Init(text);
				return true;
			}

			Eclr.TypeCode type = (Eclr.TypeCode)Eclr.TypeInfo.GetType(target.pRuntimeTypeHandle);
			if (type == Eclr.TypeCode.Boolean)
			{
				if (!(value is bool))
				{
					return false;
				}
				*(bool*)target.pValue = (bool)value;
				return true;
			}

			// Floating point numbers go only into REAL and LREAL, so no fraction is lost silently.
			if (!NumberUtils.IsInteger(value) && !(NumberUtils.IsFloatingpoint(value) && (type == Eclr.TypeCode.Single || type == Eclr.TypeCode.Double)))
			{
				return false;
			}

			try
			{
				switch (type)
				{
					case Eclr.TypeCode.SByte:
						*(sbyte*)target.pValue = Convert.ToSByte(value);
						break;
					case Eclr.TypeCode.Byte:
						*(byte*)target.pValue = Convert.ToByte(value);
						break;
					case Eclr.TypeCode.Int16:
						*(short*)target.pValue = Convert.ToInt16(value);
						break;
					case Eclr.TypeCode.UInt16:
						*(ushort*)target.pValue = Convert.ToUInt16(value);
						break;
					case Eclr.TypeCode.Int32:
						*(int*)target.pValue = Convert.ToInt32(value);
						break;
					case Eclr.TypeCode.UInt32:
						*(uint*)target.pValue = Convert.ToUInt32(value);
						break;
					case Eclr.TypeCode.Int64:
						*(long*)target.pValue = Convert.ToInt64(value);
						break;
					case Eclr.TypeCode.UInt64:
						*(ulong*)target.pValue = Convert.ToUInt64(value);
						break;
					case Eclr.TypeCode.Single:
						*(float*)target.pValue = Convert.ToSingle(value);
						break;
					case Eclr.TypeCode.Double:
						*(double*)target.pValue = Convert.ToDouble(value);
						break;
					default:
						return false;
				}
			}
			catch (OverflowException)
			{
				// The value is out of the range of the variable's type.
				return false;
			}
			return true;
		}

		/// <summary>
		/// Reads the variable behind an ANY as a boxed value of its own type: bool, the integer
		/// types, float, double, or string for an IEC STRING.
		/// </summary>
		/// <param name="source">the variable</param>
		/// <param name="value">the boxed value</param>
		/// <returns>false if the variable is of no elementary type</returns>
		public static unsafe bool TryGetAny(Any source, ref object value)
		{
			if (source.pValue == null)
			{
				return false;
			}

			if (Eclr.Pcos.TypeInfo.IsIecString(source.pRuntimeTypeHandle))
			{
				value = ((IecStringEx*)source.pValue)->ToString();
				return true;
			}

			switch ((Eclr.TypeCode)Eclr.TypeInfo.GetType(source.pRuntimeTypeHandle))
			{
				case Eclr.TypeCode.Boolean:
					value = *(bool*)source.pValue;
					break;
				case Eclr.TypeCode.SByte:
					value = *(sbyte*)source.pValue;
					break;
				case Eclr.TypeCode.Byte:
					value = *(byte*)source.pValue;
					break;
				case Eclr.TypeCode.Int16:
					value = *(short*)source.pValue;
					break;
				case Eclr.TypeCode.UInt16:
					value = *(ushort*)source.pValue;
					break;
				case Eclr.TypeCode.Int32:
					value = *(int*)source.pValue;
					break;
				case Eclr.TypeCode.UInt32:
					value = *(uint*)source.pValue;
					break;
				case Eclr.TypeCode.Int64:
					value = *(long*)source.pValue;
					break;
				case Eclr.TypeCode.UInt64:
					value = *(ulong*)source.pValue;
					break;
				case Eclr.TypeCode.Single:
					value = *(float*)source.pValue;
					break;
				case Eclr.TypeCode.Double:
					value = *(double*)source.pValue;
					break;
				default:
					return false;
			}
			return true;
		}

		#endregion methods

		#region constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="AnyUtils"/> class.
		/// </summary>
		protected AnyUtils()
		{
		}

		#endregion constructors
	}
}
