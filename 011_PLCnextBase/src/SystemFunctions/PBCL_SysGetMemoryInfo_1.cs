/*
 * Runs the Linux command free -m through the local shell client and fills the udtMemoryInfo output
 * from the second line of the command's output. That line is the memory row, whose columns hold
 * total, used, free, shared, buff/cache and available memory in megabytes. AsyncExecute does the
 * whole job. It captures standard output in a memory stream, reads it line by line and stores each
 * numeric column in its matching field before calling Done.
 */
using System;
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;
using Iec61131.Engineering.Prototypes.Methods;
using System.Iec61131Lib;
using System.IO;
using PLCnextBase.Services.CommandLine;
using PLCnextBase.Internals.Iec61131;


namespace PLCnextBase.SystemFunctions
{
    [FunctionBlock]
    public class PBCL_SysGetMemoryInfo_1 : AbstractServicePou
    {
        [Output]
        [DataType("PBCL_udtMemory_1")]
        public PBCL_udtMemory_1 udtMemoryInfo;

        private enum MemoryInfo
        {
            total,
            used,
            free,
            shared,
            buffers_cached,
            available
        }
        MemoryInfo Mems;


        /// <summary>
        /// Init method.
        /// </summary>
        public override void __Init()
        {
        }

        protected override void AsyncExecute(object stateInfo)
        {
            
            Stream strin, strout = new MemoryStream(), err;
            strin = new MemoryStream();
            err = new MemoryStream();
            // Standard input and error are only passed along; only strout is read afterwards. The
            // timeout argument is fixed at 60000 here, while the shell block takes it from an
            // input.
            ShellInterfaceClient.Local.Execute("free -m", ref strin, ref strout, ref err, 60000);
            StreamReader result = new StreamReader(strout);

            int i = 0;
            while (!result.EndOfStream)
            {
                string line = result.ReadLine();
                if (i == 1)
                {
                    string[] numbers = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    // Token 0 is the row label, so values start at index 1. A token that fails
                    // int.TryParse is skipped, and its field keeps its earlier value.
                    for (int j = 1; j < numbers.Length; j++)
                    {
                        int value = 0;
                        if (int.TryParse(numbers[j], out value))
                        {
                            switch (j)
                            {
                                case 1:
                                    udtMemoryInfo.udiTotal = (uint)value;
                                    Mems = MemoryInfo.used;
                                    break;
                                case 2:
                                    udtMemoryInfo.udiUsed = (uint)value;
                                    Mems = MemoryInfo.free;
                                    break;
                                case 3:
                                    udtMemoryInfo.udiFree = (uint)value;
                                    Mems = MemoryInfo.shared;
                                    break;
                                case 4:
                                    udtMemoryInfo.udiShared = (uint)value;
                                    Mems = MemoryInfo.buffers_cached;
                                    break;
                                // The fifth column is the combined buff/cache figure, so the same
                                // number goes into both udiBuffers and udiCached; for example, 512
                                // is stored in each.
                                case 5:
                                    udtMemoryInfo.udiBuffers = (uint)value;
                                    udtMemoryInfo.udiCached = (uint)value;
                                    Mems = MemoryInfo.available;
                                    break;
                                case 6:
                                    udtMemoryInfo.udiAvailable = (uint)value;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    // Done is called once the memory row has been parsed. If the output has fewer
                    // than two lines, this call is never reached.
                    Done();
                }
                i++;
            }
        }
    }
}
