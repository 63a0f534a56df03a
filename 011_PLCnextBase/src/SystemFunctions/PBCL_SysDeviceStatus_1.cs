/*
 * Reads one device status item named by the trimmed strIdent and copies it into the ANY output
 * anyResult during the service POU's asynchronous step. A blank identifier, an item the status
 * service returns as null, and a value that cannot be converted into anyResult's type each set a
 * separate diagnostic state.
 */
using System;
using System.Iec61131Lib;   

using PLCnextBase.Commons.Types;
using PLCnextBase.Internals;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Variables;
using PLCnextBase.Services.Iec;
using PLCnextBase.Commons;
using PLCnextBase.Commons.Util;
using PLCnextBase.Internals.Iec61131;


namespace PLCnextBase.SystemFunctions
{
    [FunctionBlock]
    public class PBCL_SysDeviceStatus_1 : AbstractServicePou
    {
        #region Variables

        [Input]
        [DataType("PBCL_STR_512")]
        public PBCL_STR_512 strIdent;

        [InOut]
        [DataType("ANY")]
        public Any anyResult;
        #endregion Variables


        #region Methods

        private PBCL_SysDeviceStatus_1()
        {
        }
		
        public override void __Init()
        {
            base.__Init();
            strIdent.Init();
        }
        #endregion Methods




        #region Overrides

        protected override void AsyncExecute(object threadInfo)
        {
            string setting = strIdent.ToString().Trim();
            // The comparison happens after Trim, so an identifier made only of spaces is treated
            // as missing.
            if (setting == "")
            {
                SetState(PBCL_enDiagPou.DevStatusNoIdentifier, 0);
            }
            else
            {
                object value = Internals.PLCnext.RscServiceProvider.DeviceStatus.GetItem(setting);
                if (value == null)
                {
                    SetState(PBCL_enDiagPou.DevStatusStatusNotAvailable, 0);
                    return;
                }

                // The conversion is left to AnyUtils. Detail 1 marks that the item existed but did
                // not fit anyResult.
                if (!AnyUtils.TrySetAny(value, anyResult))
                {
                    SetState(PBCL_enDiagPou.DevStatusStatusConvertError, 1);
                }
            }

	    }

        #endregion Overrides
    }
}
