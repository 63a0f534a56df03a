namespace System.Security.Cryptography {
    public abstract class HashAlgorithm {
        /// <summary>
        /// The size of the computed hash in bits.
        /// </summary>
        protected int HashSizeValue;
    }
}
