/*
 * Event data holding the name of a changed property, fixed at construction; PropertyName is
 * virtual, so subclasses can override it.
 */
using System;

namespace System.ComponentModel {
	public class PropertyChangedEvent : EventArgs {
		private readonly string propertyName;

        public virtual string PropertyName 
		{
            get { return propertyName; }
        }

        public PropertyChangedEvent(string propertyName)
		{
			this.propertyName = propertyName;
		}
	}
}
