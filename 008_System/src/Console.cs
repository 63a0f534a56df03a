/*
 * Formats three arguments with String.Format and hands the line to
 * EnvironmentInternal.ConsoleWriteLine.
 */
namespace System {
    public static class Console {
        public static void WriteLine(string format, object arg0, object arg1, object arg2) {
            EnvironmentInternal.ConsoleWriteLine(String.Format(format, arg0, arg1, arg2));
        }
    }
}
