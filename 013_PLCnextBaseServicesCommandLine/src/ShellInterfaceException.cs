using System;

namespace PLCnextBase.Services.CommandLine
{
    /// <summary>
    /// Any error that occurred
    /// </summary>
    public class ShellInterfaceException : Exception
    {
        /// <summary>
        /// Error code
        /// </summary>
        public ShellInterfaceError AddDiagCode { get; private set; } = ShellInterfaceError.None;

        /// <summary>
        /// Create an exception with a custom error
        /// </summary>
        /// <param name="addDiagCode">Error code</param>
        public ShellInterfaceException(ShellInterfaceError addDiagCode)
        {
            // The base message stays the default one; the cause is carried only in AddDiagCode, so
            // handlers need to check that property.
            AddDiagCode = addDiagCode;
        }
    }

    /// <summary>
    /// Errors raised by remote procedure call
    /// </summary>
    public enum ShellInterfaceError : Int32
    {
        /// <summary>
        /// No Error occurred
        /// </summary>
        None = 0x0000,

        /// <summary>
        /// Unable to connect to remote server
        /// </summary>
        NoConnection = 0x0001,

        /// <summary>
        /// Communication timed out
        /// </summary>
        TimeoutError = 0x0002,

        /// <summary>
        /// No data received from server
        /// </summary>
        NoData = 0x0003,

        /// <summary>
        /// Unable to connect to remote server
        /// </summary>
        NoConnection2 = 0x0004,        

        /// <summary>
        /// Shell interface version is unsupported. Only supporting 1.x
        /// </summary>
        InvalidVersion = 0x0005,

        /// <summary>
        /// Empty command
        /// </summary>
        EmptyCommand = 0x0006,


        /// <summary>
        /// Command execution is already running
        /// </summary>
        CommandExecutionRunning = 0x0007,

        /// <summary>
        /// Response longer than expected: The returned data was longer than the maximum length expected by the command client. Try using responses of several commands to reduce the length of the result.
        /// </summary>
        ResponseTooLong = 0x0008,

        /// <summary>
        /// Unspecific problem with the called operation
        /// </summary>
        InvalidResult = 0x1000,

        /// <summary>
        /// Returned exit code was not zero
        /// </summary>
        ExitStatusNotZero = 0x1001,


    }
}
