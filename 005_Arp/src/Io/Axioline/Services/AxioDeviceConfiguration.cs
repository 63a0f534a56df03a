using System;

namespace Arp.Io.Axioline.Services
{
	/// <summary>
	/// Configuration information of an Axioline device.
	/// </summary>
	public struct AxioDeviceConfiguration
	{
		/// <summary>
		/// Axioline item type.
		/// </summary>
		public uint Type;

		/// <summary>
		/// Axioline item ID.
		/// </summary>
		public uint Id;

		/// <summary>
		/// Length of input and data data according axioline item in Byte.
		/// </summary>
		public ushort Length;

		/// <summary>
		/// Instantiates a new <see cref="AxioDeviceConfiguration"/> object with the specified 
		/// <paramref name="type"/>, <paramref name="id"/> and <paramref name="length"/>.
		/// </summary>
		/// <param name="type">Axioline item type.</param>
		/// <param name="id">Axioline item ID.</param>
		/// <param name="length">Length of item in Byte.</param>
		public AxioDeviceConfiguration(uint type, uint id, ushort length)
		{
			// Length is a ushort, so a single item can declare at most 65535 bytes. Type and Id
			// are passed through unchanged.
			this.Type = type;
			this.Id = id;
			this.Length = length;
		}
	}
}
