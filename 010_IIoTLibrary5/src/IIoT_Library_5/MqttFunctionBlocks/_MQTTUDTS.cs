/*
 * Defines the plain MQTT data structures: a method status with busy, done and error flags, a state
 * number and diagnostics; connect options that nest SSL and will options; received-message info;
 * and a diagnostics record with two WORD codes and a text. Each Init calls ctor on its own
 * IecString80 fields and calls Init on every nested structure. Calling
 * MQTT_UDT_CONNECT_OPTIONS.Init or MQTT_UDT_METHOD_STATUS.Init therefore prepares all the strings
 * nested below it. The flags, integers and strings are stored here as given; none of these
 * structures checks or converts them.
 */
using System;
using Iec61131.Engineering.Prototypes.Variables;
using Iec61131.Engineering.Prototypes.Methods;
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Diagnostics;
using Iec61131.Engineering.Prototypes.Types;
using System.Iec61131Lib;
using Eclr;

namespace IIoT_Library_5.MqttFunctionBlocks
{
    [Native()]
    [Structure()]
    public struct MQTT_UDT_METHOD_STATUS
    {
        /// <summary>
        /// Only the nested diagnostics needs setup, because the flags and the state are value
        /// types.
        /// </summary>
        [Initialization()]
        public void Init()
        {
            udtDiag.Init();
        }

        public bool xBusy;

        public bool xDone;

        public bool xError;

        public UInt32 iState;

        public MQTT_UDT_DIAGNOSTICS udtDiag;
    }

    [Native()]
    [Structure()]
    public struct MQTT_UDT_SSL_OPTIONS 
    {   
        [Initialization()]
        public void Init()
        {
            // Every IecString80 member gets its ctor call here, so a string field added later also
            // needs a line in this method.
            anyAlpnPort.ctor();
            strTrustStore.ctor();
            strKeyStore.ctor();
            strPrivateKey.ctor();
            strPrivateKeyPassword.ctor();
            strEnabledCipherSuites.ctor();
        }

        public IecString80 anyAlpnPort;

        public IecString80 strTrustStore;

        public IecString80 strKeyStore;

        public IecString80 strPrivateKey;

        public IecString80 strPrivateKeyPassword;

        public IecString80 strEnabledCipherSuites;

        public bool xEnableServerCertAuth;
    }

    [Native()]
    [Structure()]
    public struct MQTT_UDT_WILL_OPTIONS 
    {
        [Initialization()]
        public void Init()
        {
            strTopic.ctor();
            strPayload.ctor();
        }

        public IecString80 strTopic;

        public IecString80 strPayload;

        public Int32 diQos;

        public bool xRetained;
    }

    [Native()]
    [Structure()]
    public struct MQTT_UDT_CONNECT_OPTIONS
    {
        [Initialization()]
        public void Init()
        {
            udtSsl.Init();
            udtWill.Init();
        }

        public bool xUseSslOptions;

        public MQTT_UDT_SSL_OPTIONS udtSsl;

        public bool xUseWillOptions;

        public MQTT_UDT_WILL_OPTIONS udtWill;

        public Int32 diConnectTimeout;

        public Int32 diKeepAliveInterval;

        public Int32 diMaxInflight;

        public Int32 diMqttVersion;

        public Int32 diMinRetryInterval;

        public Int32 diMaxRetryInterval;

        public bool xAutomaticReconnect;

        public bool xCleanSession;
    }

    [Native()]
    [Structure()]
    public struct MQTT_UDT_MESSAGE_INFO
    {
        /// <summary>
        /// The body is empty because every field is a value type, so there is no string to
        /// construct.
        /// </summary>
        [Initialization()]
        public void Init()
        {

        }

        public UInt32 udiLength;

        public Int32 diQos;

        public bool xDuplicate;

        public bool xRetained;
    }

    [Native()]
    [Structure()]
    public struct MQTT_UDT_DIAGNOSTICS
    {
        [Initialization()]
        public void Init()
        {
            strDiagMsg.ctor();
        }

        /// <summary>
        /// The WORD data type exposes this UInt16 to the IEC side as a bit-string WORD rather than
        /// as an unsigned integer.
        /// </summary>
        [DataType("WORD")]
        public UInt16 wDiagCode;

        [DataType("WORD")]
        public UInt16 wAddDiagCode;

        public IecString80 strDiagMsg;
    }
}
