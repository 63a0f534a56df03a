using System;

namespace Eclr
{
  /// <summary>
  /// Life cycle notifications of the PLC program in this domain. Only the runtime raises them:
  /// LoadPlc and SetupPlc when a program is loaded and set up, ResetPlc and UnloadPlc when it is
  /// reset and unloaded. During a download change the args say so (see GetIsChanging).
  /// </summary>
  public class ArpDomain
  {
    private static readonly ArpDomain instance = new ArpDomain();

    private ArpDomain()
    {
    }

    public static ArpDomain Instance
    {
      get { return instance; }
    }

    public event EventHandler LoadPlc;

    public event EventHandler SetupPlc;

    public event EventHandler ResetPlc;

    public event EventHandler UnloadPlc;

    internal void RaiseLoadPlc(bool isChanging)
    {
      Raise(LoadPlc, isChanging);
    }

    internal void RaiseSetupPlc(bool isChanging)
    {
      Raise(SetupPlc, isChanging);
    }

    internal void RaiseResetPlc(bool isChanging)
    {
      Raise(ResetPlc, isChanging);
    }

    internal void RaiseUnloadPlc(bool isChanging)
    {
      Raise(UnloadPlc, isChanging);
    }

    private void Raise(EventHandler handler, bool isChanging)
    {
      if (handler != null)
        handler(this, new ArpDomainEventArgs(isChanging));
    }
  }
}
