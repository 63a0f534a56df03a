using Ade.CommonRemoting;
using Arp.System.Rsc.Services;

namespace Arp.Device.Interface.Services
{
	/// <summary>
	/// IDeviceControlService.
	/// Provides some functions to control target device.
	/// </summary>
	[Secure]
	[RemotingService("Arp")]
	public interface IDeviceControlService
	{
		/// <summary>
		/// Start restart of target device.
		/// </summary>
		[RemotingMethod(1)]
		void RestartDevice();

		/// <summary>
		/// Reset all settings of target device to factory defaults..
		/// </summary>
		/// <param name="resetType">Requested reset type.</param>
		[RemotingMethod(2)]
		AccessErrorCode ResetToFactoryDefaults(ushort resetType);

		/// <summary>
		/// Start update of firmware of target device.
		/// </summary>
		/// <param name="updateType">Requested update type.</param>
		[RemotingMethod(3)]
		AccessErrorCode StartFirmwareUpdate(ushort updateType);
	}
}
