namespace System.Security.Cryptography {
	#region MD5 class
	//
	// MD5 represents the abstract base class from which all
	// implementations of the MD5 message digest should inherit.
	//
	/// <summary>Represents the abstract class from which all implementations of the <see cref="T:System.Security.Cryptography.MD5" /> hash algorithm inherit.</summary>
	/// <filterpriority>2</filterpriority>
	public abstract class MD5 : HashAlgorithm {
		/// <summary>Initializes a new instance of <see cref="T:System.Security.Cryptography.MD5" />.</summary>
		/// <filterpriority>1</filterpriority>
		protected MD5 () : base ()
		{
			// MD5 always produces a 128-bit (16-byte) digest.
			HashSizeValue = 128;
		}

		/// <summary>Creates an instance of a cryptographic object to perform the <see cref="T:System.Security.Cryptography.MD5" /> hash algorithm.</summary>
		/// <returns>A reference to a cryptographic object.</returns>
		/// <filterpriority>1</filterpriority>
		public static MD5 Create ()
		{
			// This full name is registered by the CryptoConfig static constructor, so this call
			// resolves to the built-in MD5 factory.
			return Create ("System.Security.Cryptography.MD5");
		}

		/// <summary>Creates an instance of a cryptographic object to perform a specified implementation of the <see cref="T:System.Security.Cryptography.MD5" /> hash algorithm.</summary>
		/// <returns>A reference to a cryptographic object.</returns>
		/// <param name="name">The name of an <see cref="T:System.Security.Cryptography.MD5" /> implementation to use.</param>
		/// <exception cref="T:System.InvalidCastException">The object referenced by <paramref name="name" /> is invalid. </exception>
		/// <filterpriority>1</filterpriority>
		public static MD5 Create (string name)
		{
			// An unregistered name yields null. A registered name whose object is not an MD5
			// throws InvalidCastException here.
			return (MD5)CryptoConfig.CreateFromName (name);
		}
	}
	#endregion
}
