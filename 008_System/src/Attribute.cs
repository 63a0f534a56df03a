namespace System {
    /// <summary>
    /// Base class of all custom attributes.
    /// </summary>
    public abstract class Attribute {
        protected Attribute() {}
    }
}
