// Stand-in for the device's command-line service (libPLCnextBase.Services.so): the TCP server on
// 127.0.0.1:8888 that the shell clients (013 ShellInterfaceClient, 011 ShellInterface) talk to.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs.Runtime
{
    /// <summary>
    /// Command-line service on loopback: one connection per command, request "&lt;N&gt; &lt;command&gt;",
    /// reply "&lt;len&gt; &lt;body&gt;" followed by closing the connection
    /// </summary>
    public class CommandLineService
    {
        /// <summary>
        /// Protocol version answered to "version"; the clients accept only 1.x
        /// </summary>
        public const string ProtocolVersion = "1.0.0";
        /// <summary>
        /// Service version answered to "Version"
        /// </summary>
        public const string ServiceVersion = "1.0.0.0";

        /// <summary>
        /// Port the service listens on (127.0.0.1)
        /// </summary>
        public int Port { get; private set; }
        /// <summary>
        /// Working directory of the commands; null runs them in the process's current directory
        /// </summary>
        public string WorkingDirectory { get; set; }

        /// <summary>
        /// Stand-ins for the device's tools that this machine lacks (stubs/Runtime/tools, copied
        /// next to this assembly); they come first on the PATH of the commands
        /// </summary>
        private static readonly string toolsDirectory = Path.Combine(Path.GetDirectoryName(typeof(CommandLineService).Assembly.Location), "tools");

        private static readonly object startLock = new object();
        private static CommandLineService running;
        private TcpListener listener;

        /// <summary>
        /// Start the service once per process; later calls return the running instance
        /// </summary>
        /// <param name="port">Port on 127.0.0.1, default = 8888</param>
        /// <param name="workingDirectory">Working directory of the commands, null = current directory</param>
        /// <returns>The running service</returns>
        public static CommandLineService Start(int port = 8888, string workingDirectory = null)
        {
            lock (startLock)
            {
                if (running == null)
                {
                    CommandLineService service = new CommandLineService(port);
                    service.WorkingDirectory = workingDirectory;
                    service.Start();
                    running = service;
                }
                return running;
            }
        }

        /// <summary>
        /// Create a service for the given port on 127.0.0.1
        /// </summary>
        /// <param name="port">Port, default = 8888</param>
        public CommandLineService(int port = 8888)
        {
            Port = port;
        }

        /// <summary>
        /// Listen and answer connections on a background thread
        /// </summary>
        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start();
            Thread thread = new Thread(AcceptLoop);
            thread.IsBackground = true;
            thread.Name = "CommandLineService";
            thread.Start(listener);
        }

        /// <summary>
        /// Stop listening
        /// </summary>
        public void Stop()
        {
            lock (startLock)
            {
                listener.Stop();
                if (running == this)
                {
                    running = null;
                }
            }
        }

        private void AcceptLoop(object state)
        {
            TcpListener tcpListener = (TcpListener)state;
            while (true)
            {
                TcpClient client;
                try
                {
                    client = tcpListener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return; // stopped
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    string command = ReadCommand(stream);
                    byte[] body = Encoding.UTF8.GetBytes(Answer(command));
                    byte[] header = Encoding.ASCII.GetBytes(body.Length.ToString() + " ");
                    stream.Write(header, 0, header.Length);
                    stream.Write(body, 0, body.Length);
                    stream.Flush();
                }
                catch (IOException)
                {
                    // the client went away; nothing to answer
                }
            }
        }

        /// <summary>
        /// Read the decimal length up to the space, then exactly that many chars (UTF-16, as the
        /// clients count them) of UTF-8 text
        /// </summary>
        private static string ReadCommand(Stream stream)
        {
            int length = 0;
            int b;
            while ((b = stream.ReadByte()) != ' ')
            {
                if (b < 0)
                {
                    throw new IOException("Connection closed inside the header");
                }
                length = length * 10 + (b - '0');
            }
            char[] command = new char[length];
            StreamReader reader = new StreamReader(stream, Encoding.UTF8, false, 1024, true);
            if (reader.ReadBlock(command, 0, length) != length)
            {
                throw new IOException("Connection closed inside the command");
            }
            return new string(command);
        }

        private string Answer(string command)
        {
            switch (command)
            {
                case "version":
                    return ProtocolVersion;
                case "Version":
                    return ServiceVersion;
                case "SwitchLoggingOff":
                case "SwitchLoggingOn":
                case "exit":
                    return "OK";
            }
            if (command.StartsWith("logging ") || command.StartsWith("start ") || command.StartsWith("stop "))
            {
                return "OK";
            }
            return Run(command);
        }

        /// <summary>
        /// Run the command with /bin/sh -c, the stand-in tools first on the PATH, stdout and stderr
        /// merged, "OK" appended on exit code 0
        /// </summary>
        private string Run(string command)
        {
            ProcessStartInfo info = new ProcessStartInfo("/bin/sh");
            info.ArgumentList.Add("-c");
            // stderr goes into the same pipe as stdout, so both keep their order
            info.ArgumentList.Add("exec 2>&1\n" + command);
            info.WorkingDirectory = WorkingDirectory ?? Directory.GetCurrentDirectory();
            info.Environment["PATH"] = toolsDirectory + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH");
            info.UseShellExecute = false;
            info.RedirectStandardInput = true;
            info.RedirectStandardOutput = true;
            using (Process process = Process.Start(info))
            {
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode == 0 ? output + "OK" : output;
            }
        }
    }
}
