using System;

namespace Arp.Io.ProfinetStack.Controller.Services
{
	/// <summary>
	/// Differences regarding a specific API
	/// </summary>
	public struct APIDifference
	{
		/// <summary>
		/// The API ID.
		/// </summary>
		public UInt32 ID;

		/// <summary>
		/// Array of module information.
		/// </summary>
		public ModuleDifference[] ModuleDifferences;
	}
}
