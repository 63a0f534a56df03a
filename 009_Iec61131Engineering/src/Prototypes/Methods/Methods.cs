using System;

namespace Iec61131.Engineering.Prototypes.Methods
{
    /// <summary>
    /// The method the runtime calls once, before the first cycle.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class InitializationAttribute : Attribute
    {
    }

    /// <summary>
    /// The method the runtime calls every cycle.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class ExecutionAttribute : Attribute
    {
    }

    /// <summary>
    /// A method the PLC program calls itself, besides the initialization and execution methods.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class UserAttribute : Attribute
    {
    }
}
