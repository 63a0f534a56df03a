/*
 * Marker attribute for fields, not inherited, carrying no data.
 */
using System;

namespace System
{
	[AttributeUsage(AttributeTargets.Field,Inherited=false)]
	public sealed class NonSerializedAttribute:Attribute
	{
		public NonSerializedAttribute()
		{
		}
	}
}
