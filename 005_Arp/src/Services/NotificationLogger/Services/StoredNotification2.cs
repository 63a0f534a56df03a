using System;
using Ade.CommonRemoting;
using Arp.System.Nm.Services;

namespace Arp.Services.NotificationLogger.Services
{
	/// <summary>
	/// One notification read from an archive. Ten fields on the wire.
	/// </summary>
	public struct StoredNotification2
	{
		// Note: arrays are only supported in conjunction with a fixed length

		/// <summary>
		/// Name of the archive holding the notification.
		/// </summary>
		[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
		public string Archive;
		/// <summary>
		/// Id of the notification in the archive.
		/// </summary>
		public UInt64 Id;
		/// <summary>
		/// Id of the notification name.
		/// </summary>
		public UInt32 NotificationNameId;
		/// <summary>
		/// Name of the notification.
		/// </summary>
		[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
		public string NotificationName;
		/// <summary>
		/// Name of the sender.
		/// </summary>
		[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
		public string SenderName;
		/// <summary>
		/// Severity of the notification.
		/// </summary>
		public Severity Severity;
		/// <summary>
		/// Time of the notification.
		/// </summary>
		public DateTime TimeStamp;
		/// <summary>
		/// Type name of the payload.
		/// </summary>
		[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
		public string PayloadTypeName;
		/// <summary>
		/// Payload as text.
		/// </summary>
		[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
		public string Payload;
		/// <summary>
		/// Payload as XML; empty unless requested.
		/// </summary>
		[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
		public string PayloadXml;
	}
}
