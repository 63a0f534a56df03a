using System;

namespace Arp.System.Rsc.Services
{
	/// <summary>
	/// Names the version since which a type keeps its values.
	/// Generator metadata, no behaviour.
	/// </summary>
	[AttributeUsage(AttributeTargets.Enum)]
	public sealed class CompatibilityAttribute : Attribute
	{
		/// <summary>
		/// Creates the attribute for the given version.
		/// </summary>
		/// <param name="version">Version, e.g. "22.0".</param>
		public CompatibilityAttribute(string version)
		{
		}
	}
}
