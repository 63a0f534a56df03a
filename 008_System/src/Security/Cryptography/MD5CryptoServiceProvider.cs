namespace System.Security.Cryptography {
    /// <summary>
    /// The MD5 implementation that CryptoConfig creates for "MD5".
    /// </summary>
    public sealed class MD5CryptoServiceProvider : MD5 {
        public MD5CryptoServiceProvider() {
        }

        internal static object CreateInternal() {
            return new MD5CryptoServiceProvider();
        }
    }
}
