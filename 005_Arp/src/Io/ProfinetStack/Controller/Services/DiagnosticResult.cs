using Arp.System.Rsc.Services;

namespace Arp.Io.ProfinetStack.Controller.Services
{
	/// <summary>
	/// Information for the Diagnostics of an AR.
	/// </summary>
	public struct DiagnosticResult
	{
		/// <summary>
		/// Read PnDiagnosisInfo only when ErrorCode is None.
		/// </summary>
		public ArDataAccessError ErrorCode;
		public DiagnosticInfo PnDiagnosisInfo;
	}
}
