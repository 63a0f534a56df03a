/*
 * Runs shell commands through the local client against a command-line service that is started
 * before each test. It checks the exit status and reply text, the output written by the stream
 * overload, and the exception thrown for a blank command.
 */
using System.IO;
using PLCnextBase.Services.CommandLine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// ShellInterfaceClient.Local against the command-line stand-in on 127.0.0.1:8888
    /// </summary>
    public class CommandLineTests
    {
        public CommandLineTests()
        {
            // xUnit builds a new instance for every test, so Start runs once per test, not once
            // per class.
            Stubs.Runtime.CommandLineService.Start();
        }

        [Fact]
        public void ExecuteReturnsOutput()
        {
            string response;
            Assert.Equal(0, ShellInterfaceClient.Local.Execute("echo hello grüße", out response, 5000));
            // The non-ASCII letters must survive the round trip, and the reply ends with a newline
            // and OK after the command's own output.
            Assert.Equal("hello grüße\nOK", response);
        }

        [Fact]
        public void ExecuteWritesOutputStream()
        {
            Stream stdIn = new MemoryStream();
            Stream stdOut = new MemoryStream();
            Stream errOut = new MemoryStream();
            ShellInterfaceClient.Local.Execute("ls missing-file", ref stdIn, ref stdOut, ref errOut, 5000);
            // The missing-file message is expected in stdOut, not errOut, and ReadToEnd reads from
            // the stream's current position.
            Assert.Contains("No such file or directory", new StreamReader(stdOut).ReadToEnd());
        }

        [Fact]
        public void EmptyCommandThrows()
        {
            string response;
            // A command of only whitespace counts as empty and is thrown rather than returned as a
            // status.
            ShellInterfaceException e = Assert.Throws<ShellInterfaceException>(() => ShellInterfaceClient.Local.Execute("  ", out response));
            Assert.Equal(ShellInterfaceError.EmptyCommand, e.AddDiagCode);
        }
    }
}
