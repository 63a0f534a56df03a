/*
 * Attribute allowed on types, members, interfaces and delegates, not inherited; neither
 * constructor stores anything.
 */
using System;

using Eclr.Internal;

namespace System
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate, Inherited=false)]
	public class ObsoleteAttribute : Attribute
	{
        public ObsoleteAttribute()
	    {
	    }

	    /// <summary>
	    /// The message argument is accepted but not kept.
	    /// </summary>
	    public ObsoleteAttribute(string message)
	    {
	    }
	}
}
