namespace System.Security.Principal {
	// NamespaceDoc class is only used to place attributes that
	// apply to the namespace itself.
	//
	internal class NamespaceDoc { }
}
