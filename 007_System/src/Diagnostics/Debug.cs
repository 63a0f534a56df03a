/*
 * Debug output methods with empty bodies. Calls to those marked Conditional("DEBUG") are removed
 * unless DEBUG is defined. WriteLine(string) has no such attribute, so its calls stay compiled but
 * do nothing.
 */
namespace System.Diagnostics 
{
    public static class Debug
    {
        [Conditional("DEBUG")]
        public static void WriteLine(string format, string category)
        {
            // just a bodiless stub to keep the compiler quiet...
            // basically this is not implemented
        }
        
        public static void WriteLine(string s) { }

        [Conditional("DEBUG")]
        public static void WriteIf(bool condition, object value) { }

        [Conditional("DEBUG")]
        public static void WriteIf(bool condition, string message) { }
        
        [Conditional("DEBUG")]
        public static void WriteIf(bool condition, object value, string category) { }

        [Conditional("DEBUG")]
        public static void WriteIf(bool condition, string message, string category) { }       
    }
}
