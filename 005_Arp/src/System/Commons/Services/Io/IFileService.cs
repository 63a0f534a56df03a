using System.IO;
using Ade.CommonRemoting;
using Arp.System.Rsc.Services;

namespace Arp.System.Commons.Services.Io
{
	/// <summary>
	/// IFileService.
	/// Provides file operations on the file system of target device.
	/// </summary>
	[Secure]
	[RemotingService("Arp")]
	public interface IFileService
	{
		/// <summary>
		/// Checks whether a file exists.
		/// </summary>
		/// <param name="path">Path of the file.</param>
		/// <returns><see langword="true"/> if the path is an existing file.</returns>
		[RemotingMethod(1)]
		bool Exists(
			[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
			string path
			);

		/// <summary>
		/// Moves a file.
		/// </summary>
		/// <param name="createDirectory">Creates the destination directory if it does not exist.</param>
		/// <param name="overwrite">Replaces an existing destination file; otherwise <see cref="FileSystemError.ReplaceOrInsertNotAllowed"/> is returned.</param>
		/// <param name="sourcePath">Path of the file to move.</param>
		/// <param name="destinationPath">New path of the file.</param>
		/// <returns>A <see cref="FileSystemError"/> that describes the result.</returns>
		[RemotingMethod(2)]
		FileSystemError Move(
			bool createDirectory,
			bool overwrite,
			[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
			string sourcePath,
			[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
			string destinationPath
			);

		/// <summary>
		/// Writes a file from a stream.
		/// </summary>
		/// <param name="path">Path of the file.</param>
		/// <param name="overwrite">Replaces an existing file.</param>
		/// <param name="traits">Traits of the file.</param>
		/// <param name="data">Content of the file, read from its current position to its end.</param>
		/// <returns>A <see cref="FileSystemError"/> that describes the result.</returns>
		[RemotingMethod(3)]
		FileSystemError Write(
			[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 512)]
			string path,
			bool overwrite,
			TraitItem[] traits,
			Stream data
			);
	}
}
