namespace Arp.Services.SpnsProxy.Services
{
	/// <summary>
	/// State of an SPNS firmware update.
	/// Its values are not used by the libraries, so none is declared.
	/// </summary>
	public enum SpnsFWUpdateStatus : int
	{
	}
}
