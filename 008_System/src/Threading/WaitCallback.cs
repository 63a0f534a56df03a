/*
 * Delegate type for a callback that receives one state object and returns nothing.
 */
namespace System.Threading {
    public delegate void WaitCallback(object state);
}
