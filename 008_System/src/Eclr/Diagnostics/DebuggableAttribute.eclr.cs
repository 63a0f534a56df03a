 /*
  * Declares an internal attribute for modules or assemblies, allowed once per target. Its
  * constructor takes a flag set of debugging modes and keeps nothing.
  */
 namespace Eclr.Diagnostics
{
    using System;

    [AttributeUsage(
        AttributeTargets.Module | AttributeTargets.Assembly,
        AllowMultiple = false)]
    internal sealed class DebuggableAttribute : Attribute
    {
        internal DebuggableAttribute(DebuggingModes modes)
        {
        }
        internal enum DebuggingModes
        {
            None = 0x0,
            Default = 0x1,
            DisableOptimizations = 0x100,
            IgnoreSymbolStoreSequencePoints = 0x2,
            EnableEditAndContinue = 0x4,
        }
    }

}
