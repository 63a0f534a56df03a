/*
 * Declares an empty internal class in Eclr.Internal.Extensions, with no members.
 */
namespace Eclr.Internal.Extensions {
	internal class NamespaceDoc {}
}
