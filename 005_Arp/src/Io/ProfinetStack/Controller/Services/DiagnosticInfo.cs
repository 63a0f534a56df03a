using System;

namespace Arp.Io.ProfinetStack.Controller.Services
{
	/// <summary>
	/// Diagnostic Information of the AR.
	/// </summary>
	public struct DiagnosticInfo
	{
		/// <summary>
		/// AR user ID.
		/// </summary>
		public UInt16 ArUserId;

		/// <summary>
		/// Diag-Code of the PN stack.
		/// </summary>
		public UInt16 DiagCode;
	}

}
