using System;
using System.Iec61131Lib;
using System.Text;
using PLCnextBase.Internals.Iec61131;


namespace PLCnextBase.SystemFunctions
{
    public partial class PBCL_SysLinuxShell_1
    {
        /// <summary>
        /// The command connected to anyCommand: the text of an IEC string, or the bytes of a byte
        /// array up to the first zero byte. Any other type raises error 3.
        /// </summary>
        private unsafe string GetShellCommand()
        {
            UIntPtr elementType;
            int elementCount;
            int lowerBound;

            if (Eclr.Pcos.TypeInfo.IsIecString(anyCommand.pRuntimeTypeHandle)) {
                return ((IecStringEx*) anyCommand.pValue)->ToString();
            }
            if (Eclr.Pcos.TypeInfo.GetIecArrayProperty(anyCommand.pRuntimeTypeHandle, out elementType, out elementCount, out lowerBound)
                && (Eclr.TypeCode)Eclr.TypeInfo.GetTypeCode(elementType) == Eclr.TypeCode.Byte) {
                byte* pCommand = (byte*) anyCommand.pValue;
                int length = 0;
                while (length < anyCommand.nLength && pCommand[length] != 0) {
                    length++;
                }
                return Encoding.UTF8.GetString(pCommand, length);
            }
            throw new PouArgumentException("Invalid data type connected to `anyCommand`", 3);
        }
    }
}
