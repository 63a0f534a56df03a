// Stand-in for the embedded CLR SDK's System.Iec61131Lib.Any: the descriptor of an IEC ANY
// argument that the runtime hands to a block (the variable's address, byte length and type handle).
namespace System.Iec61131Lib
{
    /// <summary>
    /// Descriptor of a caller's variable of any IEC type
    /// </summary>
    public unsafe struct Any
    {
        /// <summary>
        /// Address of the variable's data
        /// </summary>
        public void* pValue;

        /// <summary>
        /// Size of the variable's data in bytes
        /// </summary>
        public uint nLength;

        /// <summary>
        /// Runtime type handle of the variable's type (see Eclr.TypeInfo)
        /// </summary>
        public nuint pRuntimeTypeHandle;
    }
}
