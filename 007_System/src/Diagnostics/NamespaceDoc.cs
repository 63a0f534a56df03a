/*
 * Holds only an empty internal class with no members or behavior.
 */
namespace System.Diagnostics {
    class NamespaceDoc { }
}
