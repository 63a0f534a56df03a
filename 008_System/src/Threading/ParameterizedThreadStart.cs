/*
 * Delegate type for a thread entry method that receives one object argument.
 */
namespace System.Threading {
    public delegate void ParameterizedThreadStart(object obj);
}
