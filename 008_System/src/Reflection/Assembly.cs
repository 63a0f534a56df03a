/*
 * Both members return null whatever the input, so callers receive no assembly and no type.
 */
namespace System.Reflection
{
    internal class Assembly
    {
        internal static Assembly GetExecutingAssembly()
        {
            return null;
        }

        internal Type GetType(string typeName, bool throwOnError)
        {
            return null;
        }
    }
}
