using System;
using System.IO;
using System.Iec61131Lib;
using System.Text;
using PLCnextBase.Services.CommandLine;
using PLCnextBase.Internals;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Variables;
using PLCnextBase.Commons.Types;
using Arp.Device.Interface.Services;
using PLCnextBase.Internals.Iec61131;

namespace PLCnextBase.SystemFunctions
{
    /// <summary>
    /// Runs ups-ctrl-tool -s in a shell and parses its text output into udtUpsInfo. Values whose
    /// lines are absent keep their earlier contents until Reset.
    /// </summary>
    [FunctionBlock]
    public class PBCL_SysGetUpsInfo_1 : AbstractServicePou
    {
        #region Variables
        
        [Output]
        [DataType("PBCL_udtUpsInfo_1")]
        public PBCL_udtUpsInfo_1 udtUpsInfo;
        #endregion Variables
     

        #region Helpers
        /// <summary>
        /// These are static, so all instances share them and they are read from the device only
        /// once per runtime.
        /// </summary>
        private static Version firmwareVersion;
        private static string articleNumber;

        protected override void AsyncExecute(object threadInfo)
        {
            if (articleNumber == null)
            {
                // Selects the diagnosis detail used when the tool cannot run.
                articleNumber = (string)Internals.PLCnext.RscServiceProvider.DeviceInfo.GetItem("General.ArticleNumber");
            }

            // options in old command line tool
            /*
            # Usage: ups-ctrl-tool [-r|-s] [-c command] [-u] [-i raw] [-b bus]
            #
            # Arguments:
            #   -r Start to listen and re-advertise any monitoring messages
            #   -s Show complete UPS state
            #   -c Sends a command to UPS
            #   -g GPIO pin number used for resetting the PLCnext runtime system
            #   -d Display the communication with the PLC
            #   -i Check SD-RAM @param raw
            #   -b Bus number of the UPS
            #
            */

            // Command line to use
            string cmd;
            // get firmware version
            if (firmwareVersion == null)
            {
                // These casts unbox, so both items must be boxed bytes.
                byte major = (byte)Internals.PLCnext.RscServiceProvider.DeviceInfo.GetItem("General.Firmware.VersionMajor");
                byte minor = (byte)Internals.PLCnext.RscServiceProvider.DeviceInfo.GetItem("General.Firmware.VersionMinor");
                firmwareVersion = new Version(major, minor);
            }

            // if firmware >= 21.3
            if (firmwareVersion >= new Version(21, 3))
            {
                if (articleNumber == "1050841")
                {
                    cmd = "sudo ups-ctrl-tool -s -b /dev/i2c-3";
                }
                else
                {
                    cmd = "sudo ups-ctrl-tool -s -b /dev/i2c-3";
                }
            }
            else
            {
                // UPS is on i2c bus 1
                if (articleNumber == "1050841")
                {
                    // -s for complete state, no -b to use default (1) for RFC PLCC firmware < 21.3
                    cmd = "sudo ups-ctrl-tool -s";
                }
                else
                {
                    cmd = "sudo ups-ctrl-tool -s";
                }
            }

            Stream standardInput = new MemoryStream();
            Stream standardOutput = new MemoryStream();
            Stream standardError = new MemoryStream();

            // Query the UPS state with the command line tool
            ShellInterfaceClient.Local.Execute(cmd, ref standardInput, ref standardOutput, ref standardError, 60000);


            // Read output from tool
            StreamReader streamReader = new StreamReader(standardOutput, Encoding.Default);
            // Each line is matched by case-sensitive substring in this order, and only the first
            // match is used. A new key that contains an existing one must therefore be tested
            // before it.
            while (!streamReader.EndOfStream)
            {
                // the line contains value like
                // Failure Ucap
                // UPS board temperature is in °C
                // Operation Status : 0x00001800
                string line = streamReader.ReadLine();

                // possible output:
                // 'sudo: unable to open /etc/sudoers.tmp: Permission denied'/'_sudotmp: command not found
                // We trust...
                // '#2)No support for this device?'
                if (line.Contains("command not found") || line.Contains("We trust you have received the usual lecture from the local System"))
                {
                    if (articleNumber == "1050841")
                    {
                        SetState(PBCL_enDiagPou.ClassNotFound, 32); // Utility ups-ctrl-tool is not installed
                    }
                    else
                    {
                        SetState(PBCL_enDiagPou.ClassNotFound, 16); // Utility ups-ctrl-tool is not installed   
                    }
                    return;
                }

                if (line.Contains("Operation Status"))
                {
                    // Bit 0x1000 of the operation status means fully charged. For example,
                    // "Operation Status : 0x00001800" leaves "00001800", which is 0x1800 = 6144,
                    // so the bit is set and xUPSfullyCharged is true.
                    ushort BqbState = (ushort)0x1000;
                    string value = (line.Split(new char[] { ':' }, StringSplitOptions.None)[1]).Replace(" 0x", "");
                    value = value.Trim();

                    // Only the low 16 bits are kept, so 0x00011800 gives 0x1800.
                    udtUpsInfo.wOperationState = (ushort)System.Convert.ToInt32(value, 16);
                    udtUpsInfo.xUPSfullyCharged = (int)BqbState == ((int)BqbState & (int)udtUpsInfo.wOperationState);
                }
                else if (line.Contains("Safety Status"))
                {
                    // Bits 0x2000 and 0x4000 of the safety status carry the health warning and
                    // failure flags.
                    ushort BqbState_HA_warn = (ushort)0x2000;
                    ushort BqbState_HA_fail = (ushort)0x4000;
                    string value = (line.Split(new char[] { ':' }, StringSplitOptions.None)[1]).Replace(" 0x", "");
                    value = value.Trim();

                    udtUpsInfo.wSafetyState = (ushort)System.Convert.ToInt32(value, 16);
                    udtUpsInfo.xHealthWarn = (int)BqbState_HA_warn == ((int)BqbState_HA_warn & (int)udtUpsInfo.wSafetyState);
                    udtUpsInfo.xHealthFail = (int)BqbState_HA_fail == ((int)BqbState_HA_fail & (int)udtUpsInfo.wSafetyState);
                }
                else if (line.Contains("Input Voltage"))
                {
                    // A failed TryParse leaves 0. The unsigned copy clamps negative values to 0,
                    // so -12 mV gives 0.
                    short.TryParse(line.Split(new char[] { ':' }, StringSplitOptions.None)[1].Replace(" mV", ""), out udtUpsInfo.iInputVoltage);
                    udtUpsInfo.uiInputVoltage = (ushort)Math.Max(0, (int)udtUpsInfo.iInputVoltage); // Limit to positive number
                }
                else if (line.Contains("Buffer Voltage"))
                {
                    // The unit texts are removed before parsing. TryParse accepts the leading and
                    // trailing blanks that remain.
                    short.TryParse(line.Split(new char[] { ':' }, StringSplitOptions.None)[1].Replace(" mV", "").Replace(" Ucap ", ""), out udtUpsInfo.iBufferVoltage);
                    udtUpsInfo.uiBufferVoltage = (ushort)Math.Max(0, (int)udtUpsInfo.iBufferVoltage); // Limit to positive number
                }
                else if (line.Contains("Buffer Current"))
                {
                    short.TryParse(line.Split(new char[] { ':' }, StringSplitOptions.None)[1].Replace(" mA", "").Replace(" Icap ", ""), out udtUpsInfo.iBufferCurrent);
                    udtUpsInfo.uiBufferCurrent = (ushort)Math.Max(0, (int)udtUpsInfo.iBufferCurrent); // Limit to positive number
                }
                else if (line.Contains("Temperature"))
                {
                    short.TryParse(line.Split(new char[] { ':' }, StringSplitOptions.None)[1].Replace(" °C", ""), out udtUpsInfo.iTemperature);
                    // different dimensions
                    // temperature is in °C no need to restricting it to positive values (ushort), could have negative values
                }
                else if (line.Contains("VC5"))
                {
                    // The numbering runs in reverse: VC5 fills capacitor 1, VC4 fills capacitor 2,
                    // and so on down to VC1, which fills capacitor 5.
                    if (!short.TryParse(line.Split(new char[] { ':' }, StringSplitOptions.None)[1].Replace(" mV", ""), out udtUpsInfo.iCapacitor1))
                    {
                        udtUpsInfo.iCapacitor1 = 0;
                    } // Limit to positive number
                    udtUpsInfo.uiCapacitor1 = (ushort)Math.Max(0, (int)udtUpsInfo.iCapacitor1);
                }
                else if (line.Contains("VC4"))
                {
                    if (!short.TryParse(line.Split(new char[] { ':' }, StringSplitOptions.None)[1].Replace(" mV", ""), out udtUpsInfo.iCapacitor2))
                    {
                        udtUpsInfo.iCapacitor2 = 0;
                    } // Limit to positive number
                    udtUpsInfo.uiCapacitor2 = (ushort)Math.Max(0, (int)udtUpsInfo.iCapacitor2);
                }
                else if (line.Contains("VC3"))
                {
                    if (!short.TryParse(line.Split(new char[] { ':' }, StringSplitOptions.None)[1].Replace(" mV", ""), out udtUpsInfo.iCapacitor3))
                    {
                        udtUpsInfo.iCapacitor3 = 0;
                    }// Limit to positive number
                    udtUpsInfo.uiCapacitor3 = (ushort)Math.Max(0, (int)udtUpsInfo.iCapacitor3);
                }
                else if (line.Contains("VC2"))
                {
                    if (!short.TryParse(line.Split(new char[] { ':' }, StringSplitOptions.None)[1].Replace(" mV", ""), out udtUpsInfo.iCapacitor4))
                    {
                        udtUpsInfo.iCapacitor4 = 0;
                    }// Limit to positive number
                    udtUpsInfo.uiCapacitor4 = (ushort)Math.Max(0, (int)udtUpsInfo.iCapacitor4);
                }
                else if (line.Contains("VC1"))
                {
                    if (!short.TryParse(line.Split(new char[] { ':' }, StringSplitOptions.None)[1].Replace(" mV", ""), out udtUpsInfo.iCapacitor5))
                    {
                        udtUpsInfo.iCapacitor5 = 0;
                    }// Limit to positive number
                    udtUpsInfo.uiCapacitor5 = (ushort)Math.Max(0, (int)udtUpsInfo.iCapacitor5);
                }
            }

            // Done is set only after the whole output has been read.
            Done();
        }


