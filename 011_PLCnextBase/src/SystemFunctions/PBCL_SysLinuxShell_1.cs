/*
 * Runs a shell command through the local shell client and copies its standard output into whatever
 * anyResult is connected to: an IEC array of bytes or an IEC string. AsyncExecute captures the
 * output in a memory stream and checks the runtime type of anyResult to choose a copy path. It
 * then reports the byte count in uiResultLength. Any other connected type raises a
 * PouArgumentException.
 */
using System;
using System.Linq;
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;
using Iec61131.Engineering.Prototypes.Methods;
using PLCnextBase.Services.CommandLine;
using System.Iec61131Lib;
using System.IO;
using PLCnextBase.Internals.Iec61131;


namespace PLCnextBase.SystemFunctions
{
    [FunctionBlock]
    public partial class PBCL_SysLinuxShell_1 : AbstractServicePou
    {
        /// <summary>
        /// This value is passed unchanged as the timeout argument of the shell execute call; it
        /// defaults to 60000.
        /// </summary>
        [Input]
        [DataType(DataTypeType.DINT)]
        public int diTimeout = 60000;

        [Output]
        [DataType(DataTypeType.UINT)]
        public ushort uiResultLength;

        [InOut]
        [DataType("ANY")]
        public Any anyCommand;

        [InOut]
        [DataType("ANY")]
        public Any anyResult;

        /// <summary>
        /// Init method.
        /// </summary>
        public override void __Init()
        {
            base.__Init();
        }

        protected override unsafe void AsyncExecute(object threadInfo)
        {
            
            Stream strin, strout = new MemoryStream(), err;
            strin = new MemoryStream();
            err = new MemoryStream();
            ShellInterfaceClient.Local.Execute(GetShellCommand(), ref strin, ref strout, ref err, diTimeout);
            StreamReader result = new StreamReader(strout);
            uint num_bytes = 0;
            UIntPtr sizeCategory;
            int arrayRank;
            int arrayDimensions;
            bool isIecArray;

            isIecArray = Eclr.Pcos.TypeInfo.GetIecArrayProperty(anyResult.pRuntimeTypeHandle, out sizeCategory, out arrayRank, out arrayDimensions);
            // The byte path is taken only when anyResult is an IEC array whose element type code
            // is Byte.
            if (Eclr.Pcos.TypeInfo.IsArray(anyResult.pRuntimeTypeHandle) & isIecArray && (Eclr.TypeCode)Eclr.TypeInfo.GetTypeCode(sizeCategory) == Eclr.TypeCode.Byte) {
                // write results to array of byte
                num_bytes = (uint) Math.Min(anyResult.nLength, result.BaseStream.Length);

                // Copying stops at the smaller of the array length and the output length. For
                // example, a 100-byte array given 250 bytes of output receives the first 100, and
                // uiResultLength reports 100.
                if (num_bytes != 0) {
                    byte* pResult = (byte*) anyResult.pValue;
                    for (int i = 0; i < num_bytes; ++i) {
                        *pResult = (byte) result.BaseStream.ReadByte();
                        pResult++;
                    }

                }
                else {
                    Eclr.Log.Warning("Command returned empty result or terminated with exit code.");
                }
            
            }
            else if (Eclr.Pcos.TypeInfo.IsIecString(anyResult.pRuntimeTypeHandle)) {
                // write results to IEC string
                unsafe {
                    IecStringEx* pStr = (IecStringEx*) anyResult.pValue;
                    // Here num_bytes only decides between writing and warning. The full text from
                    // ReadToEnd is passed to Init, while uiResultLength reports the count capped
                    // at the string's maximum length.
                    num_bytes = (uint) Math.Min(pStr->maximumLength, result.BaseStream.Length);

                    if (num_bytes != 0) {
                        pStr->Init(result.ReadToEnd());
                    } else {
                    Eclr.Log.Warning("Command returned empty result or terminated with exit code.");
                    }

                }
            }
            else {
                throw new PouArgumentException("Invalid data type connected to `anyResult`", 4);
            }
            // The count is cast to 16 bits, so a value above 65535 wraps.
            uiResultLength = (ushort) num_bytes;
        }
    }
}
