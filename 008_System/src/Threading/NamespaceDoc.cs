namespace System.Threading
{
 /// <summary>
 /// The <see cref="System.Threading"/> namespace provides classes and interfaces
 /// that enable multithreaded programming.
 /// </summary>
 internal class NamespaceDoc
 {
 }
}
