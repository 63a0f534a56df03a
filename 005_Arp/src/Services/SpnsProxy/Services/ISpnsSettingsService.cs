using Ade.CommonRemoting;
using Arp.System.Rsc.Services;

namespace Arp.Services.SpnsProxy.Services
{
	/// <summary>
	/// ISpnsSettingsService.
	/// Reads and writes the settings of the SPNS.
	/// </summary>
	[Secure]
	[RemotingService("Arp")]
	public interface ISpnsSettingsService
	{
		/// <summary>
		/// Reads a setting.
		/// </summary>
		/// <param name="name">Name of the setting.</param>
		/// <param name="value">Value of the setting.</param>
		/// <param name="result">A <see cref="SpnsSettingResult"/> that describes the result.</param>
		[RemotingMethod(1)]
		void ReadSetting(
			string name,
			out byte[] value,
			out SpnsSettingResult result
			);

		/// <summary>
		/// Writes a setting.
		/// </summary>
		/// <param name="name">Name of the setting.</param>
		/// <param name="value">New value of the setting.</param>
		/// <param name="result">A <see cref="SpnsSettingResult"/> that describes the result.</param>
		[RemotingMethod(2)]
		void WriteSetting(
			string name,
			byte[] value,
			out SpnsSettingResult result
			);
	}
}
