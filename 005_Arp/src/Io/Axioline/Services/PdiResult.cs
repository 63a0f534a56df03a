namespace Arp.Io.Axioline.Services
{
	/// <summary>
	/// Result of an axioline acyclic communication service.
	/// </summary>
	public struct PdiResult
	{
		/// <summary>
		/// Service has been handled without any errors and host-internal aborts.
		/// </summary>
		public bool ServiceDone;
		/// <summary>
		/// Axioline errorcode.
		/// <br/>See: Axioline User Manuall for the IBS ISA G4 S63/SW Axiocontrol at chapter ERROR ANALYSIS.
		/// </summary>
		public ushort ErrorCode;
		/// <summary>
		/// Additional info with possibly further information about the error cause.
		/// </summary>
		public ushort AddInfo;
	}
}
