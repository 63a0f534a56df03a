/*
 * Debug output with an empty two-argument WriteLine, so no path emits anything. The WriteIf
 * overloads test a condition and forward to it, with a null or given category.
 */
using System.Runtime.CompilerServices;

namespace System.Diagnostics
{
	public static class Debug
	{
		[Conditional("DEBUG")]
		public static void WriteLine(string format, string category) { }

		/// <summary>
		/// This overload has no Conditional attribute, so calls to it stay in every build. Its
		/// inner call is kept or dropped by whether DEBUG is defined where this file is compiled.
		/// </summary>
		public static void WriteLine(string s)
		{
			Debug.WriteLine(s, null);
		}

		[Conditional("DEBUG")]
		public static void WriteIf(bool condition, object value)
		{
			// When condition is true, value must be non-null, since ToString is called on it.
			if (condition)
				WriteLine(value.ToString(), null);
		}

		[Conditional("DEBUG")]
		public static void WriteIf(bool condition, string message)
		{
			if(condition)
				WriteLine(message, null);
		}

		[Conditional("DEBUG")]
		public static void WriteIf(bool condition, object value, string category)
		{
			if (condition)
				WriteLine(value.ToString(), category);
		}

		[Conditional("DEBUG")]
		public static void WriteIf(
			bool condition,
			string message,
			string category
			)
		{
			if (condition)
				WriteLine(message, category);
		}

	} // class..
}
