/*
 * Adds one private constant to the IIoT_AwsCertificateInfo_2 function block: a URL query suffix
 * that selects an API version. None of the block's execution code shown here reads it.
 */
using Eclr;
using Iec61131.Engineering.Prototypes.Methods;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Custom;
using Pcos;
using System.Iec61131Lib;
using ctypes = System.Iec61131Lib;
using DotnetTypes = System;

namespace IIoT_Library_5.CertFunctionBlocks
{
	#region Function Block IIoT_AwsCertificateInfo2 Source Code // #v31

	// User defined functionality 	// #LOCATION_METHOD
	public partial class IIoT_AwsCertificateInfo_2 
	{
		private const string dflt_fix_string = "?api-version=2018-06-30";

	}
	#endregion // #KEEP
}
