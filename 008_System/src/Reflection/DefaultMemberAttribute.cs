namespace System.Reflection {
    /// <summary>
    /// Names the member that is the type's default member; the compiler puts it on types with an
    /// indexer.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface)]
    public sealed class DefaultMemberAttribute : Attribute {
        public DefaultMemberAttribute(string memberName) {
        }
    }
}
