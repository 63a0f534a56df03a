// This file contains bodiless implementations of types/methods
// that do not make sense to support in the .NET Micro Framework.

namespace System.Diagnostics
{
    /// <summary>
    /// Always reports Normal priority and ignores set; GetCurrentProcess always returns null.
    /// </summary>
    internal class Process
    {
        public ProcessPriorityClass PriorityClass
        {
            get { return ProcessPriorityClass.Normal; }
            set {}
        }

        public static Process GetCurrentProcess() { return null; }
    }
}    
