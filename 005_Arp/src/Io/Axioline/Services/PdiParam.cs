using System;

namespace Arp.Io.Axioline.Services
{
	/// <summary>
	/// Addressing parameters of a parameter data interface (PDI) access.
	/// </summary>
	public struct PdiParam
	{
		/// <summary>
		/// Slot.
		/// </summary>
		public ushort Slot;

		/// <summary>
		/// Sub-slot.
		/// </summary>
		public byte Subslot;

		/// <summary>
		/// Index.
		/// </summary>
		public ushort Index;

		/// <summary>
		/// Sub-index.
		/// </summary>
		public byte Subindex;

		/// <summary>
		/// Instantiates a new <see cref="PdiParam"/> object with the specified 
		/// <paramref name="slot"/>, <paramref name="subslot"/>, <paramref name="index"/> and <paramref name="subindex"/>.
		/// </summary>
		/// <param name="slot">Slot.</param>
		/// <param name="subslot">Sub-slot.</param>
		/// <param name="index">Index.</param>
		/// <param name="subindex">Sub-index.</param>
		public PdiParam(ushort slot, byte subslot, ushort index, byte subindex)
		{
			// The fields are set in declaration order. Slot and Index are ushort while Subslot and
			// Subindex are byte, so values above 255 cannot be passed for the sub-fields.
			this.Slot = slot;
			this.Subslot = subslot;
			this.Index = index;
			this.Subindex = subindex;
		}
	}
}
