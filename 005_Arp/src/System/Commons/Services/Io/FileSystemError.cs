namespace Arp.System.Commons.Services.Io
{
	/// <summary>
	/// Result of a file system operation.
	/// None and Success, AlreadyExists and Exists, AccessDenied and NoAccess are the same values.
	/// </summary>
	public enum FileSystemError : int
	{
		/// <summary>
		/// The operation succeeded.
		/// </summary>
		None = 0,
		/// <summary>
		/// The operation succeeded (same as <see cref="None"/>).
		/// </summary>
		Success = None,
		/// <summary>
		/// An unspecified error occurred.
		/// </summary>
		Unknown = 1,
		/// <summary>
		/// An argument, e.g. a path, is invalid.
		/// </summary>
		InvalidArgument = 2,
		/// <summary>
		/// A directory on the path does not exist.
		/// </summary>
		PathNotFound = 3,
		/// <summary>
		/// The parent directory of a path does not exist.
		/// </summary>
		ParentNotExist = 4,
		/// <summary>
		/// The source path does not exist.
		/// </summary>
		SourceNotExist = 5,
		/// <summary>
		/// The path already exists.
		/// </summary>
		AlreadyExists = 6,
		/// <summary>
		/// The path already exists (same as <see cref="AlreadyExists"/>).
		/// </summary>
		Exists = AlreadyExists,
		/// <summary>
		/// The destination exists and may not be replaced.
		/// </summary>
		ReplaceOrInsertNotAllowed = 7,
		/// <summary>
		/// Access to the path is denied.
		/// </summary>
		AccessDenied = 8,
		/// <summary>
		/// Access to the path is denied (same as <see cref="AccessDenied"/>).
		/// </summary>
		NoAccess = AccessDenied,
		/// <summary>
		/// Not enough memory for the operation.
		/// </summary>
		OutOfMemory = 9,
	}
}
