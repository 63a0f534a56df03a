using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Methods;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;
using System.Threading;

namespace PLCnextBase.SystemFunctions
{
    /// <summary>
    /// Delays the executing thread for the sleep time(µs). After the sleep time, the function returns TRUE.
    /// </summary>
    [Function]
    [DataType("BOOL")]
    public static class PBCL_SysSleep_1
    {
        /// <summary>
        /// Cylic invokation method - not to call by PLCnext-Control!
        /// </summary>
        /// <param name="uliSleepTime">Input, delay time in microsecond</param>
        /// <returns></returns>
        [Execution]
        public static bool __Process(
            [Input, DataType("ULINT")] ulong uliSleepTime)
        {
            // Microseconds are turned into whole milliseconds, rounded down. Example: 1500 µs
            // sleeps 1 ms, and less than 1000 µs gives Sleep(0).
            Thread.Sleep((int)(uliSleepTime / 1000));
            return true;
        }
    }
}
