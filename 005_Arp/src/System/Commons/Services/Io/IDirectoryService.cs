using Ade.CommonRemoting;
using Arp.System.Rsc.Services;

namespace Arp.System.Commons.Services.Io
{
	/// <summary>
	/// IDirectoryService.
	/// Provides directory operations on the file system of target device.
	/// </summary>
	[Secure]
	[RemotingService("Arp")]
	public interface IDirectoryService
	{
		/// <summary>
		/// Checks whether a directory exists.
		/// </summary>
		/// <param name="path">Path of the directory.</param>
		/// <returns><see langword="true"/> if the path is an existing directory.</returns>
		[RemotingMethod(1)]
		bool Exists(
			[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
			string path
			);

		/// <summary>
		/// Creates a directory.
		/// </summary>
		/// <param name="path">Path of the directory.</param>
		/// <returns>A <see cref="FileSystemError"/> that describes the result.</returns>
		[RemotingMethod(2)]
		FileSystemError Create(
			[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
			string path
			);

		/// <summary>
		/// Copies a directory with its content.
		/// </summary>
		/// <param name="sourcePath">Path of the directory to copy.</param>
		/// <param name="destinationPath">Path of the copy.</param>
		/// <param name="overwrite">Replaces existing files at the destination.</param>
		/// <returns>A <see cref="FileSystemError"/> that describes the result.</returns>
		[RemotingMethod(3)]
		FileSystemError Copy(
			[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
			string sourcePath,
			[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
			string destinationPath,
			bool overwrite
			);

		/// <summary>
		/// Moves a directory with its content.
		/// </summary>
		/// <param name="sourcePath">Path of the directory to move.</param>
		/// <param name="destinationPath">New path of the directory.</param>
		/// <param name="overwrite">Replaces an existing destination; otherwise <see cref="FileSystemError.ReplaceOrInsertNotAllowed"/> is returned.</param>
		/// <returns>A <see cref="FileSystemError"/> that describes the result.</returns>
		[RemotingMethod(4)]
		FileSystemError Move(
			[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
			string sourcePath,
			[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
			string destinationPath,
			bool overwrite
			);
	}
}
