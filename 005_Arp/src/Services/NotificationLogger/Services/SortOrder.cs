namespace Arp.Services.NotificationLogger.Services
{
	/// <summary>
	/// Order of the stored notifications returned.
	/// Its values are not used by the libraries, so none is declared.
	/// </summary>
	public enum SortOrder : int
	{
	}
}
