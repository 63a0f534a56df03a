/*
 * Bit flags, held in a 32-bit unsigned value, that each mark one reason a value's quality is
 * reduced and can be combined.
 */
namespace PLCnextBase.QualitySystem
{
	using Iec61131.Engineering.Prototypes.Types;
	using System;
	
	
	[Enumeration()]
	[Flags()]
	public enum PBCL_enQualityFlags : uint
	{
		
		None = 0U,
		
		DeviceDefect = 1U,
		
		PowerFailure = 2U,
		
		WireBreak = 4U,
		
		Failure = 32U,
		
		/// <summary>
		/// 192 is the union of Overrange 64 and Underrange 128, so a test against OutOfRange
		/// matches either bit.
		/// </summary>
		OutOfRange = 192U,
		
		Overrange = 64U,
		
		Underrange = 128U,
		
		Overflow = 256U,
		
		BadReference = 512U,
		
		Oscillatory = 1024U,
		
		Outdated = 2048U,
		
		Inconsistent = 4096U,
		
		Inaccurate = 8192U,
		
		Source = 33554432U,
		
		Blocked = 67108864U,
		
		Test = 134217728U,
	}
}
