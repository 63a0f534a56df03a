namespace Eclr
{
  /// <summary>
  /// Culture a domain starts with (see Environment.SetInitialCulture).
  /// </summary>
  public enum CultureId
  {
    Invariant = 0
  }
}
