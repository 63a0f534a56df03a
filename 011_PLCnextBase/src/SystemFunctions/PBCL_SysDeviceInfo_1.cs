/*
 * Looks up one device information item by the identifier in strIdent through
 * RscServiceProvider.DeviceInfo. It writes the result into the variable connected at anyResult
 * with AnyUtils.TrySetAny.
 */
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;
using PLCnextBase.Commons.Util;
using PLCnextBase.Internals.PLCnext;
using System;
using PLCnextBase.Commons.Types;
using PLCnextBase.Internals.Iec61131;
using Iec61131Lib = System.Iec61131Lib;

namespace PLCnextBase.SystemFunctions
{
	[FunctionBlock]
	public class PBCL_SysDeviceInfo_1 : AbstractServicePou
	{
		[Input]
		[DataType("PBCL_STR_512")]
		public PBCL_STR_512 strIdent;
		
		[InOut]
		[DataType("ANY")]
		public Iec61131Lib.Any anyResult;
		
		PBCL_SysDeviceInfo_1()
		{
		}
		
		public override void __Init()
		{
			base.__Init();
			strIdent.Init();
		}
		
		protected override void AsyncExecute(object threadInfo)
		{
			string ident = strIdent.ToString().Trim();

			// The identifier is trimmed first, so an all-blank one also gives InvalidParameter 0,
			// as does a null lookup result. A value that cannot be stored in anyResult gives
			// InvalidParameter 1.
			if (ident == "")
			{
				SetState(PBCL_enDiagPou.InvalidParameter, 0);
				return;
			}
			
			var device = RscServiceProvider.DeviceInfo.GetItem(ident);
			
			if (device == null)
			{
				SetState(PBCL_enDiagPou.InvalidParameter, 0);
				return;
			}
			
			if (!AnyUtils.TrySetAny(device, anyResult))
			{
				SetState(PBCL_enDiagPou.InvalidParameter, 1);
				return;
			}
			return;
		}
	}
}
