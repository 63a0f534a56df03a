/*
 * Reflection exception deriving from SystemException, with parameterless and message-taking
 * constructors.
 */
namespace System.Reflection
{
    public class TargetException : SystemException
    {
        public TargetException()
            : base()
        {
        }

        public TargetException(String message)
            : base(message)
        {
        }
    }
}