        #endregion Helpers

        #region Overrides
        /// <summary>
        /// Clears every UPS output so that no values from an earlier run remain.
        /// </summary>
        protected override void Reset()
        {
            base.Reset();
            this.udtUpsInfo.xUPSfullyCharged = false;
            this.udtUpsInfo.xHealthWarn = false;
            this.udtUpsInfo.xHealthFail = false;
            this.udtUpsInfo.wSafetyState = 0;
            this.udtUpsInfo.wOperationState = 0;
            this.udtUpsInfo.iTemperature = 0;
            this.udtUpsInfo.uiInputVoltage = 0;
            this.udtUpsInfo.uiBufferVoltage = 0;
            this.udtUpsInfo.uiBufferCurrent = 0;
            this.udtUpsInfo.uiCapacitor1 = 0;
            this.udtUpsInfo.uiCapacitor2 = 0;
            this.udtUpsInfo.uiCapacitor3 = 0;
            this.udtUpsInfo.uiCapacitor4 = 0;
            this.udtUpsInfo.uiCapacitor5 = 0;
            this.udtUpsInfo.iInputVoltage = 0;
            this.udtUpsInfo.iBufferVoltage = 0;
            this.udtUpsInfo.iBufferCurrent = 0;
            this.udtUpsInfo.iCapacitor1 = 0;
            this.udtUpsInfo.iCapacitor2 = 0;
            this.udtUpsInfo.iCapacitor3 = 0;
            this.udtUpsInfo.iCapacitor4 = 0;
            this.udtUpsInfo.iCapacitor5 = 0;
        }
        #endregion Overrides
    }
}
