/*
 * Function block whose outputs report two version strings: a fixed library version text and the
 * Version value read from ShellInterface.GetInstance(). __Init only constructs the two
 * 80-character IEC strings, and each __Process call refills both, so the outputs carry versions
 * only after the first execution.
 */
namespace PLCnextBase.Commons
{
	using global::Iec61131.Engineering.Prototypes.Methods;
	using global::Iec61131.Engineering.Prototypes.Types;
	using global::Iec61131.Engineering.Prototypes.Variables;
	using PLCnextBase.Internals.PLCnext;
	using System.Iec61131Lib;
	
	
	[FunctionBlock()]
	public class PBCL_GetVersion_1
	{
		
		[global::Iec61131.Engineering.Prototypes.Variables.Output()]
		[global::Iec61131.Engineering.Prototypes.Common.DataType("STRING")]
		public System.Iec61131Lib.IecString80 strLibraryVersion;
		
		[global::Iec61131.Engineering.Prototypes.Variables.Output()]
		[global::Iec61131.Engineering.Prototypes.Common.DataType("STRING")]
		public System.Iec61131Lib.IecString80 strServiceVersion;
		
		
		[global::Iec61131.Engineering.Prototypes.Methods.Initialization()]
		public void __Init()
		{
			this.strLibraryVersion.ctor();
			this.strServiceVersion.ctor();
		}
		
		[global::Iec61131.Engineering.Prototypes.Methods.Execution()]
		public void __Process()
		{
			this.strLibraryVersion.Init("1.7.1.1");
			// Queried again on every call, so a changed service version appears on the next cycle.
			this.strServiceVersion.Init(ShellInterface.GetInstance().Version);
		}
	}
}
