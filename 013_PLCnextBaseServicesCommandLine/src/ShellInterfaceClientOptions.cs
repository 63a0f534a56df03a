using System;

namespace PLCnextBase.Services.CommandLine
{
    /// <summary>
    /// Command execution options.
    /// </summary>
    public struct ShellInterfaceClientOptions
    {
        /// <summary>
        /// Timeout in ms
        /// </summary>
        public Int32 ReadTimeout;

        /// <summary>
        /// Timeout in ms
        /// </summary>
        public Int32 WriteTimeout;

        /// <summary>
        /// Timeout Registers with the default of 60000 ms each
        /// </summary>
        public ShellInterfaceClientOptions() : this(60000, 60000)
        {
        }

        /// <summary>
        /// Timeout Registers
        /// </summary>
        /// <param name="readTimeout">Read timeout for message</param>
        /// <param name="writeTimeout">Write timeout for message</param>
        public ShellInterfaceClientOptions(Int32 readTimeout = 60000, Int32 writeTimeout = 60000)
        {
            // Both values are in ms and go to the socket's ReceiveTimeout and SendTimeout;
            // ReadTimeout also sets the remote command time limit.
            ReadTimeout = readTimeout;
            WriteTimeout = writeTimeout;
        }
    }
}
