//------------------------------------------------------------------------------

using System;
using Eclr;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;
using Iec61131.Engineering.Prototypes.Methods;
using PLCnextBase.Internals.Iec61131;
using Iec61131.Engineering.Prototypes.Common;
using PLCnextBase.Commons.Types;
using PLCnextBase.Internals.PLCnext;

namespace PLCnextBase.Commons 
{
	[FunctionBlock]
	public class PBCL_Setup_1 : AbstractServicePou
	{	
		[Output]
		[DataType("BOOL")]
		public bool xRestartRequired;

		protected override void AsyncExecute(object threadInfo)
		{
			string PBLibNeeded = "1.7.1.1";
			PLCnextBase.Internals.PLCnext.ShellInterface shl = PLCnextBase.Internals.PLCnext.ShellInterface.GetInstance();
			// This call blocks for up to 1000 and fills shl.Response, so the response can only be
			// read after it returns.
			shl.SyncExecuteCommand("Version", 1000);

			string PBLibLoaded = shl.Response.Trim();

			int llastDot = PBLibNeeded.LastIndexOf('.');

			if (llastDot >= 0)
			{
				PBLibNeeded = PBLibNeeded.Substring(0, llastDot);
			}

			// A restart is flagged when the shell gives no text, answers "N/A", or reports a
			// version that does not begin with the shortened required version.
			xRestartRequired = (PBLibLoaded == "" || PBLibLoaded == "N/A" || !PBLibLoaded.StartsWith(PBLibNeeded));

			if (xRestartRequired)
			{
				Eclr.ErrorLog.SetWarning("PLCnextBase.ServiceProvider requires a device restart (From function block)");
			}
		}

		protected override void Reset()
		{
			base.Reset();
			// Clears the output along with the base state, so a flag raised before the reset does
			// not persist after it.
			xRestartRequired = false;
		}
	}	
}
//------------------------------------------------------------------------------
