/*
 * Holds the -1 value that stands for an unbounded wait, as milliseconds and as a TimeSpan.
 */
namespace System.Threading
{
 public static class Timeout
 {
  public const int Infinite = -1;
  /// <summary>
  /// Built as -1 milliseconds.
  /// </summary>
  public static readonly TimeSpan InfiniteTimeSpan = new TimeSpan(Timeout.Infinite * TimeSpan.TicksPerMillisecond);
 }
}
