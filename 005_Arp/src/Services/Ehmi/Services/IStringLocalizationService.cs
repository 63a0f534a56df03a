using Ade.CommonRemoting;
using Arp.System.Rsc.Services;

namespace Arp.Services.Ehmi.Services
{
	/// <summary>
	/// IStringLocalizationService.
	/// Reads and writes the localized text resources of the eHMI.
	/// </summary>
	[Secure]
	[RemotingService("Arp")]
	public interface IStringLocalizationService
	{
		/// <summary>
		/// Reads a text resource.
		/// </summary>
		/// <param name="languageId">Language of the text.</param>
		/// <param name="id">Identifier of the text.</param>
		/// <param name="text">The text.</param>
		/// <returns>An <see cref="ErrorCode"/> that describes the result.</returns>
		[RemotingMethod(1)]
		ErrorCode GetStringResource(
			string languageId,
			string id,
			out string text
			);

		/// <summary>
		/// Writes a text resource.
		/// </summary>
		/// <param name="languageId">Language of the text.</param>
		/// <param name="id">Identifier of the text.</param>
		/// <param name="text">The text.</param>
		/// <returns>An <see cref="ErrorCode"/> that describes the result.</returns>
		[RemotingMethod(2)]
		ErrorCode SetStringResource(
			string languageId,
			string id,
			string text
			);
	}
}
