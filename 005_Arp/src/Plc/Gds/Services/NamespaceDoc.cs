namespace Arp.Plc.Gds.Services
{
	/// <summary>
	/// Documents the namespace that the file system function blocks import; it has no members.
	/// </summary>
	class NamespaceDoc
	{
	}
}
