/*
 * Marker attribute for classes, structs, enums and delegates, not inherited, carrying no data.
 */
using System;

namespace System
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Delegate ,Inherited=false)]
	public sealed class SerializableAttribute:Attribute
	{
		public SerializableAttribute()
		{
		}
	}
}
