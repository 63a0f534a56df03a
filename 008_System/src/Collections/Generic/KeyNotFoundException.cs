/*
 * Exception type derived from SystemException, with only a parameterless constructor.
 */
namespace System.Collections.Generic {
    public class KeyNotFoundException : SystemException {
        public KeyNotFoundException() {
        }
    }
}
