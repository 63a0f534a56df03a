using System;
using System.IO;
using System.Net.Sockets;
using System.Net;
using System.Globalization;

namespace PLCnextBase.Services.CommandLine
{
    /// <summary>
    /// Client to send commands to the command line tool (shell)
    /// </summary>
    public class ShellInterfaceClient
    {
        /// <summary>
        /// Command line server
        /// </summary>
        public IPAddress ServerAddress { get; private set; } = IPAddress.Any;
        /// <summary>
        /// Command line server port
        /// </summary>
        public ushort ServerPort { get; private set; } = 8888;
        /// <summary>
        /// PLCnext API version
        /// </summary>
        public string Version { get; private set; } = "N/A";

        /// <summary>
        /// Local client to talk to 127.0.0.1:8888
        /// </summary>
        public static ShellInterfaceClient Local
        {
            get
            {
                if (localClient == null)
                {
                    localClient = new ShellInterfaceClient("127.0.0.1", 8888);
                }
                return localClient;
            }
            private set
            {
                localClient = value;
            }
        }

        /// <summary>
        /// Initialize the client
        /// </summary>
        /// <param name="serverAddress">
        /// IP address of the command line tool server
        /// </param>
        /// <param name="serverPort">
        /// Port of the command line tool server, default = 8888
        /// </param>
        public ShellInterfaceClient(string serverAddress, ushort serverPort = 8888) : this(IPAddress.Parse(serverAddress), serverPort) { }

        /// <summary>
        /// Initialize the client
        /// </summary>
        /// <param name="serverAddress">
        /// IP address of the command line tool server
        /// </param>
        /// <param name="serverPort">
        /// Port of the command line tool server, default = 8888
        /// </param>
        public ShellInterfaceClient(IPAddress serverAddress, ushort serverPort = 8888)
        {
            ServerAddress = serverAddress;
            ServerPort = serverPort;
            // Runs a full round trip during construction, so an unreachable server makes the
            // constructor throw.
            RequestVersion();
        }

        /// <summary>
        /// Shared local client
        /// </summary>
        private static ShellInterfaceClient localClient = null;

        /// <summary>
        /// Get the API version from the server
        /// </summary>
        private void RequestVersion()
        {
            string response;
            // Runs while Version is still "N/A", which passes the version check in Execute;
            // "version" is reserved, so it is sent without a timeout prefix.
            Execute("version", out response);
            Version = response;
        }

        /// <summary>
        /// Commands that must not be extended with a timeout
        /// </summary>
        static string[] reservedCommands = { "Version", "SwitchLoggingOff", "SwitchLoggingOn", "version", "exit" };
        /// <summary>
        /// Matched with StartsWith after trimming, so "logging" alone is not reserved but "logging
        /// x" is.
        /// </summary>
        static string[] reservedCommandsPrefix = { "logging ", "start ", "stop " };

