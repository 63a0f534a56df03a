using System;

namespace Arp.System.Rsc.Services
{
	/// <summary>
	/// Tells the code generator to keep a hand-edited type.
	/// Generator metadata, no behaviour.
	/// </summary>
	[AttributeUsage(AttributeTargets.Enum)]
	public sealed class GeneratorDoNotOverwriteAttribute : Attribute
	{
	}
}
