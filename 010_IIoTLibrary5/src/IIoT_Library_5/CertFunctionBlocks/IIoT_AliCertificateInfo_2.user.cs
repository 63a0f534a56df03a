using Eclr;
using Iec61131.Engineering.Prototypes.Methods;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;
using System.Iec61131Lib;
using DotnetTypes = System;

namespace IIoT_Library_5.CertFunctionBlocks
{
	#region Function Block IIoT_AliCertificateInfo_2 Source Code // #v31

	// User defined functionality 	// #LOCATION_METHOD
	public partial class IIoT_AliCertificateInfo_2 
	{
	}
	#endregion // #KEEP
}
