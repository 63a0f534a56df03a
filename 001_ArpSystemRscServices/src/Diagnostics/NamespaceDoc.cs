namespace Arp.System.Rsc.Diagnostics
{
  /// <summary>
  /// Holds the Arp.System.Rsc.Diagnostics namespace that the service consumers import. It has no
  /// members.
  /// </summary>
  class NamespaceDoc
  {
  }
}
