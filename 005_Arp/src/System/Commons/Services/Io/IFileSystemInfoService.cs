using Ade.CommonRemoting;
using Arp.System.Rsc.Services;

namespace Arp.System.Commons.Services.Io
{
	/// <summary>
	/// IFileSystemInfoService.
	/// Provides access to the properties of files and directories of target device.
	/// </summary>
	[Secure]
	[RemotingService("Arp")]
	public interface IFileSystemInfoService
	{
		/// <summary>
		/// Adds permissions to a file or directory.
		/// </summary>
		/// <param name="path">Path of the file or directory.</param>
		/// <param name="permissions">Permissions to add.</param>
		/// <returns>A <see cref="FileSystemError"/> that describes the result.</returns>
		[RemotingMethod(1)]
		FileSystemError AddPermissions(
			[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
			string path,
			Permissions permissions
			);

		/// <summary>
		/// Removes permissions from a file or directory.
		/// </summary>
		/// <param name="path">Path of the file or directory.</param>
		/// <param name="permissions">Permissions to remove.</param>
		/// <returns>A <see cref="FileSystemError"/> that describes the result.</returns>
		[RemotingMethod(2)]
		FileSystemError RemovePermissions(
			[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
			string path,
			Permissions permissions
			);
	}
}
