/*
 * Bit flags with one bit per date or time field, so several faults combine; a bad month and day
 * give 6, and 0 means no error.
 */
namespace PLCnextBase.DateAndTime
{
	using System;
	
	
	[Flags()]
	internal enum DateTimeErrorFlags
	{
		
		NoError = 0,
		
		YearOutOfRange = 1,
		
		MonthOutOfRange = 2,
		
		DayOutOfRange = 4,
		
		HourOutOfRange = 8,
		
		MinuteOutOfRange = 16,
		
		SecondOutOfRange = 32,
	}
}
