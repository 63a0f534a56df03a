namespace Arp.System.Rsc.Services.Proxies
{
	/// <summary>
	/// Documents the namespace that the file system function blocks import; it has no members.
	/// </summary>
	class NamespaceDoc
	{
	}
}
