namespace Arp.Io.Interbus.Services
{
	/// <summary>
	/// Configuration information of an InterBus Master device.
	/// </summary>
	public struct DeviceConfiguration
	{
		/// <summary>
		/// Device number.
		/// <br/>0xFFFF: device missing
		/// </summary>
		public ushort DeviceNumber;

		/// <summary>
		/// Device code.
		/// </summary>
		public ushort DeviceCode;

		/// <summary>
		/// Device level.
		/// <br/>n
		/// </summary>
		public ushort DeviceLevel;

		/// <summary>
		/// Group number.
		/// </summary>
		public ushort GroupNumber;

		/// <summary>
		/// Instantiates a new <see cref="DeviceConfiguration"/> object with the specified 
		/// <paramref name="deviceNumber"/>, <paramref name="deviceCode"/>, <paramref name="deviceLevel"/> and 
		/// <paramref name="groupNumber"/>
		/// </summary>
		/// <param name="deviceNumber">Device number.</param>
		/// <param name="deviceCode">Device code.</param>
		/// <param name="deviceLevel">Device level.</param>
		/// <param name="groupNumber">Group number.</param>
		public DeviceConfiguration(ushort deviceNumber, ushort deviceCode, ushort deviceLevel, ushort groupNumber)
		{
			// The constructor sets every field, so no field is left at its default. A
			// default-constructed value has DeviceNumber 0, not the 0xFFFF that marks a missing
			// device, so an unset entry cannot be told apart from device number 0.
			this.DeviceNumber = deviceNumber;
			this.DeviceCode = deviceCode;
			this.DeviceLevel = deviceLevel;
			this.GroupNumber = groupNumber;
		}
	}
}
