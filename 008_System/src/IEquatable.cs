namespace System {
    public interface IEquatable<T> {
    }
}
