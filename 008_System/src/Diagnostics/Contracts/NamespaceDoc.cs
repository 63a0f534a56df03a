/*
 * Declares an empty internal class in System.Diagnostics.Contracts, with no members.
 */
namespace System.Diagnostics.Contracts {
	internal class NamespaceDoc {}
}
