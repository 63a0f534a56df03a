using System;

namespace Eclr
{
  /// <summary>
  /// Args of the ArpDomain events; IsChanging is true while a download change is in its changing
  /// phase.
  /// </summary>
  internal class ArpDomainEventArgs : EventArgs
  {
    internal ArpDomainEventArgs(bool isChanging)
    {
      IsChanging = isChanging;
    }

    internal bool IsChanging { get; private set; }
  }
}
