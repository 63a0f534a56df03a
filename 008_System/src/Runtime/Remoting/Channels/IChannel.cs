namespace System.Runtime.Remoting.Channels {
    public interface IChannel {
    }
}
