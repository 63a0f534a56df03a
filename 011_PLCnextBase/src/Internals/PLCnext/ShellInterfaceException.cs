/*
 * Exception that carries a shell error category, set by its only constructor and read back through
 * AddDiagCode.
 */
namespace PLCnextBase.Internals.PLCnext
{
    internal class ShellInterfaceException : System.Exception
    {
        public PBCL_enShellErrorCategory AddDiagCode { get; private set; }

        public ShellInterfaceException(PBCL_enShellErrorCategory addDiagCode)
        {
            AddDiagCode = addDiagCode;
        }
    }
}
