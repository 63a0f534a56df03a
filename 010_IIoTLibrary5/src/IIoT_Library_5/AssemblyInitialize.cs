/*
 * Logs an info message from a static constructor, which runs the first time the AssemblyInitialize
 * type is used.
 */
using Eclr;

namespace IIoT_Library_5 {
    class AssemblyInitialize {
        static AssemblyInitialize() {
            Log.Info("Assembly IIoT_Library_5 loaded");
        }
    }
}
