using Ade.CommonRemoting;
using Arp.System.Rsc.Services;

namespace Arp.Plc.Domain.Services
{
	/// <summary>
	/// IPlcManagerService2.
	/// Controls the PLC of target device.
	/// No operation is used by the libraries, so none is declared.
	/// </summary>
	[Secure]
	[RemotingService("Arp")]
	public interface IPlcManagerService2
	{
	}
}
