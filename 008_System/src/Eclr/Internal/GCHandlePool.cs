namespace Eclr.Internal {
    /// <summary>
    /// The VM's pool of GC handles. Array.cs names it in a using alias only.
    /// </summary>
    [Native]
    internal static class GCHandlePool {
    }
}
