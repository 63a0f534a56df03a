/*
 * IEC string type with room for 500 characters over an IecStringEx at offset 0; Init only sets the
 * maximum length.
 */
namespace PLCnextBase.Commons.Types
{
	using global::Iec61131.Engineering.Prototypes.Types;
	using System.Iec61131Lib;
	using System.Runtime.InteropServices;
	
	
	[StructLayout(LayoutKind.Explicit, Size=506)]
	[String(500)]
	public struct PBCL_STR_500
	{
		
		private const int capacity = 500;
		
		[FieldOffset(0)]
		public System.Iec61131Lib.IecStringEx s;
		
		public void Init()
		{
			this.s.maximumLength = capacity;
		}
		
		/// <summary>
		/// Sets the maximum length and resets the current length to 0 before Init copies the given
		/// text in.
		/// </summary>
		public PBCL_STR_500(string value)
		{
			this.s.maximumLength = capacity;
			this.s.currentLength = 0;
			this.s.Init(value);
		}
		
		public override string ToString()
		{
			return this.s.ToString();
		}
	}
}
