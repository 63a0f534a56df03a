/*
 * Names the two reset modes of an event: automatic (0) and manual (1).
 */
namespace System.Threading {
    public enum EventResetMode {
        AutoReset = 0,
        ManualReset = 1,
    }
}
