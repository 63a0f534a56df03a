using System;
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Methods;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;

namespace PLCnextBase.SystemFunctions
{
    /// <summary>
    /// Calculate a random number between and including 0 and 1.
    /// </summary>
    [FunctionBlock]
    public class PBCL_SysRandom_1
    {
        /// <summary>
        /// Generates a random number between and including 0 and 1
        /// </summary>
        [Output]
        public double lrRandom;

        /// <summary>
        /// Static, so all instances share one generator seeded once; instances made close together
        /// therefore do not repeat the same sequence.
        /// </summary>
        static Random random = new Random();

        /// <summary>
        /// Initailisation method - not to call by PLCnext-Control!
        /// </summary>
        [Initialization]
        public void __Init()
        {
            // nothing initialised
        }

        /// <summary>
        /// Cyclic invocation method - not to call by PLCnext-Control!
        /// </summary>
        [Execution]
        public void __Process()
        {
            // NextDouble returns a value of at least 0.0 and less than 1.0, so 1 is never output.
            lrRandom = random.NextDouble();
        }
    }
}
