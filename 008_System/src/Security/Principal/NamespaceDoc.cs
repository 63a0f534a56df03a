/*
 * Empty internal placeholder class in the principal namespace; it has no members.
 */
namespace System.Security.Principal{
	internal class NamespaceDoc{}
}
