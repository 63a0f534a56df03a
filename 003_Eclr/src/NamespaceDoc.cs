/*
 * An empty class, marked Managed, with no members.
 */
namespace Eclr
{
  [Managed]
  class NamespaceDoc
  {
  }
}
