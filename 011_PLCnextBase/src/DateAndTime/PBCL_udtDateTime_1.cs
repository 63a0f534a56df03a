/*
 * IEC structure holding a date and time as six 16-bit integer fields, from year to second.
 */
namespace PLCnextBase.DateAndTime
{
	using Iec61131.Engineering.Prototypes.Types;
	
	
	[Structure()]
	public struct PBCL_udtDateTime_1
	{
		public short iYear;
		public short iMonth;
		public short iDay;
		public short iHour;
		public short iMinute;
		public short iSecond;
	}
}
