/*
 * Abstract MD5 base that fixes the hash size at 128 bits and gets instances by name through
 * CryptoConfig.
 */
namespace System.Security.Cryptography{ 

public abstract class MD5: HashAlgorithm {


	protected MD5 ()
	{
	    HashSizeValue = 128;
	}


	public static MD5 Create ()       {
        return MD5.Create("System.Security.Cryptography.MD5");       
    }

	public static MD5 Create (string name)
	{
	    return (MD5) CryptoConfig.CreateFromName (name);
	}

	}
} // namespace
