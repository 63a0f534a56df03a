namespace System.Runtime.Serialization {
    [Flags]
    public enum StreamingContextStates {
    }
}
