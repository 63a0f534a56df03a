/*
 * Reads and writes one firmware device setting, named by the trimmed strIdent, through the device
 * setting service, passing the value through anySetting. AsyncExecute runs up to three phases in
 * order: read, write, then copy the read value back into anySetting. In ReadWrite mode the value
 * handed back is the one read before the write, so the caller receives the old value while the
 * setting takes the new one. Each failure sets a diagnostic state and skips the remaining phases.
 */
using System;
using System.Iec61131Lib;   

using PLCnextBase.Commons.Types;
using PLCnextBase.Internals;
using PLCnextBase.Services.Iec;
using PLCnextBase.Commons;
using PLCnextBase.Commons.Util;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Variables;
using PLCnextBase.Internals.Iec61131;


namespace PLCnextBase.SystemFunctions
{
    [FunctionBlock]
    public class PBCL_SysDeviceSetting_1 : AbstractServicePou
    {
        #region Variables

        [Input]
        [DataType("PBCL_STR_512")]
        public PBCL_STR_512 strIdent;

        [InOut]
        [DataType("ANY")]
        public Any anySetting;

        [Input]
        public PBCL_enExecutionMode enExecutionMode = PBCL_enExecutionMode.Read;
        #endregion Variables



        #region Methods

        public PBCL_SysDeviceSetting_1()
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
            // Because the identifier is trimmed first, one made only of blanks counts as empty and
            // no service call is made.
            if (string.IsNullOrEmpty(setting))
            {
                SetState(PBCL_enDiagPou.DevSettingNoIdentifier, 0);
            }
            else
            {
                // In Write mode this default result is never filled, and the output phase below is
                // skipped for that mode, so it is not read.
                Arp.Device.Interface.Services.DeviceSettingResult result = new Arp.Device.Interface.Services.DeviceSettingResult();

                // Read value from firmware
                if (this.enExecutionMode == PBCL_enExecutionMode.Read || this.enExecutionMode == PBCL_enExecutionMode.ReadWrite)
                {
                    result = Internals.PLCnext.RscServiceProvider.DeviceSetting.ReadValue(setting);


                    // An unknown setting gets its own POU diagnostic. Any other non-None code is
                    // passed through as the detail of a firmware diagnostic.
                    if (result.ErrorCode == Arp.Device.Interface.Services.AccessErrorCode.UnknownSetting)
                    {
                        SetState(PBCL_enDiagPou.DevSettingSettingNotAvailable, 0);
                        return;
                    }
                    else if (result.ErrorCode != Arp.Device.Interface.Services.AccessErrorCode.None)
                    {
                        SetState(PBCL_enDiagFirmware.CpuControl, (ushort)result.ErrorCode);
                        return;
                    }

                }

                // Write value to firmware
                if (this.enExecutionMode == PBCL_enExecutionMode.Write || this.enExecutionMode == PBCL_enExecutionMode.ReadWrite)
                {
                    Arp.Device.Interface.Services.DeviceSettingItem item = new Arp.Device.Interface.Services.DeviceSettingItem();
                    item.Setting = setting;

                    // anySetting is converted before the write, so a value that cannot be
                    // converted never reaches the firmware. Detail 1 marks a conversion failure
                    // here and in the output phase.
                    if (!AnyUtils.TryGetAny(this.anySetting, ref item.Value))
                    {
                        SetState(PBCL_enDiagPou.DevSettingSettingConvertError, 1);
                        return;
                    }

                    var error = Internals.PLCnext.RscServiceProvider.DeviceSetting.WriteValue(item);
                    if (error != Arp.Device.Interface.Services.AccessErrorCode.None)
                    {
                        SetState(PBCL_enDiagFirmware.CpuControl, (ushort)error);
                        return;
                    }
                }

                // Output value back into any
                if (this.enExecutionMode == PBCL_enExecutionMode.Read || this.enExecutionMode == PBCL_enExecutionMode.ReadWrite)
                {
                    if (!AnyUtils.TrySetAny(result.Value, this.anySetting))
                    {
                        SetState(PBCL_enDiagPou.DevSettingSettingConvertError, 1);
                        return;
                    }
                }


            }
        }

        #endregion Overrides
    }
}
