namespace Eclr
{
  /// <summary>
  /// Marks a type whose layout stays fixed across a download change. It has no members.
  /// </summary>
  public interface IDcgFixedTypeLayout
  {
  }
}
