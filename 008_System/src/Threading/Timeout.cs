namespace System.Threading
{
 public static class Timeout
 {
  public const int Infinite = -1;
  /// <summary>
  /// Built from long.MaxValue ticks rather than as -1 milliseconds.
  /// </summary>
  public static readonly TimeSpan InfiniteTimeSpan = new TimeSpan(long.MaxValue);
 }
}
