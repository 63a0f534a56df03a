/*
 * Declares a void delegate type that receives an IAsyncResult.
 */
namespace System {
    public delegate void AsyncCallback(IAsyncResult ar);
}
