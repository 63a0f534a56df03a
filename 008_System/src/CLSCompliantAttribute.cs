/*
 * An attribute usable on any target, at most once; its constructor argument is not stored.
 */
namespace System {
    [AttributeUsage(AttributeTargets.All, Inherited = true, AllowMultiple = false)]
    public sealed class CLSCompliantAttribute : Attribute {
        public CLSCompliantAttribute(bool isCompliant) {
        }
    }
}
