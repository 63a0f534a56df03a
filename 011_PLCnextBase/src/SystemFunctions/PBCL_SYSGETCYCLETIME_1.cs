using Eclr;

using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Methods;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;

namespace PLCnextBase.SystemFunctions
{
    /// <summary>
    /// Determines the cycle time in which this function block is called 
    /// </summary>
    [FunctionBlock]
    public class PBCL_SysGetCycletime_1
    {

        /// <summary>
        /// The function block outputs are only valid if this flag is true
        /// </summary>
        [Output, DataType("BOOL")]
        public bool xValid;

        /// <summary>
        /// The calculated cycle time in microseconds
        /// </summary>
        [Output, DataType("UDINT")]
        public uint udiDelta;

        /// <summary>
        /// False until the first call, which has no previous timestamp.
        /// </summary>
        bool valid;
        ulong previousTime;

        /// <summary>
        /// Initailisation method - not to call by PLCnext-Control!
        /// </summary>
        [Initialization]
        public void __Init()
        {
            xValid = false;
            previousTime = 0;
        }

        /// <summary>
        /// Cyclic invocation method - not to call by PLCnext-Control!
        /// </summary>
        [Execution]
        public void __Process()
        {
            // A 32-bit microsecond counter, which wraps after about 71.6 minutes.
            uint ticks = Environment.GetMicroTickCount();
            // xValid shows the state from before this call, so it is false on the first call and
            // true from the second call on.
            xValid = valid;

            ulong delta;

            if (!valid)
            {
                valid = true;
                delta = 0;
            }
            else if (ticks >= previousTime)
            {
                delta = ticks - previousTime;
            }
            else
            {
                // overflow
                delta = ticks + (uint.MaxValue - previousTime);
            }

            udiDelta = (uint)delta;
            previousTime = ticks;
        }
    }
}
