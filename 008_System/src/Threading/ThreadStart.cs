/*
 * Delegate type for a thread entry method with no argument and no result.
 */
namespace System.Threading {
    public delegate void ThreadStart();
}
