namespace System {
    public static class GC {
        /// <summary>
        /// Tells the collector not to run the finalizer of obj.
        /// </summary>
        public static unsafe void SuppressFinalize(object obj) {
            if (obj == null) AppDomain.ThrowArgumentNullException();
            GCInternal.suppressFinalize2(AppDomain.GCHeapHandle, obj);
        }
    }
}
