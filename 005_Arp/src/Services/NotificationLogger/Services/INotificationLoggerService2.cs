using Arp.System.Rsc.Services;
using Ade.CommonRemoting;

namespace Arp.Services.NotificationLogger.Services
{
	/// <summary>
	/// INotificationLoggerService2.
	/// Reads and deletes the notifications stored in the archives of the notification logger.
	/// </summary>
	[Secure]
	[RemotingService("Arp")]
	public interface INotificationLoggerService2
	{
		/// <summary>
		/// Reads stored notifications.
		/// </summary>
		/// <param name="archives">Names of the archives to read.</param>
		/// <param name="filter">Selects the notifications.</param>
		/// <param name="limit">Maximum number of notifications returned.</param>
		/// <param name="sortOrder">Order of the notifications returned.</param>
		/// <param name="includePayloadXml">Returns the payloads as XML too.</param>
		/// <returns>The selected notifications.</returns>
		[RemotingMethod(1)]
		[return: GenerateAs(typeof(global::System.Collections.Generic.IEnumerator<StoredNotification2>))]
		StoredNotification2[] ReadStoredNotifications(
			[GenerateAs(typeof(global::System.Collections.Generic.IEnumerator<string>))]
			string[] archives,
			NotificationFilter2 filter,
			int limit,
			SortOrder sortOrder,
			bool includePayloadXml
			);

		/// <summary>
		/// Deletes stored notifications.
		/// </summary>
		/// <param name="archives">Names of the archives.</param>
		/// <param name="filter">Selects the notifications.</param>
		/// <returns>Result of the deletion.</returns>
		[RemotingMethod(2)]
		int DeleteNotifications(
			[GenerateAs(typeof(global::System.Collections.Generic.IEnumerator<string>))]
			string[] archives,
			NotificationFilter2 filter
			);

		/// <summary>
		/// Returns the names of the archives.
		/// </summary>
		/// <returns>Array of archive names.</returns>
		[RemotingMethod(3)]
		[return: GenerateAs(typeof(global::System.Collections.Generic.IEnumerator<string>))]
		string[] GetArchiveNames();
	}
}
