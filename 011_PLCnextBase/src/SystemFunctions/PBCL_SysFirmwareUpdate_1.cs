/*
 * Starts a firmware update when an update bundle file is found. AsyncExecute lists *.raucb in the
 * shell's working directory through the local shell client. Only if the first output line ends in
 * ".raucb" does it ask the device control service to start an update of kind enUpdateKind. Errors
 * become UpdateStartError states.
 */
using System;
using System.IO;
using System.Iec61131Lib;

using PLCnextBase.Services.CommandLine;
using PLCnextBase.Services.Iec;
using PLCnextBase.Internals;
using PLCnextBase.Commons.Types;
using PLCnextBase.Internals.Iec61131;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Variables;

namespace PLCnextBase.SystemFunctions
{
    [FunctionBlock]
    public class PBCL_SysFirmwareUpdate_1 : AbstractServicePou
    {
        // VAR_INPUT

        [Input]
        [DataType("PBCL_enUpdateKind")]
        public PBCL_enUpdateKind enUpdateKind;


        public PBCL_SysFirmwareUpdate_1()
        {
        }


        #region Helper

        protected override void AsyncExecute(object threadInfo)
        {
            Stream standardInput = new MemoryStream();
            Stream standardOutput = new MemoryStream();
            Stream standardError = new MemoryStream();

            // Check for raucb file with command line
            ShellInterfaceClient.Local.Execute("ls -F *.raucb", ref standardInput, ref standardOutput, ref standardError, 60000);

            StreamReader streamReader = new StreamReader(standardOutput);
            // ReadLine returns null on empty output, and the null coalescing turns that into a
            // plain false. Without a bundle, nothing is started and the block's state is not
            // changed.
            if ((streamReader.ReadLine() ?? "").EndsWith(".raucb"))
            {
                try
                {
                    var error = Internals.PLCnext.RscServiceProvider.DeviceControl.StartFirmwareUpdate((ushort)this.enUpdateKind);

                    // A non-None code is stored as the detail, but Done is still called after it.
                    if (error != Arp.Device.Interface.Services.AccessErrorCode.None)
                    {
                        SetState(PBCL_enDiagPou.UpdateStartError, (ushort)error);
                    }

                    Done();
                }
                catch
                {
                    // Any exception from the service call is reported with this fixed detail
                    // instead of an error code.
                    SetState(PBCL_enDiagPou.UpdateStartError, 0x1000); // InvalidData
                }
            }

        }
        #endregion Helper
    }
}
