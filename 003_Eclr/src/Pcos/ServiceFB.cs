namespace Eclr.Pcos
{
  /// <summary>
  /// A function block with work to run outside the task cycle: once announced with
  /// ServiceThread.AnnounceService, its __cb runs on the service thread.
  /// </summary>
  public abstract class ServiceFB
  {
    /// <summary>
    /// Called on the service thread for each announcement.
    /// </summary>
    public virtual void __cb()
    {
    }
  }
}
