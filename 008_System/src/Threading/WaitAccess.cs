namespace System.Threading {
    /// <summary>
    /// The wait handle kind passed to the VM when an event is created or opened by name (a mutex
    /// passes 2, a semaphore 3, a reader-writer lock 10).
    /// </summary>
    internal static class WaitAccess {
        internal const int Modify = 1;
    }
}
