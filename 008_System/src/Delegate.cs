using Eclr.Internal;

namespace System {
    /// <summary>
    /// Base of all delegate types. Combining and removing build invocation lists inside the VM.
    /// </summary>
    [Native]
    public abstract class Delegate {
        [Managed]
        internal object m_target;
        [Managed]
        internal unsafe void* m_methodHndl;

        [Managed]
        protected unsafe Delegate(object target, void* methodHndl) {
            m_target = target;
            m_methodHndl = methodHndl;
        }

        public static Delegate Combine(Delegate a, Delegate b) {
            return null;
        }

        public static Delegate Remove(Delegate source, Delegate value) {
            return null;
        }
    }
}
