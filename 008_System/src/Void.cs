namespace System {
    /// <summary>
    /// The return type of a method that returns no value.
    /// </summary>
    public struct Void {
    }
}
