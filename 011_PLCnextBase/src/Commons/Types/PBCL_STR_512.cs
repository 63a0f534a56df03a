/*
 * IEC string type with room for 512 characters, wrapping an IecStringEx at offset 0; Init sets
 * that wrapped string's maximum length to 512.
 */
namespace PLCnextBase.Commons.Types
{
	using global::Iec61131.Engineering.Prototypes.Types;
	using System.Iec61131Lib;
	using System.Runtime.InteropServices;
	
	
	[StructLayout(LayoutKind.Explicit, Size=518)]
	[String(512)]
	public struct PBCL_STR_512
	{
		
		private const int capacity = 512;
		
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
