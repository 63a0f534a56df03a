using System;

namespace Eclr
{
  /// <summary>
  /// An assembly-level attribute that takes LibraryModes flags; the constructor keeps nothing.
  /// </summary>
  [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
  [Managed]
  public sealed class NativeDllFlagsAttribute : System.Attribute
  {
    /// <summary>
    /// Default and DomainAffinityShared are both 0, and DownloadChangeSupport (0x3) includes the
    /// DomainAffinityExplicit bit (0x1).
    /// </summary>
    [Flags]
    public enum LibraryModes {
      Default = 0x00,
      DomainAffinityShared = 0x00,
      DomainAffinityExplicit = 0x01,
      DownloadChangeSupport = 0x3,
      FileAffinityBootImage = 0x4,
      ArpIecComponent = 0x8
    };

    public NativeDllFlagsAttribute(LibraryModes modes) {}
  }
}
