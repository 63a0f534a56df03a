/*
 * Turns host, device and certificate-path inputs into MQTT connection settings once per rising
 * edge of xEnable. Empty inputs or missing files set xError and a diagnosis code in wDiag.
 * Otherwise the in/out MQTT strings are written and xValid is set. On an error the MQTT strings
 * are not touched and keep their earlier contents. A low xEnable resets the three outputs, and
 * enable_pre carries xEnable from one cycle to the next for the edge test.
 */
using System;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Methods;
using System.Iec61131Lib;
using Eclr;

namespace IIoT_Library_5.CertFunctionBlocks
{
    [FunctionBlock]
    public class IIoT_AzureCertificateInfo_2
    {
        // Inputs of function block
        [Input]
        public bool xEnable;

        // Outputs of function block
        [Output]
        public bool xValid;
        [Output]
        public bool xError;
        [DataType("WORD")]
        [Output]
        public ushort wDiag;

        // Inputs/Outputs of funktion block
        [InOut] public unsafe IecStringEx* strHostName;
        [InOut] public unsafe IecStringEx* strDeviceID;
        [InOut] public unsafe IecStringEx* strCAPath;
        [InOut] public unsafe IecStringEx* strCertPath;
        [InOut] public unsafe IecStringEx* strKeyPath;
        [InOut] public unsafe IecStringEx* strUserStr;
        [InOut] public unsafe IecStringEx* strMqttHostName;
        [InOut] public unsafe IecStringEx* strMqttClientID;
        [InOut] public unsafe IecStringEx* strMqttUserName;
        [InOut] public unsafe IecStringEx* strMqttPassword;
        [InOut] public unsafe IecStringEx* strMqttCA;
        [InOut] public unsafe IecStringEx* strMqttCert;
        [InOut] public unsafe IecStringEx* strMqttKey;

        // Private variables of the function block
        private bool enable_pre = false;
        const string dflt_fix_string = "?api-version=2018-06-30";

        #region Internal States
        /// <summary>
        /// These values go into wDiag, and in every branch wDiag stays OK whenever xError is false.
        /// </summary>
        private enum DiagnosisValues : UInt16 {
            OK,                     // 0
            ErrorEmptyString,       // 1
            ErrorFileNotExist       // 2
        };
        #endregion

        #region Initialization
        [Initialization]
        public void __Init()
        {

        }
        #endregion

        #region Execution
        /// <summary>
        /// On a rising xEnable, checks the inputs and sets the MQTT settings for the IoT Hub (TLS
        /// on port 8883, client certificate authentication, user name
        /// "host/deviceId/?api-version=..." followed by strUserStr); a low xEnable clears the
        /// outputs.
        /// </summary>
        [Execution]
        public unsafe void __Process()
        {
            // While xEnable stays high, later cycles skip both branches, so later input changes
            // are ignored until xEnable has been low for at least one cycle.
            if (xEnable && !enable_pre)
            {
                xValid = false;
                xError = false;
                wDiag = (UInt16)DiagnosisValues.OK;
                // strUserStr is not checked; if it is empty it simply adds nothing to the user
                // name.
                if (strHostName->IsEmpty || strDeviceID->IsEmpty || strCAPath->IsEmpty || strCertPath->IsEmpty || strKeyPath->IsEmpty)
                {
                    xError = true;
                    wDiag = (UInt16)DiagnosisValues.ErrorEmptyString;
                }
                else if (!System.IO.File.Exists(strCAPath->ToString()) || !System.IO.File.Exists(strCertPath->ToString()) || !System.IO.File.Exists(strKeyPath->ToString()))
                {
                    xError = true;
                    wDiag = (UInt16)DiagnosisValues.ErrorFileNotExist;
                }
                else
                {
                    strMqttHostName->Init("ssl://" + strHostName->ToString() + ":8883");
                    strMqttClientID->Init(strDeviceID->ToString());
                    strMqttUserName->Init(strHostName->ToString() + "/" + strDeviceID->ToString() + "/" + dflt_fix_string + strUserStr->ToString());
                    // The password is cleared because login relies on the client certificate and
                    // key paths written below.
                    strMqttPassword->Empty();
                    strMqttCA->Init(strCAPath->ToString());
                    strMqttCert->Init(strCertPath->ToString());
                    strMqttKey->Init(strKeyPath->ToString());
                    xValid = true;
                }
            }
            else if (!xEnable)
            {
                xValid = false;
                xError = false;
                wDiag = (UInt16)DiagnosisValues.OK;
            }
            // This is stored last, so the next cycle's edge test compares against this cycle's
            // xEnable.
            enable_pre = xEnable;
        }
        #endregion
    }
}
