//------------------------------------------------------------------------------
using System;
using System.Iec61131Lib;
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Methods;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;
using PLCnextBase.Internals.PLCnext;
using PLCnextBase.Internals.Iec61131;
using Arp.Device.Interface.Services;
using PLCnextBase.Commons.Types;
//------------------------------------------------------------------------------

namespace PLCnextBase.DateAndTime
{

/// <F>
/// Function block to set device's date and time
/// <F>
[FunctionBlock]
public class PBCL_DateTimeSet_1 : AbstractServicePou
{

	/// <DR>
	/// Date and time to be set as current date
	/// <DR>
	[Input]
	[DataType("PBCL_udtDateTime_1")]
	public PBCL_udtDateTime_1 udtSetDateTime;

	public override void __Init() {}

	private bool InRange(int value, int min, int max)
	{
		// Both bounds are inclusive.
		return (value >= min && value <= max);
	}

    /// <summary>
    /// Every field is checked before anything is written, and failures are OR-ed into one flag set,
    /// so a single diagnosis reports all bad fields together.
    /// </summary>
    protected override void AsyncExecute(object stateInfo)
    {
    	/* validate inputs */
    	DateTimeErrorFlags err = DateTimeErrorFlags.NoError;
    	
    	// Years are limited to 1970 through 2038. Day is only checked against 1 to 31, not against
    	// the month.
    	if (!InRange(udtSetDateTime.iYear, 1970, 2038)) 
    	{
    		err |= DateTimeErrorFlags.YearOutOfRange;				
    	}

    	if (!InRange(udtSetDateTime.iMonth, 1, 12)) 
    	{
    		err |= DateTimeErrorFlags.MonthOutOfRange;				
    	}

    	if (!InRange(udtSetDateTime.iDay, 1, 31)) 
    	{
    		err |= DateTimeErrorFlags.DayOutOfRange;				
    	}

    	if (!InRange(udtSetDateTime.iHour, 0, 23)) 
    	{
    		err |= DateTimeErrorFlags.HourOutOfRange;				
    	}
    	
    	if (!InRange(udtSetDateTime.iMinute, 0, 59)) 
    	{
    		err |= DateTimeErrorFlags.MinuteOutOfRange;				
    	}

    	if (!InRange(udtSetDateTime.iSecond, 0, 59)) 
    	{
    		err |= DateTimeErrorFlags.SecondOutOfRange;				
    	}

		/* throw diag if RTC input is invalid instead of ignoring it */
    	if(err != DateTimeErrorFlags.NoError) 
    	{
        	// The combined flags become the diagnostic code, and the method returns without
        	// touching the device.
        	SetState(PBCL_enDiagPou.BadArgument, (ushort)err);
    		return;
    	}

		DeviceSettingItem dsi = new DeviceSettingItem();
		AccessErrorCode ec = AccessErrorCode.None;

		try 
		{
			/* set RTC value in DateTime setting */
			dsi.Setting = "Rtc.DateTime";
			// Builds "year-MM-DDThh:mm:ss". Every part except the year is zero-padded to two
			// digits, so month 3 becomes "03" and second 9 becomes "09".
			dsi.Value = udtSetDateTime.iYear.ToString() + "-" + 
						udtSetDateTime.iMonth.ToString("D2") + "-" + 
						udtSetDateTime.iDay.ToString("D2") + 
						"T" + 
						udtSetDateTime.iHour.ToString("D2") + ":" + 
						udtSetDateTime.iMinute.ToString("D2") + ":" + 
						udtSetDateTime.iSecond.ToString("D2");
			
			/* write to device */
			ec = RscServiceProvider.DeviceSetting.WriteValue(dsi);
			
			// Done is signalled only when the service returns None; any other code is reported as
			// ProcessNotExecuted with that code.
			if (ec == AccessErrorCode.None) 
			{
				Done();
			}
			else 
			{
				SetState(PBCL_enDiagPou.ProcessNotExecuted, (ushort)ec);
			}
		}
		catch 
		{
			// Any exception from building or writing the setting is reported as OPERATION_FAILED.
			SetState(PBCL_enDiagPou.ProcessNotExecuted, (ushort)PLCnextStatusCode.OPERATION_FAILED);
		}
    }
}
}
//------------------------------------------------------------------------------
