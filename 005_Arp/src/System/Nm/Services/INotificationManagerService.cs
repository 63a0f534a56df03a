using System;
using Ade.CommonRemoting;
using Arp.System.Rsc.Services;

namespace Arp.System.Nm.Services
{
	/// <summary>
	/// INotificationManagerService.
	/// Registers notification names and sends notifications.
	/// </summary>
	[Secure]
	[RemotingService("Arp")]
	public interface INotificationManagerService
	{
		/// <summary>
		/// Returns the ids of all registered notification names.
		/// </summary>
		/// <returns>Array of notification name ids.</returns>
		[RemotingMethod(1)]
		[return: GenerateAs(typeof(global::System.Collections.Generic.IEnumerator<uint>))]
		uint[] GetAllKnownNotificationNameIds();

		/// <summary>
		/// Returns the notification name registered with the specified id.
		/// </summary>
		/// <param name="notificationNameId">Notification name id.</param>
		/// <returns>The notification name.</returns>
		[RemotingMethod(2)]
		[return: AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
		string GetNotificationName(
			uint notificationNameId
			);

		/// <summary>
		/// Registers a notification name.
		/// </summary>
		/// <param name="notificationName">Name of the notification.</param>
		/// <param name="senderName">Name of the sender.</param>
		/// <param name="severity">Severity of the notifications sent with this name.</param>
		/// <param name="payloadTypeName">Type name of the payload.</param>
		/// <returns>The notification name id.</returns>
		[RemotingMethod(3)]
		uint RegisterNotification(
			[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
			string notificationName,
			[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
			string senderName,
			Severity severity,
			[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
			string payloadTypeName
			);

		/// <summary>
		/// Sends a notification.
		/// </summary>
		/// <param name="notificationNameId">Notification name id returned by <see cref="RegisterNotification"/>.</param>
		/// <param name="timestamp">Time of the notification.</param>
		/// <param name="payload">Payload of the notification.</param>
		[RemotingMethod(4)]
		void SendNotification(
			uint notificationNameId,
			DateTime timestamp,
			[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
			string payload
			);
	}
}
