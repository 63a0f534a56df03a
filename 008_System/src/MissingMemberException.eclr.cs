/*
 * Extends MemberAccessException with optional class and member names. When a class name is set,
 * Message is built from those names instead of the stored message.
 */
using System;

namespace System
{
    public class MissingMemberException : MemberAccessException {
        protected string ClassName;
        protected string MemberName;
        
        public override string Message {
            get 
            {
                // ClassName is null unless the two-string constructor set it. For example, "Foo"
                // and "Bar" give "Foo.Bar()", and a null member name gives "Foo.()".
                if (ClassName == null)
                    return base.Message;
                else
                    return (ClassName + "." + MemberName + "()");
            }
        }
    
        public MissingMemberException() {
        }

        public MissingMemberException(string message) : base(message) {
        }

        public MissingMemberException(string message, Exception inner) : base(message, inner) {
        }

        /// <summary>
        /// Sets only the names; the base message stays at its default, since Message ignores it
        /// whenever ClassName is non-null.
        /// </summary>
        public MissingMemberException(string className, string memberName) {
            this.ClassName = className;
            this.MemberName = memberName;
        }
    }  // End of MissingMemberException
}
