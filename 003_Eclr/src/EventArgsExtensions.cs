using System;

namespace Eclr
{
  /// <summary>
  /// Reads the download-change phase from the args of an ArpDomain event.
  /// </summary>
  public static class EventArgsExtensions
  {
    /// <summary>
    /// True while a download change is in its changing phase; false for any args that do not
    /// come from ArpDomain.
    /// </summary>
    public static bool GetIsChanging(this EventArgs e)
    {
      ArpDomainEventArgs args = e as ArpDomainEventArgs;
      return args != null && args.IsChanging;
    }
  }
}
