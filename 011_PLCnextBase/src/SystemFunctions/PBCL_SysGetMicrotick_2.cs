/*
 * Returns the runtime's micro tick count while xExecute is true and 0 otherwise. The output
 * parameter that carries the function's own name serves as its return value.
 */
using System;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Methods;
using Iec61131.Engineering.Prototypes.Variables;
using PLCnextBase.Commons.Types;

namespace PLCnextBase.SystemFunctions
{
	[Function]
	public static class PBCL_SysGetMicrotick_2
	{
        [Execution]
        public static void __Process([Output] ref uint PBCL_SysGetMicrotick_2 , [Input] ref bool xExecute)
        {
            if (xExecute)
            {
                PBCL_SysGetMicrotick_2 = Eclr.Environment.GetMicroTickCount();
            }
            else
            {
                PBCL_SysGetMicrotick_2 = 0;
            }
        }

	}//class PBCL_SysGetMicrotick_2
}//namespace PLCnextBase.SystemFunctions
