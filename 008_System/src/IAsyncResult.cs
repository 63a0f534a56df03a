namespace System {
    using System.Threading;

    public interface IAsyncResult {
        WaitHandle AsyncWaitHandle { get; }
    }
}
