using System;

namespace Arp.Io.ProfinetStack.Controller.Services
{
	/// <summary>
	/// Differences regarding a specific AR
	/// </summary>
	public struct ArDifference
	{
		/// <summary>
		/// The AR user ID.
		/// </summary>
		public UInt16 ARUserID;

		/// <summary>
		/// Array of API informations.
		/// </summary>
		public APIDifference[] APIDifferences;
	}
}
