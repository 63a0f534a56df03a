using System;
using Ade.CommonRemoting;

namespace Arp.Io.Interbus.Services
{
	/// <summary>
	/// Positive confirmation content
	/// </summary>
	public struct PositiveInitiateResult
	{
		/// <summary>
		/// Version number (at present shall be set to 0x03).
		/// </summary>
		public ushort Version;

		/// <summary>
		/// Profile number (at present shall be set to 0x8802).
		/// </summary>
		public ushort Profile;

		/// <summary>
		/// Access protection type.
		/// <br/>0: No access protection
		/// <br/>1: Password protection
		/// <br/>2: Access group protection
		/// <br/>else: reserved
		/// </summary>
		public byte Protection;

		/// <summary>
		/// Password.
		/// </summary>
		public byte Password;

		/// <summary>
		/// Access group.
		/// </summary>
		public byte AccessGroup;
	}
}
