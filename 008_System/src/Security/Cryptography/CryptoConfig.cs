/*
 * Maps algorithm names to factory delegates so callers can get an implementation by name. The
 * static constructor fills the providers table once with two keys, "MD5" and its full type name,
 * both bound to MD5CryptoServiceProvider.CreateInternal. CreateFromName looks a key up and invokes
 * the stored delegate, returning whatever object that factory produces.
 */
namespace System.Security.Cryptography{
	using System;
	using System.Collections;
	/**
	<p>This class implements a factory design pattern whose purpose is to return an implementation
	    to be used.</p>
	*/

	public class CryptoConfig
	{
    //
    // private methods
    //
    private class ProviderItem {
       internal ProviderFactoryMethod Create;

       internal ProviderItem(ProviderFactoryMethod create) { Create = create; }
    }

    private delegate object ProviderFactoryMethod();

    //
    // public methods
    //
    public static Object CreateFromName(String name)
        {
            if (name == null)
                throw new ArgumentNullException();

            // The lookup is an exact, case-sensitive match on the Hashtable key; an unknown name
            // gives null rather than an exception.
            Object obj = providers[name];

            if (obj == null)
                return null;

            ProviderItem provider = (ProviderItem)(obj);
            return provider.Create();
        }

        public static Object CreateFromName(String name, params Object[] args)
        {
            // The extra arguments are ignored, because the stored factories take none.
            return CreateFromName(name);
        }


    //
    // private members
    //

    private static Hashtable providers;

    //
    // Constructors
    //

    static CryptoConfig() {
                providers = new Hashtable();
                providers.Add("MD5", 
                              new ProviderItem(new ProviderFactoryMethod(MD5CryptoServiceProvider.CreateInternal)));
                providers.Add("System.Security.Cryptography.MD5", 
                              new ProviderItem(new ProviderFactoryMethod(MD5CryptoServiceProvider.CreateInternal)));
           }
	}
}
