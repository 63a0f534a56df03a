/*
 * Returns the runtime micro-tick count narrowed to a 16-bit UINT while xExecute is TRUE, and 0
 * otherwise.
 */
using System;
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;
using Iec61131.Engineering.Prototypes.Methods;



namespace PLCnextBase.SystemFunctions
{
    [Function]
    [DataType(DataTypeType.UINT)]
    [Obsolete("Use PBCL_SysGetMicrotick_2 with better overflow behavior")]
    public static class PBCL_SysGetMicrotick_1
    {
		[Execution]
		public static void __Process([Output]ref ushort PBCL_SysGetMicrotick_1,
			[Input]ref System.Boolean xExecute)
		{
            if(xExecute) {
                // The cast keeps only the low 16 bits, so the value wraps every 65536 ticks; for
                // example, 70000 becomes 4464.
                PBCL_SysGetMicrotick_1 = (ushort) Eclr.Environment.GetMicroTickCount();
            }
            else {
                PBCL_SysGetMicrotick_1 = 0;
            }
            
        }
    }
}
