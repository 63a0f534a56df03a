namespace System.Threading {
    /// <summary>
    /// Bit flags in the nine low bits of the VM's thread state; the abort states lie above the
    /// running ones.
    /// </summary>
    [Flags]
    public enum ThreadState {
        Running = 0,
        Unstarted = 8,
        Stopped = 16,
        AbortRequested = 128,
    }
}
