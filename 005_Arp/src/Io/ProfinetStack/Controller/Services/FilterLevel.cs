using Arp.System.Rsc.Services;

namespace Arp.Io.ProfinetStack.Controller.Services
{
	/// <summary>
	/// Value and description of a filter level
	/// </summary>
	[Compatibility("22.0")]
	public enum FilterLevel: int
	{
		/// <summary>
		/// The numbers are explicit and cross the remoting boundary, so do not renumber them.
		/// </summary>
		None = 0,
		AR = 1,
		Module = 2,
		Submodule = 3,
		Channel = 4,
		NodeID = 5,
	}
}
