using System;
using PLCnextBase.Commons.Util;

namespace PLCnextBase.Internals
{
	/// <summary>
	/// Fills a DataMap between a structure and a flat area (an array). Every elementary member,
	/// string and array of elementary values of the structure gets one entry; the flat side lies
	/// either at the member's own offset in the structure or at the offset the given packing
	/// gives it.
	/// </summary>
	public class DataMapAligned
	{
		private DataMap datamap;
		private uint packing;

		/// <summary>
		/// Offset on the flat side of the next member.
		/// </summary>
		private uint offset;

		/// <summary>
		/// Largest alignment of all members, used for the padding at the end.
		/// </summary>
		private uint maxAlignment;

		/// <summary>
		/// Without an alignment the flat side is mapped without changes: each member lies at the
		/// offset it has inside the structure.
		/// </summary>
		public DataMapAligned(DataMap datamap)
		{
			this.datamap = datamap;
			this.packing = 0;
		}

		public DataMapAligned(DataMap datamap, Alignment alignment)
		{
			this.datamap = datamap;
			this.packing = (uint)alignment;
		}

		/// <summary>
		/// Adds the entries and sets the end padding, so DataLength plus EndPaddingSize is the
		/// length of the flat side. The structure is the side that is no array; when neither is,
		/// it is the source.
		/// </summary>
		public void Create()
		{
			SymbolAccess structure = datamap.Source.IsArray ? datamap.Destination : datamap.Source;

			offset = 0;
			maxAlignment = 1;
			AddMembers(structure, structure);

			// The padding after the end of the data: the structure's own without packing, else up
			// to a multiple of the largest alignment.
			uint length = packing == 0 ? structure.Size : Align(offset, maxAlignment);
			datamap.EndPaddingSize = length > datamap.DataLength ? length - datamap.DataLength : 0;
		}

		/// <summary>
		/// Walks the fields of structures and the elements of arrays of structures; everything
		/// else is one entry.
		/// </summary>
		private void AddMembers(SymbolAccess structure, SymbolAccess member)
		{
			if (member.IsStruct)
			{
				uint alignment = GetAlignment(member);
				offset = Align(offset, alignment);
				SymbolStructureAccess fields = member.Fields;
				for (int i = 0; i < fields.Count; i++)
				{
					AddMembers(structure, fields[i]);
				}
				// A nested structure ends at a multiple of its alignment, as it does in an array.
				offset = Align(offset, alignment);
			}
			else if (member.IsArray && IsStructArray(member))
			{
				SymbolArrayAccess elements = member.Elements;
				for (int i = elements.LBound; i <= elements.UBound; i++)
				{
					AddMembers(structure, elements[i]);
				}
			}
			else
			{
				AddEntry(structure, member);
			}
		}

		private void AddEntry(SymbolAccess structure, SymbolAccess member)
		{
			if (packing == 0)
			{
				offset = (uint)PointerUtils.Substract(member.Data, structure.Data) + member.Offset;
			}
			else
			{
				offset = Align(offset, GetAlignment(member));
			}

			if (structure == datamap.Source)
			{
				datamap.Add(member, offset);
			}
			else
			{
				datamap.Add(offset, member);
			}
			offset += member.DataLength;
		}

		/// <summary>
		/// The alignment of a member: its size for elementary values, 2 for strings (the two
		/// 16-bit lengths in front of the characters), the element's alignment for arrays and the
		/// largest member alignment for structures, each limited by the packing.
		/// </summary>
		private uint GetAlignment(SymbolAccess member)
		{
			uint alignment;
			if (member.IsStruct)
			{
				alignment = 1;
				SymbolStructureAccess fields = member.Fields;
				for (int i = 0; i < fields.Count; i++)
				{
					alignment = Math.Max(alignment, GetAlignment(fields[i]));
				}
			}
			else if (member.IsArray)
			{
				SymbolArrayAccess elements = member.Elements;
				alignment = elements.Count > 0 ? GetAlignment(elements[elements.LBound]) : 1;
			}
			else if (member.IsString)
			{
				alignment = 2;
			}
			else
			{
				alignment = member.DataLength;
			}

			if (packing != 0 && alignment > packing)
			{
				alignment = packing;
			}
			if (alignment == 0)
			{
				alignment = 1;
			}
			maxAlignment = Math.Max(maxAlignment, alignment);
			return alignment;
		}

		private static bool IsStructArray(SymbolAccess array)
		{
			SymbolArrayAccess elements = array.Elements;
			return elements.Count > 0 && elements[elements.LBound].IsStruct;
		}

		private static uint Align(uint value, uint alignment)
		{
			return (value + alignment - 1) / alignment * alignment;
		}
	}
}
