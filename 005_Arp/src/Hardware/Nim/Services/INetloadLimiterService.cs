using System;

using Ade.CommonRemoting;
using Arp.System.Rsc.Services;

namespace Arp.Hardware.Nim.Services
{
	///<summary>
	///NetloadLimiter interface.
	///This function allows though the async packages exchanged with a master.
	///</summary>
	[Secure]
	[RemotingService("Arp")]
	public interface INetloadLimiterService
	{
		/// <summary>
		/// Retrieves the settings of the netload limiter on the specified network interface.
		/// </summary>
		/// <param name="networkInterface">Index of the network interface at which the netload limiter settings should be applied. Currently only network interface 0 (bus) is supported.</param>
		/// <param name="settings">Returns the settings of the netload limiter on the specified network interface.</param>
		/// <returns>An <see cref="NetloadLimiterErrorCode"/> that describes the state of the last netload limiter action.</returns>
		[RemotingMethod(1)]
		NetloadLimiterErrorCode GetSettings(
			byte networkInterface,
			out NetloadLimiterSettings settings
			);

		/// <summary>
		/// Applies the specified settings to the netload limiter on the specified network interface.
		/// </summary>
		/// <param name="networkInterface">Index of the network interface at which the netload limiter settings should be applied. Currently only network interface 0 (bus) is supported.</param>
		/// <param name="settings">Settings to apply to the netload limiter on the specified interface.</param>
		/// <returns>An <see cref="NetloadLimiterErrorCode"/> that describes the state of the last netload limiter action.</returns>
		[RemotingMethod(2)]
		NetloadLimiterErrorCode SetSettings(
			byte networkInterface,
			NetloadLimiterSettings settings
			);

		/// <summary>
		/// Sets the byte limit of the asynchronous communication on the specified network interface to the specified value.
		/// </summary>
		/// <param name="networkInterface">Index of the network interface at which the netload limiter settings should be applied. Currently only network interface 0 (bus) is supported.</param>
		/// <param name="limit">New byte limit.</param>
		/// <returns>An <see cref="NetloadLimiterErrorCode"/> that describes the state of the last netload limiter action.</returns>
		[RemotingMethod(3)]
		NetloadLimiterErrorCode SetByteLimit(
			byte networkInterface,
			uint limit
			);

		/// <summary>
		/// Sets the packet limit of the asynchronous protocol on the specified network interface to the specified value.
		/// </summary>
		/// <param name="networkInterface">Index of the network interface at which the netload limiter settings should be applied. Currently only network interface 0 (bus) is supported.</param>
		/// <param name="limit">New packet limit.</param>
		/// <returns>An <see cref="NetloadLimiterErrorCode"/> that describes the state of the last netload limiter action.</returns>
		[RemotingMethod(4)]
		NetloadLimiterErrorCode SetPacketLimit(
			byte networkInterface,
			ushort limit
			);

		/// <summary>
		/// Enables the byte limiter on the specified network interface.
		/// </summary>
		/// <param name="networkInterface">Index of the network interface at which the netload limiter settings should be applied. Currently only network interface 0 (bus) is supported.</param>
		/// <returns>An <see cref="NetloadLimiterErrorCode"/> that describes the state of the last netload limiter action.</returns>
		[RemotingMethod(5)]
		NetloadLimiterErrorCode EnableByteLimiter(byte networkInterface);

		/// <summary>
		/// Disables the byte limiter on the specified network interface.
		/// </summary>
		/// <param name="networkInterface">Index of the network interface at which the netload limiter settings should be applied. Currently only network interface 0 (bus) is supported.</param>
		/// <returns>An <see cref="NetloadLimiterErrorCode"/> that describes the state of the last netload limiter action.</returns>
		[RemotingMethod(6)]
		NetloadLimiterErrorCode DisableByteLimiter(byte networkInterface);

		/// <summary>
		/// Enables the packet limiter on the specified network interface.
		/// </summary>
		/// <param name="networkInterface">Index of the network interface at which the netload limiter settings should be applied. Currently only network interface 0 (bus) is supported.</param>
		/// <returns>An <see cref="NetloadLimiterErrorCode"/> that describes the state of the last netload limiter action.</returns>
		[RemotingMethod(7)]
		NetloadLimiterErrorCode EnablePacketLimiter(byte networkInterface);

		/// <summary>
		/// Disables the packet limiter on the specified network interface.
		/// </summary>
		/// <param name="networkInterface">Index of the network interface at which the netload limiter settings should be applied. Currently only network interface 0 (bus) is supported.</param>
		/// <returns>An <see cref="NetloadLimiterErrorCode"/> that describes the state of the last netload limiter action.</returns>
		[RemotingMethod(8)]
		NetloadLimiterErrorCode DisablePacketLimiter(byte networkInterface);

		/// <summary>
		/// Retrieves the state of the netload limiter on the specified network interface.
		/// </summary>
		/// <param name="networkInterface">Index of the network interface at which the netload limiter settings should be applied. Currently only network interface 0 (bus) is supported.</param>
		/// <param name="state">The current state of the async packets on the specified network interface.</param>
		/// <returns>An <see cref="NetloadLimiterErrorCode"/> that describes the state of the last netload limiter action.</returns>
		[RemotingMethod(9)]
		NetloadLimiterErrorCode GetState(
			byte networkInterface,
			out NetloadLimiterState state
			);
	}
}
