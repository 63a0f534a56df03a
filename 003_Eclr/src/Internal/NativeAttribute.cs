namespace Eclr.Internal
{
  /// <summary>
  /// Marks the natives of the System library, as Eclr.NativeAttribute does in this one, and on
  /// the same targets.
  /// </summary>
  [Skip]
  public class NativeAttribute : Eclr.NativeAttribute
  {
  }
}
