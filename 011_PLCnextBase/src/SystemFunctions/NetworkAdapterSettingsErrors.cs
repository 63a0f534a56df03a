/*
 * Network adapter setting errors; the network address and broadcast address codes add 4096 or 8192
 * to InvalidIp's 16.
 */
namespace PLCnextBase.SystemFunctions
{
	internal enum NetworkAdapterSettingsErrors
	{
		
		NetworkAdapterNotFound = 1,
		
		MacNotConfigurable = 2,
		
		InvalidIp = 16,
		
		InvalidSubnetmask = 32,
		
		InvalidGateway = 64,
		
		InvalidDns = 128,
		
		IpIsNetworkAddress = 4112,
		
		IpIsBroadcastAddress = 8208,
	}
}
