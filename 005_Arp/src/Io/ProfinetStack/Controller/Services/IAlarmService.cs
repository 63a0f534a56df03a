using System;
using Ade.CommonRemoting;
using Arp.System.Rsc.Services;

namespace Arp.Io.ProfinetStack.Controller.Services
{
	/// <summary>
	/// IAlarmService.
	/// Provides functions to receive profinet alarmes.
	/// </summary>
	[Secure]
	[RemotingService("Arp")]
	public interface IAlarmService
	{
		/// <summary>
		/// The id selects the AR, which matches AlarmInfo.Id. Use the other fields of alarmInfo
		/// only when NewAlarmReceived is true. Alarms accumulate while auto acknowledge is off.
		/// </summary>
		[RemotingMethod(1)]
		UInt32 ReceiveAlarm(UInt32 id, out AlarmInfo alarmInfo);

		/// <summary>
		/// Sets if the service picks up the alarms automatically.
		/// </summary>
		/// <param name="value">True: The alarms get acknowledged automatically. False: The alarms start to pile up.</param>
		[RemotingMethod(2)]
		void EnableAutoAlarmAcknowledge(Boolean value);
	}
}
