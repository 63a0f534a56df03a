namespace Iec61131.Engineering.Prototypes.Attributes
{
    /// <summary>
    /// Callers only import this namespace and use none of its members; a namespace exists only
    /// while it holds a type, so this one is here for the using to compile.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
