using System.Collections;

namespace System.Security.Cryptography {
	// NamespaceDoc class is only used to place attributes that
	// apply to the namespace itself.
	//
	internal class NamespaceDoc { }

	#region CryptoConfig class
	//
	// The CryptoConfig class provides an abstraction for algorithm
	// creation.
	//
	/// <summary>Provides programmatic access to a cryptographic configuration.</summary>
	/// <filterpriority>2</filterpriority>
	public class CryptoConfig {
		#region private static variables
		/// <summary>
		/// Maps registered algorithm names to their factories. It is filled once by the static
		/// constructor and only read afterwards.
		/// </summary>
		private static Hashtable providers;
		#endregion

		#region static public methods
		/// <summary>Creates a new instance of the specified cryptographic object.</summary>
		/// <returns>A new instance of the specified cryptographic object.</returns>
		/// <param name="name">Provides the cryptographic object name or fully qualified class name used to create the instance.</param>
		/// <filterpriority>1</filterpriority>
		public static object CreateFromName (string name)
		{
			if (name == null)
				throw new ArgumentNullException ();

			// Lookup uses the Hashtable's default string comparison, so names are case-sensitive.
			// An unknown name returns null rather than throwing.
			object o = providers [name];
			if (o == null)
				return null;

			ProviderItem item = (ProviderItem) o;
			// Each call invokes the factory delegate, so every request gets a new object.
			return item.Create ();
		}

		/// <summary>Creates a new instance of the specified cryptographic object. This method can also be used to create cryptographic objects with constructors that take arguments.</summary>
		/// <returns>A new instance of the specified cryptographic object.</returns>
		/// <param name="name">The cryptographic object name or fully qualified class name used to create the instance.</param>
		/// <param name="args">An array that contains arguments to pass to the constructor. The types and values of the array elements must match the constructor.</param>
		/// <filterpriority>1</filterpriority>
		public static object CreateFromName (string name, params object[] args)
		{
			// Construction goes through the registered factory by name alone.
			return CreateFromName (name);
		}
		#endregion
		
		#region Define Algorithms
		private delegate object ProviderFactoryMethod ();

		static CryptoConfig ()
		{
			providers = new Hashtable ();

			// The short name and the full type name both map to the same factory, so either one
			// creates an MD5 object.
			providers.Add ("MD5", new ProviderItem (new ProviderFactoryMethod (MD5CryptoServiceProvider.CreateInternal)));
			providers.Add ("System.Security.Cryptography.MD5",
				new ProviderItem (new ProviderFactoryMethod (MD5CryptoServiceProvider.CreateInternal)));
		}
		#endregion
		/// <summary>
		/// Wraps a factory delegate so that the table stores one object type per name.
		/// </summary>
		private class ProviderItem {
			internal ProviderFactoryMethod Create;

			internal ProviderItem (ProviderFactoryMethod create) {
				Create = create; 
			}
		}
	}
	#endregion
}
