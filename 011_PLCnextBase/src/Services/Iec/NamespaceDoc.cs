namespace PLCnextBase.Services.Iec
{
	/// <summary>
	/// Documents the namespace that the system function blocks import; it has no members.
	/// </summary>
	class NamespaceDoc
	{
	}
}
