using Eclr.Internal;

namespace System {
    [Native]
    public static class Activator {
        /// <summary>
        /// Allocates an instance of the class type and runs its parameterless constructor.
        /// </summary>
        internal static object CreateInstanceClass(Type type) {
            return null;
        }
    }
}
