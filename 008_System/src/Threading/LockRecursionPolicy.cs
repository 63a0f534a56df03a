/*
 * Holds a single lock recursion policy, the one that allows recursion, numbered 1.
 */
namespace System.Threading {
    public enum LockRecursionPolicy {
        SupportsRecursion = 1,
    }
}
