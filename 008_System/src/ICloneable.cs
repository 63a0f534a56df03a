namespace System {
    public interface ICloneable {
    }
}
