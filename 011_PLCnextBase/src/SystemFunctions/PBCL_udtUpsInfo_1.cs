/*
 * UPS status snapshot as IEC typed fields: charge and health flags, operation and safety state
 * words, and electrical and capacitor readings. Input voltage, buffer voltage, buffer current and
 * the five capacitor readings each appear twice, first as an obsolete unsigned UINT field and then
 * as a signed INT field at the end.
 */
namespace PLCnextBase.SystemFunctions
{
	using Iec61131.Engineering.Prototypes.Common;
	using Iec61131.Engineering.Prototypes.Types;
	using System;
	
	
	[Structure()]
	public struct PBCL_udtUpsInfo_1
	{
		
		[DataType("BOOL")]
		public bool xUPSfullyCharged;
		
		[DataType("BOOL")]
		public bool xHealthWarn;
		
		[DataType("BOOL")]
		public bool xHealthFail;
		
		/// <summary>
		/// Operation and safety states come as raw 16-bit WORD values; this structure does not
		/// split them into bits.
		/// </summary>
		[DataType("WORD")]
		public ushort wOperationState;
		
		[DataType("WORD")]
		public ushort wSafetyState;
		
		/// <summary>
		/// Any use of a field marked Obsolete makes the C# compiler warn and show the message
		/// naming the signed field to use.
		/// </summary>
		[DataType("UINT")]
		[Obsolete("Use iInputVoltage instead")]
		public ushort uiInputVoltage;
		
		[DataType("UINT")]
		[Obsolete("Use iBufferVoltage instead")]
		public ushort uiBufferVoltage;
		
		[DataType("UINT")]
		[Obsolete("Use iBufferCurrent instead")]
		public ushort uiBufferCurrent;
		
		[DataType("INT")]
		[Obsolete("Use  instead")]
		public short iTemperature;
		
		[DataType("UINT")]
		[Obsolete("Use iCapacitor1 instead")]
		public ushort uiCapacitor1;
		
		[DataType("UINT")]
		[Obsolete("Use iCapacitor2 instead")]
		public ushort uiCapacitor2;
		
		[DataType("UINT")]
		[Obsolete("Use iCapacitor3 instead")]
		public ushort uiCapacitor3;
		
		[DataType("UINT")]
		[Obsolete("Use iCapacitor4 instead")]
		public ushort uiCapacitor4;
		
		[DataType("UINT")]
		[Obsolete("Use iCapacitor5 instead")]
		public ushort uiCapacitor5;
		
		[DataType("INT")]
		public short iInputVoltage;
		
		[DataType("INT")]
		public short iBufferVoltage;
		
		[DataType("INT")]
		public short iBufferCurrent;
		
		[DataType("INT")]
		public short iCapacitor1;
		
		[DataType("INT")]
		public short iCapacitor2;
		
		[DataType("INT")]
		public short iCapacitor3;
		
		[DataType("INT")]
		public short iCapacitor4;
		
		[DataType("INT")]
		public short iCapacitor5;
	}
}
