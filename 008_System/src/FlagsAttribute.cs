namespace System {
    
    
    /// <include file='doc\FlagsAttribute.uex' path='docs/doc[@for="FlagsAttribute"]/*' />
    // This Attribute can be placed on Enum types that represent a bit field.
    // (This is useful only for enum of integer types)
    [AttributeUsage(AttributeTargets.Enum, Inherited = false)]
    public class FlagsAttribute : Attribute {
        /// <include file='doc\FlagsAttribute.uex' path='docs/doc[@for="FlagsAttribute.FlagsAttribute"]/*' />
        public FlagsAttribute(){}
    } //class FlagsAttribute
}
