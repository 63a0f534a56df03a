/*
 * Holds only an empty internal class with no members or behavior.
 */
namespace System.ComponentModel {
    class NamespaceDoc { }
}
