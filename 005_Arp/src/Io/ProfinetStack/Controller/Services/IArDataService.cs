using System;
using Ade.CommonRemoting;
using Arp.System.Rsc.Services;

namespace Arp.Io.ProfinetStack.Controller.Services
{
	///<summary>
	///IArDataService.
	///Provides functions to access Ar data.
	///</summary>
	[Secure]
	[RemotingService("Arp")]
	public interface IArDataService
	{
		///<summary>
		///Returns information about all ARs which currently are registered within the 
		///respective local communications process. Only AR related information is returned.
		///</summary>
		///<returns>Array of the type <see cref="ArInfo"/> containing AR information.
		///</returns>
		[RemotingMethod(1)]
		[return: GenerateAs(typeof(global::System.Collections.Generic.IEnumerator<ArInfo>))]
		ArInfo[] GetAllArInfo();

		///<summary>
		///Returns list of all AR attributes.
		///</summary>
		///<param name="arUserId">AR user ID.</param>
		///<returns>Array of strings, where each element contains an attribute name.</returns>
		[RemotingMethod(2)]
		[return: GenerateAs(typeof(global::System.Collections.Generic.IEnumerator<String>))]
		[return: AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 256)]
		String[] GetAllArAttributeNames(UInt16 arUserId);

		///<summary>
		///Returns the value of the specified AR attribute name.
		///</summary>
		///<param name="arUserId">The AR user ID.</param>
		///<param name="attributeName">Name of the attribute. <seealso cref="Ade.Hardware.Profinet.Controller.AR" /></param>
		///<returns>The value of the attribute.</returns>
		[RemotingMethod(3)]
		ArDataResult GetAttributeValue(
			UInt16 arUserId,
			[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 256)]
			String attributeName);

		///<summary>
		///Returns of the values for the specific AR attribute.
		///</summary>
		///<param name="arUserId">The AR user ID.</param>
		///<param name="attributeName">Array of attribute names.</param>
		///<returns>Array of the type <see cref="ArDataResult" />, where each element contains attribute name and its attribute value.</returns>
		[RemotingMethod(4)]
		[return: GenerateAs(typeof(global::System.Collections.Generic.IEnumerator<ArDataResult>))]
		ArDataResult[] GetAttributeValues(
			UInt16 arUserId,
			[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 256)]
			[GenerateAs(typeof(global::System.Collections.Generic.IEnumerator<String>))]
			String[] attributeName);

		///<summary>
		///Returns the value of the AR diagnosis.
		///</summary>
		///<param name="arUserId">The AR user ID.</param>
		///<returns>Diagnosis info from the PN stack.</returns>
		[RemotingMethod(5)]
		DiagnosticResult[] GetArDiagnosis(
			UInt16[] arUserId);
	}
}
