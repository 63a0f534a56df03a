/*
 * Provides the constants E and PI along with Min, Max and Abs overloads built from plain
 * comparisons, and a Round that sends exact halves to the even neighbour. Round works by adding or
 * subtracting 0.5 and truncating through a long cast. Mul10 and Div10 are internal helpers that
 * scale a double by ten in either direction.
 */
using Eclr.Internal;
namespace System
{
	[Native]
	public static class Math
	{
		[Managed]
		public const double E = 2.718281828459045;

		[Managed]
		public const double PI = 3.141592653589793;

		public static double Sin(double a)
		{
			return 0;
		}

		public static double Cos(double a)
		{
			return 0;
		}

		public static double Tan(double a)
		{
			return 0;
		}

		public static double Asin(double a)
		{
			return 0;
		}
		
		public static double Acos(double a)
		{
			return 0;
		}

		public static double Atan(double a)
		{
			return 0;
		}

		public static double Exp(double a)
		{
			return 0;
		}

		public static double Log(double a)
		{
			return 0;
		}

		public static double Log10(double a)
		{
			return 0;
		}

		public static double Sqrt(double a)
		{
			return 0;
		}

		public static double Pow(double a, double b) 
		{
			return 0;
		}

		/// <summary>
		/// When either argument is NaN the &lt; test is false, so the second argument is returned.
		/// </summary>
		[Managed]
		public static double Min(double val1, double val2)
		{
			return (val1 < val2 ? val1 : val2);
		}

		[Managed]
		public static float Min(float val1, float val2)
		{
			return (val1 < val2 ? val1 : val2);
		}

		[Managed]
		public static long Min(long val1, long val2)
		{
			return (val1 < val2 ? val1 : val2);
		}

		[Managed]
		public static ulong Min(ulong val1, ulong val2)
		{
			return (val1 < val2 ? val1 : val2);
		}

		[Managed]
		public static int Min(int val1, int val2)
		{
			return (val1 <= val2 ? val1 : val2);
		}

		[Managed]
		public static int Max(int val1, int val2)
		{
			return (val1 >= val2 ? val1 : val2);
		}

		[Managed]
		public static double Max(double val1, double val2)
		{
			return (val1 > val2 ? val1 : val2);
		}

		[Managed]
		public static float Max(float val1, float val2)
		{
			return (val1 > val2 ? val1 : val2);
		}

		[Managed]
		public static long Max(long val1, long val2)
		{
			return (val1 > val2 ? val1 : val2);
		}

		[Managed]
		public static ulong Max(ulong val1, ulong val2)
		{
			return (val1 > val2 ? val1 : val2);
		}

		/// <summary>
		/// Negative zero does not compare below 0, so it is returned unchanged.
		/// </summary>
		[Managed]
		public static double Abs(double value)
		{
			return (value < 0 ? -value : value);
		}

		[Managed]
		public static long Abs(long value)
		{
			return (value < 0L ? -value : value);
		}

		[Managed]
		public static int Abs(int value)
		{
			return (value < 0 ? -value : value);
		}

		/// <summary>
		/// Rounds to the nearest whole number and sends exact halves to the even neighbour. Adding
		/// 0.5 and truncating through long gives the upward neighbour; if that sum was already
		/// whole, the value was a tie, so an odd result is stepped back.
		/// </summary>
		[Managed]
		public static double Round(double value)
		{
			if(value >= 0)
			{
				// Example: 2.5 gives tmp 3.0 and ret 3; 3 equals tmp and is odd, so ret becomes 2.
				// For 3.5, tmp and ret are both 4, which is even and stays.
				double tmp = value + 0.5;
				double ret = (long)tmp;

				if(ret == tmp && ret != ((long)((ret)/2))*2)
					ret--;

				return ret;
			}
			else
			{
				// Negative values mirror this: -2.5 gives tmp -3.0, the cast truncates toward zero
				// to -3, and since that is odd and a tie, ret rises to -2.
				double tmp = value - 0.5;
				double ret = (long)tmp;

				if(ret == tmp && ret != ((long)((ret)/2))*2)
					ret++;

				return ret;
			}
		}

		internal static double Mul10(double val)
		{
			return val*10.0;
		}

		internal static double Div10(double val)
		{
			return val/10.0;
		}

   }
}
