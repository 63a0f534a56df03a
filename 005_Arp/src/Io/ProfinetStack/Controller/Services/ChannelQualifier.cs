/*
 * Qualifier bits of a channel diagnosis, held in a uint, with named groups that OR ranges of
 * single-bit members together.
 */
using Ade.CommonRemoting;
using Arp.System.Rsc.Services;

namespace Arp.Io.ProfinetStack.Controller.Services
{
	[Compatibility("22.0")]
	public enum ChannelQualifier : uint
	{
		/// <summary>
		/// Bits 0 to 2 have no member; the four groups below cover bits 3 to 31 without overlap.
		/// </summary>
		Qualifier3 = 1 << 3,
		Qualifier4 = 1 << 4,
		Qualifier5 = 1 << 5,
		Qualifier6 = 1 << 6,
		Qualifier7 = 1 << 7,
		Qualifier8 = 1 << 8,
		Qualifier9 = 1 << 9,
		Qualifier10 = 1 << 10,
		Qualifier11 = 1 << 11,
		Qualifier12 = 1 << 12,
		Qualifier13 = 1 << 13,
		Qualifier14 = 1 << 14,
		Qualifier15 = 1 << 15,
		Qualifier16 = 1 << 16,
		Qualifier17 = 1 << 17,
		Qualifier18 = 1 << 18,
		Qualifier19 = 1 << 19,
		Qualifier20 = 1 << 20,
		Qualifier21 = 1 << 21,
		Qualifier22 = 1 << 22,
		Qualifier23 = 1 << 23,
		Qualifier24 = 1 << 24,
		Qualifier25 = 1 << 25,
		Qualifier26 = 1 << 26,
		Qualifier27 = 1 << 27,
		Qualifier28 = 1 << 28,
		Qualifier29 = 1 << 29,
		Qualifier30 = 1 << 30,
		/// <summary>
		/// 1U is needed here because the int 1 &lt;&lt; 31 is negative and cannot convert to the
		/// uint base type.
		/// </summary>
		Qualifier31 = 1U << 31,

		/// <summary>
		/// Qualifier 0 - 2 are always set.
		/// </summary>
		Normal = 0,

		/// <summary>
		/// Advice is bits 3 to 6, which is 0x78; OR with Normal, which is 0, adds no bit.
		/// </summary>
		Advice = Normal | Qualifier3 | Qualifier4 | Qualifier5 | Qualifier6,

		/// <summary>
		/// Qualifier 7 to 16
		/// </summary>
		MaintenanceRequired = Qualifier7 | Qualifier8 | Qualifier9 | Qualifier10 | Qualifier11 | Qualifier12 | Qualifier13 | Qualifier14 | Qualifier15 | Qualifier16,

		/// <summary>
		/// Qualifier 17 to 26
		/// </summary>
		MaintenanceDemanded = Qualifier17 | Qualifier18 | Qualifier19 | Qualifier20 | Qualifier21 | Qualifier22 | Qualifier23 | Qualifier24 | Qualifier25 | Qualifier26,

		/// <summary>
		/// Qualifier 27 to 31
		/// </summary>
		Fault = Qualifier27 | Qualifier28 | Qualifier29 | Qualifier30 | Qualifier31
	}

}
