/*
 * Bit flags for the state of an AR, one bit each for bits 0 to 10, so flags combine with OR; for
 * example NotConnected | DataInvalid is 3.
 */
using System;

namespace Arp.Io.ProfinetStack.Controller.Services
{
	///<summary>
	///AR status Flags.
	///</summary>
	[Flags]
	public enum ARStatus : ushort
	{
		None = 0,
		NotConnected = 1,
		DataInvalid = 1 << 1,
		DiagnosisAvailable = 1 << 2,
		ModuleDifferenceAvailable = 1 << 3,
		ARDeactived = 1 << 4,
		NeigborhoodInformationNotAvailable = 1 << 5,
		NeighboorhoodInformationNotUnique = 1 << 6,
		NameAlreadyUsed = 1 << 7,
		MaintenanceRequired = 1 << 8,
		MaintenanceDemanded = 1 << 9,
		DiagnosisInfoFound = 1 << 10,
	}
}
