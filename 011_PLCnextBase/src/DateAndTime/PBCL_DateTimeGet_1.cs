//------------------------------------------------------------------------------
using System;
using System.Iec61131Lib;
using PLCnextBase.Commons.Util;
using PLCnextBase.Internals.Iec61131;
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Methods;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;
//------------------------------------------------------------------------------

namespace PLCnextBase.DateAndTime
{

/// <F>
/// Function block for getting current date and time.
/// <F>
[FunctionBlock]
public class PBCL_DateTimeGet_1
{

	/// <DR>
	/// Datetime year
	/// <DR>
	[Output]
	[DataType("INT")]
	public short iYear;

	/// <DR>
	/// Datetime month
	/// <DR>
	[Output]
	[DataType("INT")]
	public short iMonth;

	/// <DR>
	/// Datetime day
	/// <DR>
	[Output]
	[DataType("INT")]
	public short iDay;

	/// <DR>
	/// Datetime hour
	/// <DR>
	[Output]
	[DataType("INT")]
	public short iHour;

	/// <DR>
	/// Datetime minute
	/// <DR>
	[Output]
	[DataType("INT")]
	public short iMinute;

	/// <DR>
	/// Datetime second
	/// <DR>
	[Output]
	[DataType("INT")]
	public short iSecond;

	/// <DR>
	/// Datetime millisecond
	/// <DR>
	[Output]
	[DataType("INT")]
	public short iMillisecond;

	/// <DR>
	/// Datetime microsecond
	/// <DR>
	[Output]
	[DataType("INT")]
	public short iMicrosecond;

	/// <DR>
	/// Current system date and time
	/// <DR>
	[Output]
	[DataType("LDATE_AND_TIME")]
	public long dtDateTime;

    TimeSpan test;
    DateTime dtNow;

	[Initialization]
	public void __Init() {
    }

	/// <summary>
	/// Each call samples DateTime.Now once, so every output field comes from the same instant and
	/// they stay consistent with each other.
	/// </summary>
	[Execution]
	public void __Process() {
		// Current system date and time
		dtNow = DateTime.Now;
		iYear = (short)dtNow.Year;
		iMonth = (short)dtNow.Month;
		iDay = (short)dtNow.Day;
		iHour = (short)dtNow.Hour;
		iMinute = (short)dtNow.Minute;
		iSecond = (short)dtNow.Second;
		iMillisecond = (short)dtNow.Millisecond;
		test = dtNow - DateTimeUtils.StartOfUnixEpoch;
		// Elapsed time since the Unix epoch, scaled from milliseconds to nanoseconds. For example,
		// 1.5 ms gives 1,500,000.
		dtDateTime = (long)(test.TotalMilliseconds*1000000);
		
		// Rounds down to a whole millisecond's worth of nanoseconds. The remainder, divided by
		// 1000, is the microsecond part within the current millisecond, from 0 to 999.
		long micro = dtDateTime/1000000*1000000;
		iMicrosecond = (short)((dtDateTime-micro)/1000);
	}
}
}
//------------------------------------------------------------------------------
