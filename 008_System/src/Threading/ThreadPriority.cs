/*
 * Declares only the normal thread priority, with the value 2.
 */
namespace System.Threading {
    public enum ThreadPriority {
        Normal = 2,
    }
}
