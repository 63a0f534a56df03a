/*
 * IEC string type with room for 2500 characters, wrapping an IecStringEx at offset 0; Init sets
 * that wrapped string's maximum length to 2500.
 */
namespace PLCnextBase.Commons.Types
{
	using global::Iec61131.Engineering.Prototypes.Types;
	using System.Iec61131Lib;
	using System.Runtime.InteropServices;
	
	
	[StructLayout(LayoutKind.Explicit, Size=2506)]
	[String(2500)]
	public struct PBCL_STR_2500
	{
		
		private const int capacity = 2500;
		
		[FieldOffset(0)]
		public System.Iec61131Lib.IecStringEx s;
		
		public void Init()
		{
			this.s.maximumLength = capacity;
		}
		
		public override string ToString()
		{
			return this.s.ToString();
		}
	}
}
