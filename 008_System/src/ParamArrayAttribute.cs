namespace System {
    /// <summary>
    /// Marks the last parameter of a method as a params array.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, Inherited = true, AllowMultiple = false)]
    public sealed class ParamArrayAttribute : Attribute {
        public ParamArrayAttribute() {}
    }
}
