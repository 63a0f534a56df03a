namespace Pcos
{
  /// <summary>
  /// Holds the top-level Pcos namespace that function-block libraries import. It has no members.
  /// </summary>
  [Eclr.Managed]
  class NamespaceDoc
  {
  }
}
