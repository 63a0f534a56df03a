using System;
using Ade.CommonRemoting;
using Arp.System.Nm.Services;

namespace Arp.Services.NotificationLogger.Services
{
	/// <summary>
	/// Selects stored notifications. Ten fields on the wire.
	/// </summary>
	public struct NotificationFilter2
	{
		// Note: arrays are only supported in conjunction with a fixed length

		/// <summary>
		/// Lowest notification id selected.
		/// </summary>
		public UInt64 FirstId;
		/// <summary>
		/// Highest notification id selected.
		/// </summary>
		public UInt64 LastId;
		/// <summary>
		/// Earliest timestamp selected.
		/// </summary>
		public DateTime StartTime;
		/// <summary>
		/// Latest timestamp selected.
		/// </summary>
		public DateTime EndTime;
		/// <summary>
		/// Lowest severity selected.
		/// </summary>
		public Severity MinSeverity;
		/// <summary>
		/// Highest severity selected.
		/// </summary>
		public Severity MaxSeverity;
		/// <summary>
		/// Pattern of the notification names selected.
		/// </summary>
		[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
		public string NotificationNamePattern;
		/// <summary>
		/// Pattern of the sender names selected.
		/// </summary>
		[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
		public string SenderNamePattern;
		/// <summary>
		/// Pattern of the payload type names selected.
		/// </summary>
		[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
		public string PayloadTypeNamePattern;
		/// <summary>
		/// Pattern of the payloads selected.
		/// </summary>
		[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
		public string PayloadPattern;
	}
}
