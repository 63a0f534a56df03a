namespace System {
    internal static partial class GCInternal {
        /// <summary>
        /// The runtime's shared empty string.
        /// </summary>
        internal static string EmptyString {
            get { return null; }
        }
    }
}
