using System;

namespace Arp.System.Commons.Services.Io
{
	/// <summary>
	/// Access permissions of a file or directory, with the bit values of the POSIX mode.
	/// </summary>
	[Flags]
	public enum Permissions : int
	{
		/// <summary>
		/// Owner may read.
		/// </summary>
		OwnerRead = 0x100,
		/// <summary>
		/// Owner may write.
		/// </summary>
		OwnerWrite = 0x080,
		/// <summary>
		/// Owner may execute.
		/// </summary>
		OwnerExecute = 0x040,
		/// <summary>
		/// Group may read.
		/// </summary>
		GroupRead = 0x020,
		/// <summary>
		/// Group may write.
		/// </summary>
		GroupWrite = 0x010,
		/// <summary>
		/// Group may execute.
		/// </summary>
		GroupExecute = 0x008,
		/// <summary>
		/// Others may read.
		/// </summary>
		OtherRead = 0x004,
		/// <summary>
		/// Others may write.
		/// </summary>
		OtherWrite = 0x002,
		/// <summary>
		/// Others may execute.
		/// </summary>
		OtherExecute = 0x001,
	}
}
