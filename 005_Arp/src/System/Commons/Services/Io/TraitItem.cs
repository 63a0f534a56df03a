namespace Arp.System.Commons.Services.Io
{
	/// <summary>
	/// One trait of a file written by <see cref="IFileService.Write"/>.
	/// The callers pass none, so no fields are declared.
	/// </summary>
	public struct TraitItem
	{
	}
}
