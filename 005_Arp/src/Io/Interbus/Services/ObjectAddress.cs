using System;

namespace Arp.Io.Interbus.Services
{
	/// <summary>
	/// Object address
	/// </summary>
	public struct ObjectAddress
	{
		/// <summary>
		/// Index
		/// </summary>
		public ushort Index;

		/// <summary>
		/// Sub-index
		/// </summary>
		public byte Subindex;

		/// <summary>
		/// Instantiates a new <see cref="ObjectAddress"/> obejct with the specified object address.
		/// </summary>
		/// <param name="index">Index.</param>
		/// <param name="subindex">Subindex.</param>
		public ObjectAddress(ushort index, byte subindex)
		{
			// Index and Subindex together address one object. The ushort/byte widths limit an
			// address to index 0 to 65535 and subindex 0 to 255.
			this.Index = index;
			this.Subindex = subindex;
		}
	}
}
