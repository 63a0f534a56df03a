using Arp.System.Rsc.Services;

namespace Arp.Io.ProfinetStack.Controller.Services
{
	/// <summary>
	/// Diagnosis Direction
	/// </summary>
	[Compatibility("22.0")]
	public enum DiagnosisDirection : ushort
	{
		/// <summary>
		/// Manufacturer specific
		/// </summary>
		ManufacturerSpecific = 0x00,

		/// <summary>
		/// Diagnosis information is referring to an input.
		/// </summary>
		Input = 0x2000,

		/// <summary>
		/// Diagnosis information is referring to an output.
		/// </summary>
		output = 0x4000,

		/// <summary>
		/// Diagnosis information is referring to an input and output.
		/// </summary>
		InputOutput = 0x6000,
	}
}
