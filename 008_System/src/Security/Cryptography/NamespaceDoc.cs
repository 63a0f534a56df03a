/*
 * Empty internal placeholder class in the cryptography namespace; it holds no code.
 */
namespace System.Security.Cryptography{
	internal class NamespaceDoc{}
}
