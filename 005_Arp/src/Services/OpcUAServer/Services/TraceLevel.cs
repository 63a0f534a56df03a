namespace Arp.Services.OpcUAServer.Services
{
	/// <summary>
	/// Trace level of the OPC UA server, carried as one byte.
	/// Its values are not used by the libraries, so none is declared.
	/// </summary>
	public enum TraceLevel : byte
	{
	}
}
