/*
 * Attribute that records, as an EditorBrowsableState, whether a member should appear in editor
 * listings. Equality compares only that state, and GetHashCode returns the state's integer value,
 * so attributes that are equal also hash alike.
 */
using System;

namespace System.ComponentModel {
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct
        | AttributeTargets.Enum | AttributeTargets.Constructor
        | AttributeTargets.Method | AttributeTargets.Property
        | AttributeTargets.Field | AttributeTargets.Event
        | AttributeTargets.Interface | AttributeTargets.Delegate)]
    public sealed class EditorBrowsableAttribute : Attribute {
        private EditorBrowsableState browsableState;

        /// <summary>
        /// Without an argument the state defaults to Always.
        /// </summary>
        public EditorBrowsableAttribute() {
            browsableState = EditorBrowsableState.Always;
        }

        public EditorBrowsableAttribute(EditorBrowsableState state) {
            browsableState = state;
        }

        public EditorBrowsableState State {
            get { return browsableState; }
        }

        /// <summary>
        /// A reference-equal object returns true at once; null or an object of any other type
        /// yields false.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj == this) {
                return true;
            }

            bool result = false;
            EditorBrowsableAttribute eba = obj as EditorBrowsableAttribute;
            if (eba != null) {
                result = (eba.browsableState == browsableState);
            }

            return result;
        }

        public override int GetHashCode() {
            return (int)browsableState;
        }
    }
}
