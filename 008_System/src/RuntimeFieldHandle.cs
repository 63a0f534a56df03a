namespace System {
    /// <summary>
    /// The handle of a field's runtime info, as passed to RuntimeHelpers.InitializeArray.
    /// </summary>
    public struct RuntimeFieldHandle {
        internal unsafe void* m_ptr;
    }
}
