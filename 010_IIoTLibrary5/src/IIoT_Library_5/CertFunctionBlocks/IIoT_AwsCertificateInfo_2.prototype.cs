using Eclr;
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Methods;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;
using System;
using System.Iec61131Lib;
using ctypes = System.Iec61131Lib;
using DotnetTypes = System;

namespace IIoT_Library_5.CertFunctionBlocks
{
	#region Function Block IIoT_AwsCertificateInfo_2
	[FunctionBlock()]
	public partial class IIoT_AwsCertificateInfo_2	// FunctionBlockM3 #LOCATION
	{

		#region Variables // #LOCATION_VARIABLES
		

		// Input variables

		[InputAttribute()]
		public bool xEnable;	// BOOL #LOCATION_VARIABLES


		// Output variables

		[OutputAttribute()]
		public bool xValid;	// BOOL #LOCATION_VARIABLES
		
		[OutputAttribute()]
		public bool xError;	// BOOL #LOCATION_VARIABLES
		
		/// <summary>
		/// wDiag is a WORD and holds values from DiagnosisValues.
		/// </summary>
		[OutputAttribute()]
		[DataType("WORD")]
		public UInt16 wDiag;	// WORD #LOCATION_VARIABLES


		// InOut variables

		[InOutAttribute()]
		public unsafe IecStringEx* strHostName;	// STRING #LOCATION_VARIABLES
		
		/// <summary>
		/// Every string here is an InOut pointer to caller storage. Results are written into the
		/// caller's variables.
		/// </summary>
		[InOutAttribute()]
		public unsafe IecStringEx* strDeviceID;	// STRING #LOCATION_VARIABLES
		
		[InOutAttribute()]
		public unsafe IecStringEx* strCAPath;	// STRING #LOCATION_VARIABLES
		
		[InOutAttribute()]
		public unsafe IecStringEx* strCertPath;	// STRING #LOCATION_VARIABLES
		
		[InOutAttribute()]
		public unsafe IecStringEx* strKeyPath;	// STRING #LOCATION_VARIABLES
		
		[InOutAttribute()]
		public unsafe IecStringEx* strUserStr;	// STRING #LOCATION_VARIABLES
		
		/// <summary>
		/// The Mqtt-prefixed strings form a second set of host, client, credential and certificate
		/// values, separate from the fields above.
		/// </summary>
		[InOutAttribute()]
		public unsafe IecStringEx* strMqttHostName;	// STRING #LOCATION_VARIABLES
		
		[InOutAttribute()]
		public unsafe IecStringEx* strMqttClientID;	// STRING #LOCATION_VARIABLES
		
		[InOutAttribute()]
		public unsafe IecStringEx* strMqttUserName;	// STRING #LOCATION_VARIABLES
		
		[InOutAttribute()]
		public unsafe IecStringEx* strMqttPassword;	// STRING #LOCATION_VARIABLES
		
		[InOutAttribute()]
		public unsafe IecStringEx* strMqttCA;	// STRING #LOCATION_VARIABLES
		
		[InOutAttribute()]
		public unsafe IecStringEx* strMqttCert;	// STRING #LOCATION_VARIABLES
		
		[InOutAttribute()]
		public unsafe IecStringEx* strMqttKey;	// STRING #LOCATION_VARIABLES

		#endregion


		#region VBFA-compatible Arrays // #KEEP
		#endregion // #KEEP

		#region Initialization // #KEEP
		// Function block initialization
		[InitializationAttribute()]
		public void __Init()
		{
			#region Automatic code generation // #KEEP

			#endregion // #KEEP
		}
		#endregion // #KEEP

		#region Execution // #KEEP
		// Function block execution
		[ExecutionAttribute()]
		public unsafe void __Process()
		{
			// On a rising xEnable the inputs are checked and the MQTT settings for the AWS IoT
			// endpoint (TLS on port 8883, client certificate authentication) are set; a low
			// xEnable clears the outputs.
			if (xEnable && !enable_pre)
			{
				xValid = false;
				xError = false;
				wDiag = (UInt16)DiagnosisValues.OK;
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
					// The user name is optional (strUserStr may be empty); the certificate
					// authenticates, so there is no password.
					strMqttUserName->Init(strUserStr->ToString());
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
			enable_pre = xEnable;
		}
		#endregion // #KEEP


		// function member declaration
		private enum DiagnosisValues : ushort
		{
			/// <summary>
			/// The enum is backed by ushort so its values fit the WORD output wDiag. The
			/// eight-digit hex literals must still stay below 0x10000.
			/// </summary>
			OK = 0x00000000,
			/// <summary>
			/// Nonzero values signal errors, and 0 alone means OK.
			/// </summary>
			ErrorEmptyString = 0x00000001,
			ErrorFileNotExist = 0x00000002,
		}

		// variable declaration
		private bool enable_pre = false;
	}
}
#endregion
