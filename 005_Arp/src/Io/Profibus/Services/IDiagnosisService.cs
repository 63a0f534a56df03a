using System;
using Ade.CommonRemoting;
using Arp.System.Rsc.Services;

namespace Arp.Io.Profibus.Services
{
	/// <summary>
	/// IDiagnosisService.
	/// </summary>
	[Secure]
	[RemotingService("Arp")]
	public interface IDiagnosisService
	{
		/// <summary>
		/// Read the error status code and station diagnosis of a profibus device.
		/// </summary>
		/// <param name="stationAddress">Device address of slave station</param>
		/// <param name="stationDiagnoseItem">Station diagnosis item containing error status code and station diagnosis</param>
		/// <returns>Upon success the operation returns zero; otherwise returns a non-zero Windows error code.</returns>
		[RemotingMethod(1)]
		UInt32 ReadStationDiagnosisItem(
			byte stationAddress,
			out StationDiagnosisItem stationDiagnoseItem
			);

		/// <summary>
		/// Read the error status codes and station diagnosis of all profibus devices.
		/// </summary>
		/// <param name="stationDiagnoseItem">Station diagnosis items containing error status codes and station diagnosis</param>
		/// <returns>Upon success the operation returns zero; otherwise returns a non-zero Windows error code.</returns>
		[RemotingMethod(2)]
		UInt32 ReadStationDiagnosisItems(
			out StationDiagnosisItem[] stationDiagnoseItem
			);

		/// <summary>
		/// Read system variables of the master node containing the global diagnosis data.
		/// </summary>
		/// <returns>Global Diagnosis Data</returns>
		[RemotingMethod(3)]
		SystemVariables GetSystemVariables();

		/// <summary>
		/// Get the addresses of currently available profibus devices.
		/// </summary>
		/// <returns>Station addresses</returns>
		[RemotingMethod(4)]
		Byte[] GetStationAddresses();
	}
}