        /// <summary>
        /// Check if a command is in the reserved list and should not be extended
        /// </summary>
        /// <param name="command">Command line command to check</param>
        /// <returns>True if command is reserved</returns>
        private bool IsReserved(string command)
        {
            foreach (string reserved in reservedCommands)
            {
                // Exact, case-sensitive match: "VERSION" or "version x" would still be wrapped in
                // a timeout.
                if (command == reserved)
                {
                    return true;
                }
            }
            foreach (string reserved in reservedCommandsPrefix)
            {
                if (command.StartsWith(reserved))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Run a command on the connected command line tool
        /// </summary>
        /// <param name="command">Command to execute</param>
        /// <param name="response">Console response</param>
        /// <param name="timeout">Timeout to use</param>
        /// <returns>Task result</returns>
        public Int32 Execute(string command, out string response, Int32 timeout = 60000)
        {
            Stream stdIn = new MemoryStream();
            Stream stdOut = new MemoryStream();
            Stream errOut = new MemoryStream();

            // The streams come back rewound to position 0, so the reader starts at the first
            // received character.
            Int32 result = Execute(command, ref stdIn, ref stdOut, ref errOut, timeout);
            StreamReader reader = new StreamReader(stdOut);
            try
            {
                response = reader.ReadToEnd();
            }
            catch
            {
                // Any failure while reading the buffered output, whatever its cause, is reported
                // as ResponseTooLong.
                throw new ShellInterfaceException(ShellInterfaceError.ResponseTooLong);
            }

            stdOut.Close();
            stdOut.Dispose();
            reader.Close();
            reader.Dispose();
            return result;
        }

        /// <summary>
        /// Run a command line command synchronously.
        /// </summary>
        /// <param name="command">Command to execute</param>
        /// <param name="stdIn">Standard input</param>
        /// <param name="stdOut">Standard output</param>
        /// <param name="errOut">Standard error</param>
        /// <param name="timeout">Timeout to use</param>
        /// <returns>Exit code of command</returns>
        public Int32 Execute(string command, ref Stream stdIn, ref Stream stdOut, ref Stream errOut, Int32 timeout = 60000)
        {
            // The write timeout is always 60000 ms here; only the read timeout follows the
            // argument.
            return Execute(command, ref stdIn, ref stdOut, ref errOut, new ShellInterfaceClientOptions(timeout, 60000));
        }

        /// <summary>
        /// Run a command line command synchronously.
        /// </summary>
        /// <param name="command">Command to execute</param>
        /// <param name="stdInReader">Standard input</param>
        /// <param name="stdOutWriter">Standard output</param>
        /// <param name="errOutWriter">Standard error</param>
        /// <param name="timeout">Timeout to use</param>
        /// <returns>Exit code of command</returns>
        public Int32 Execute(string command, ref StreamReader stdInReader, ref StreamWriter stdOutWriter, ref StreamWriter errOutWriter, Int32 timeout = 60000)
        {
            return Execute(command, ref stdInReader, ref stdOutWriter, ref errOutWriter, new ShellInterfaceClientOptions(timeout, 60000));
        }

        /// <summary>
        /// Run a command on the connected command line tool
        /// </summary>
        /// <param name="command">Command to execute</param>
        /// <param name="stdIn">Standard input</param>
        /// <param name="stdOut">Standard output</param>
        /// <param name="errOut">Standard error</param>
        /// <param name="options">Command execution options</param>
        /// <returns>Task result</returns>
        public Int32 Execute(string command, ref Stream stdIn, ref Stream stdOut, ref Stream errOut, ShellInterfaceClientOptions options)
        {
            // The readers and writers wrap the caller's streams and are not disposed, so the
            // streams stay open for the caller.
            StreamReader stdInReader = new StreamReader(stdIn);
            StreamWriter stdOutWriter = new StreamWriter(stdOut);
            StreamWriter errOutWriter = new StreamWriter(errOut);
            return Execute(command, ref stdInReader, ref stdOutWriter, ref errOutWriter, options);
        }

        /// <summary>
        /// Run a command line command synchronously.
        /// </summary>
        /// <param name="command">Command to execute</param>
        /// <param name="stdInReader">Standard input</param>
        /// <param name="stdOutWriter">Standard output</param>
        /// <param name="errOutWriter">Standard error</param>
        /// <param name="options">Command execution options</param>
        /// <returns>Exit code of command</returns>
        public Int32 Execute(string command, ref StreamReader stdInReader, ref StreamWriter stdOutWriter, ref StreamWriter errOutWriter, ShellInterfaceClientOptions options)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            // Trimming comes first so that reserved-command matching and the empty check both see
            // the command without surrounding spaces.
            command = command.Trim();
            if (string.IsNullOrEmpty(command))
            {
                throw new ShellInterfaceException(ShellInterfaceError.EmptyCommand);

            }

            // "N/A" is let through so the constructor's own version request can run before any
            // version is known.
            if (!Version.StartsWith("1.") && Version != "N/A")
            {
                throw new ShellInterfaceException(ShellInterfaceError.InvalidVersion);
            }

            NetworkStream stream = null;
            // Binding to port 0 lets the system pick the local port; a new connection is made for
            // every command.
            TcpClient client = new TcpClient(new IPEndPoint(IPAddress.Any, 0));
            client.SendTimeout = options.WriteTimeout;
            client.ReceiveTimeout = options.ReadTimeout;
            try
            {
                // Connect to server
                client.Connect(ServerAddress, ServerPort);
                if (!client.Connected)
                {
                    throw new ShellInterfaceException(ShellInterfaceError.NoConnection);
                }

                // Create a connection timeout around the command execution timeout
                double commandTimeout = options.ReadTimeout / 1000.0;

                // Default inputs
                if (!IsReserved(command))
                {
                    // The read timeout in seconds becomes the server-side time limit, e.g. 60000
                    // ms gives "timeout 60s ls"; InvariantCulture keeps a dot in fractions such as
                    // 1.5s.
                    command = "timeout " + commandTimeout.ToString(CultureInfo.InvariantCulture.NumberFormat)  + "s " + command;
                }
                // The length counts UTF-16 chars of the wrapped command, before the prefix is
                // added: "timeout 60s ls" is sent as "14 timeout 60s ls".
                Int32 commandLength = command.Length;
                command = commandLength.ToString() + " " + command;

                // Get a client stream for reading and writing.
                stream = client.GetStream();
                // Send the command string to the server using the connection
                StreamWriter writer = new StreamWriter(stream);
                writer.Write(command);
                // Flush is needed because StreamWriter buffers; without it the command would not
                // leave before the reply is awaited.
                writer.Flush();

                StreamReader reader = new StreamReader(stream);
                // Receive the console output response.
                Int32 i = 0; // Current number of chars read
                char c = '\0'; // Current character
                Int32 read = 0; // Last value returned by the reader
                char[] buffer = new char[250];
                Int32 messageLength = 0; // Number of chars the incoming data has
                ushort protocolVersion = 0;

                do
                {
                    // Reads the decimal length header one char at a time until the space that ends
                    // it, e.g. "12 " gives messageLength 12.
                    read = reader.Read();
                    c = (char)read; // Read next character

                    // Decode Message Header
                    if (i == 0 && c == (char)1)
                    {
                        // Header must be present
                        if (c == (char)1)
                        {
                            protocolVersion = 1;
                            throw new Exception("Protocol not implemented yet");
                        }
                        else
                        {
                            // Invalid Header
                            throw new Exception("Invalid header");
                        }
                    }

                    if (protocolVersion == 0)
                    {
                        if (c != ' ')
                        {
                            // Digits are accumulated in base 10; a non-digit char is not rejected
                            // and is folded in as its offset from '0'.
                            messageLength = messageLength * 10 + (Int32)(c - '0');
                        }
                    }
                    else if (protocolVersion == 1)
                    {
                        throw new Exception("Protocol not implemented yet");
                    }
                    else
                    {
                        throw new Exception("Protocol version unsupported");
                    }

                    i++;

                } while (read >= 0 && c != ' '); // Byte behind message characters is delimiter to read message

                do
                {
                    // The body is copied until ReadBlock returns 0 at end of stream; messageLength
                    // is not used to stop early, so the server closing the connection ends the
                    // reply.
                    i = reader.ReadBlock(buffer, 0, buffer.Length);
                    if (i >= 0)
                    {
                        stdOutWriter.Write(buffer, 0, i);
                    }
                } while (i > 0);
                stdOutWriter.Flush();
                // Nothing is written to the error stream; the flush only pushes out anything the
                // caller left buffered.
                errOutWriter.Flush();

                stream.Close();
                client.Close();

            }
            catch (TimeoutException)
            {
                // Socket timeouts normally arrive as IOException or SocketException, which take
                // the branches below rather than this one.
                throw new ShellInterfaceException(ShellInterfaceError.TimeoutError);
            }
            catch (SocketException e)
            {
                Console.WriteLine("Socket exception: {0}, errorCode={1}, command={2}", e.Message, e.ErrorCode, command);
                throw new ShellInterfaceException(ShellInterfaceError.NoConnection2);
            }
            catch (Exception e)
            {
                Console.WriteLine("{0}: {1}", e.GetType().ToString(),  e.ToString());
                // Rethrowing with "throw e" resets the stack trace to this line.
                throw e;
            }

            // Rewinding lets the caller read output from the start; non-seekable streams are left
            // where writing ended.
            if (stdOutWriter.BaseStream.CanSeek)
            {
                stdOutWriter.BaseStream.Position = 0;
            }

            if (errOutWriter.BaseStream.CanSeek)
            {
                errOutWriter.BaseStream.Position = 0;
            }

            // The exit code of the remote command is not read from the reply, so success is always
            // reported as 0.
            return 0;
        }

    
    }
}
