/*
 * Outputs the instance path of this block, trimmed of its trailing part, in strInstanceName.
 * __Process asks the runtime for the root path only when the resource's DCG counter differs from
 * the last value seen. It caches the trimmed result in instanceName and writes that cache into
 * strInstanceName on every cycle.
 */
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Methods;
using Iec61131.Engineering.Prototypes.Variables;
using PLCnextBase.Commons.Types;
using Eclr.Pcos;
using Eclr;


namespace PLCnextBase.SystemFunctions
{
    [FunctionBlock]
    internal class PBCL_SysGetInstanceName_1
    {
        private string instanceName = "";
        [Output]
        public PBCL_STR_512 strInstanceName;

        /// <summary>
        /// Holds the last DCG counter value for which instanceName was computed.
        /// </summary>
        int dcgCounter;


        [Initialization]
        public void __Init()
        {
            strInstanceName.Init();
        }

        [Execution]
        unsafe public void __Process()
        {
            int ec = Resource.GetDCGCounter();
            if (dcgCounter != ec)
            {
                bool ret;
                // The string is pinned so its address can be passed to PddGetRootPath together
                // with its internal buffer.
                fixed (void* ptr = &this.strInstanceName)
                {
                    ret = PcosDomain.PddGetRootPath(ptr, ref this.strInstanceName.s);
                }

                if (ret)
                {
                    this.instanceName = this.strInstanceName.ToString();
                }
                else
                {
                    this.instanceName = "<unable to resolve>";
                }

                // Find last occurrence of Punkt
                int index = instanceName.Length - 17;
                // The scan starts 17 characters before the end and walks back to the nearest '.'.
                // For a 40-character name it starts at index 23, and the result is everything
                // before the first '.' found at or below that index. If no '.' is found above
                // index 0, the result is empty.
                for (; index > 0; index--)
                {
                    if (instanceName[index] == '.')
                        break;
                }
                this.instanceName = this.instanceName.Substring(0, index);
                dcgCounter = ec;
            }

           
            // Overwrites the raw root path written above with the cached, trimmed name, so the
            // output is the same on every cycle between recomputations.
            this.strInstanceName.s.Init(instanceName);


        }
    }
}
