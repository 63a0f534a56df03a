namespace System.Reflection {
    /// <summary>
    /// A field of a type, kept as the VM's type info and field info.
    /// </summary>
    public class FieldInfo {
        internal unsafe void* m_typeInfo;
        internal unsafe void* m_fieldInfo;

        internal unsafe FieldInfo(void* typeInfo, void* fieldInfo) {
            m_typeInfo = typeInfo;
            m_fieldInfo = fieldInfo;
        }
    }
}
