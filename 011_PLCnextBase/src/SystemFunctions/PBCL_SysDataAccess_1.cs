/*
 * Copies data between the variable bound to anyValue and a runtime symbol found through the
 * strAccessPath string, in the direction set by enExecutionMode. The constructor hooks two
 * handlers onto the state machine's Initialize and Execute events. Initialize resolves both ends
 * into the SymbolAccess fields and checks that they match. Execute reuses those fields on each
 * run. Failures are reported through SetState with diagnostic codes, and copy failures in Execute
 * are reported as a two-bit status.
 */
using System;

using PLCnextBase.Commons.Types;
using PLCnextBase.Internals;
using System.Iec61131Lib;
using PLCnextBase.Services.Iec;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Variables;
using PLCnextBase.Internals.Iec61131;


namespace PLCnextBase.SystemFunctions
{
	[FunctionBlock]
	public class PBCL_SysDataAccess_1 : AbstractStatemachinePou
	{
				
		[Input]
		public PBCL_STR_500 strAccessPath;
		
		[InOut]
		[DataType("ANY")]
		public Any anyValue;

		[Input]
		[DataType("PBCL_enExecutionMode")]
		public PBCL_enExecutionMode enExecutionMode = PBCL_enExecutionMode.Read;
		
		[Input]
		[DataType("BOOL")]
		public bool xTypeCheck = true;
        
		
		public PBCL_SysDataAccess_1()
		{
            // Handlers are registered only in the primary domain, so instances in other domains
            // never resolve or copy anything.
            if (Eclr.Environment.IsPrimaryDomain(this))
            {
    			Initialize += new Internals.StateHandler(PBCL_SysDataAccess_Initialize);
    			Execute += new Internals.StateHandler(PBCL_SysDataAccess_Execute);
            }
		}

		public override void __Init()
		{
			base.__Init();
			strAccessPath.Init();
		}


		#region Types

        SymbolAccess valuePort;
        SymbolAccess pathDataPort;

		#endregion Types

		// POU functionality
		#region POU helper functions


		unsafe private static void PBCL_SysDataAccess_Initialize(object sender)
		{
			PBCL_SysDataAccess_1 function = (PBCL_SysDataAccess_1)sender;
            // valuePort is taken from anyValue before the lookup, so it is set even when the path
            // turns out to be unknown.
            function.valuePort = (SymbolAccess)function.anyValue;

            if (SymbolAccess.TryFind(function.strAccessPath.s.GetIecString(), out function.pathDataPort))
			{
                // With xTypeCheck on, the runtime type code of anyValue must equal the symbol's
                // TypeCode. With it off, only the byte lengths must agree, so two different types
                // of equal size are accepted.
                if (function.xTypeCheck && Eclr.TypeInfo.GetTypeCode(function.anyValue.pRuntimeTypeHandle) != (int)function.pathDataPort.TypeCode)
				{
					function.SetState(PBCL_enDiagPou.DataAccessDataTypeError, 0);
					return;
				}
                if (!function.xTypeCheck && function.anyValue.nLength != function.pathDataPort.Size)
                {
                    function.SetState(PBCL_enDiagPou.DataAccesDataLengthError, 0);
                    return;
                }
			}
			else
			{
                function.SetState(PBCL_enDiagPou.DataAccessSymbolUnknown, 0);
            }
			
		}

        private static void PBCL_SysDataAccess_Execute(object sender)
		{
			bool xValueError = false;
			bool xConfigError = false;

            PBCL_SysDataAccess_1 function = (PBCL_SysDataAccess_1)sender;
            // Read copies the symbol into valuePort and Write copies the other way. The flag for
            // the unused direction is preset to true so it adds no status bit.
            if (function.enExecutionMode == PBCL_enExecutionMode.Read)
            {
                xValueError = function.valuePort.SetValue(function.pathDataPort);
                xConfigError = true;
            }
            else if (function.enExecutionMode == PBCL_enExecutionMode.Write)
            {
                xValueError = true;
                xConfigError = function.pathDataPort.SetValue(function.valuePort);
            }
            else if (function.enExecutionMode == PBCL_enExecutionMode.ReadWrite)
            {
                // ReadWrite swaps the two values: the symbol's bytes are saved before it is
                // overwritten, and those saved old bytes then go to valuePort.
                byte[] data = function.pathDataPort.GetValue();
                xConfigError = function.pathDataPort.SetValue(function.valuePort);
                xValueError = function.valuePort.SetValue(data);
            }


			// Bit value 1 marks a failed copy into valuePort and 2 a failed copy into the symbol.
			// For example, ReadWrite with both SetValue calls returning false gives 3, while a
			// status of 0 leaves the state untouched.
			ushort wStatus = 0;
			if (!xValueError)
				wStatus |= 1;
			if (!xConfigError)
				wStatus |= 2;

			if (wStatus > 0)
			{
				function.SetState(PBCL_enDiagPou.DataAccessicValue, wStatus);
			}

		}

			
		
		#endregion POU helper functions

		#region Exposed Functionality
		#endregion Exposed Functionality

	}//class PBCL_SysDataAccess_1

}//namespace PLCnextBase.SystemFunctions
