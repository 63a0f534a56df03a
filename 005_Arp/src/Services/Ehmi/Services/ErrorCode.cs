namespace Arp.Services.Ehmi.Services
{
	/// <summary>
	/// Result of a string resource access.
	/// Its values are not used by the libraries, so none is declared.
	/// </summary>
	public enum ErrorCode : int
	{
	}
}
