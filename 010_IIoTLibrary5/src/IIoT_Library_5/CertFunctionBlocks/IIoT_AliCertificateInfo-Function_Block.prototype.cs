using Eclr;
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Methods;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;
using System;
using System.Iec61131Lib;
using ctypes = System.Iec61131Lib;
using DotnetTypes = System;

#region Function Block IIoT_AliCertificateInfo_2

namespace IIoT_Library_5.CertFunctionBlocks
{
	[NativeAttribute()]
	[FunctionBlock()]
	public partial class IIoT_AliCertificateInfo_2	// FunctionBlockM3 #LOCATION
	{


		#region Variables // #LOCATION_VARIABLES

		// Input variables

		[InputAttribute()]
		public bool xEnable;	// BOOL #LOCATION_VARIABLES
		
		/// <summary>
		/// Product key, device name and device secret are each limited to STRING[80].
		/// </summary>
		[InputAttribute()]
		public IecString80 strProductKey;	// STRING[80] #LOCATION_VARIABLES
		
		[InputAttribute()]
		public IecString80 strDeviceName;	// STRING[80] #LOCATION_VARIABLES
		
		[InputAttribute()]
		public IecString80 strDeviceSecret;	// STRING[80] #LOCATION_VARIABLES


		// Output variables

		[OutputAttribute()]
		public bool xValid;	// BOOL #LOCATION_VARIABLES
		
		/// <summary>
		/// xError and wDiag are separate outputs, so a caller should check both.
		/// </summary>
		[OutputAttribute()]
		public bool xError;	// BOOL #LOCATION_VARIABLES
		
		[OutputAttribute()]
		[DataType("WORD")]
		public UInt16 wDiag;	// WORD #LOCATION_VARIABLES


		// InOut variables

		[InOutAttribute()]
		public unsafe IecStringEx* strClientId;	// STRING #LOCATION_VARIABLES
		
		/// <summary>
		/// The credential outputs are InOut pointers into caller-owned strings. The block writes
		/// into the caller's variables, so the caller must supply them.
		/// </summary>
		[InOutAttribute()]
		public unsafe IecStringEx* strUserName;	// STRING #LOCATION_VARIABLES
		
		[InOutAttribute()]
		public unsafe IecStringEx* strPassWord;	// STRING #LOCATION_VARIABLES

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
			// While xEnable is set, the MQTT credentials of the device follow its triple (direct
			// TCP connection, HMAC-SHA1 signature without timestamp): client id
			// "<productKey>.<deviceName>|securemode=3,signmethod=hmacsha1|", user name
			// "<deviceName>&<productKey>", password the hex HMAC-SHA1 over
			// "clientId<id>deviceName<deviceName>productKey<productKey>" keyed with the device
			// secret. An empty input gives xError with wDiag 1.
			xValid = false;
			xError = false;
			wDiag = 0;
			if (!xEnable)
			{
				return;
			}
			if (strProductKey.s.IsEmpty || strDeviceName.s.IsEmpty || strDeviceSecret.s.IsEmpty)
			{
				xError = true;
				wDiag = 1;
				return;
			}
			string productKey = strProductKey.ToString();
			string deviceName = strDeviceName.ToString();
			string clientId = productKey + "." + deviceName;
			string content = "clientId" + clientId + "deviceName" + deviceName + "productKey" + productKey;
			using (System.Security.Cryptography.HMACSHA1 hmac = new System.Security.Cryptography.HMACSHA1(System.Text.Encoding.UTF8.GetBytes(strDeviceSecret.ToString())))
			{
				strPassWord->Init(Convert.ToHexString(hmac.ComputeHash(System.Text.Encoding.UTF8.GetBytes(content))));
			}
			strClientId->Init(clientId + "|securemode=3,signmethod=hmacsha1|");
			strUserName->Init(deviceName + "&" + productKey);
			xValid = true;
		}
		#endregion // #KEEP

		#region Methods // #KEEP
		#region Methods // #LOCATION_METHOD
		#region Automatic code generation // #KEEP

		#endregion // #KEEP
		#endregion // #KEEP
		#endregion // #KEEP
	}
}
#endregion
