using System.Globalization;

namespace System
{
	public partial struct Int32
	{
		public int CompareTo(object value)
		{
			// Null orders first; any other type than int throws.
			if (value == null)
			{
				return 1;
			}
			if (!(value is int))
			{
				AppDomain.ThrowArgumentException();
			}
			int other = (int)value;
			return m_value < other ? -1 : (m_value > other ? 1 : 0);
		}
		/// <summary>
		/// Formatting is done by the VM's number formatter.
		/// </summary>
		public string ToString(string format, IFormatProvider provider)
		{
			// The value is widened to long; sizeof(int), 4, is passed with it as the original
			// width.
			return NumberFormatter.FormatInt64(m_value, sizeof(int), format, NumberFormatInfo.GetInstance(provider));
		}
		// The conversions are checked: a value outside the target range throws OverflowException.
		byte IConvertible.ToByte(IFormatProvider provider)
		{
			return checked((byte)m_value);
		}
		char IConvertible.ToChar(IFormatProvider provider)
		{
			// Values such as -1 or 65536 throw.
			return checked((char)m_value);
		}
		double IConvertible.ToDouble(IFormatProvider provider)
		{
			return m_value;
		}
		short IConvertible.ToInt16(IFormatProvider provider)
		{
			// Values such as 32768 or -32769 throw.
			return checked((short)m_value);
		}
		int IConvertible.ToInt32(IFormatProvider provider)
		{
			return m_value;
		}
		long IConvertible.ToInt64(IFormatProvider provider)
		{
			return checked((long)m_value);
		}
		sbyte IConvertible.ToSByte(IFormatProvider provider)
		{
			return checked((sbyte)m_value);
		}
		float IConvertible.ToSingle(IFormatProvider provider)
		{
			// This is unchecked and can round: 16777217 becomes 16777216f without an exception.
			return m_value;
		}
		ushort IConvertible.ToUInt16(IFormatProvider provider)
		{
			return checked((ushort)m_value);
		}
		uint IConvertible.ToUInt32(IFormatProvider provider)
		{
			// Any negative value throws, e.g. -1.
			return checked((uint)m_value);
		}
		ulong IConvertible.ToUInt64(IFormatProvider provider)
		{
			return checked((ulong)m_value);
		}
	}
}
