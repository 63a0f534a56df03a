namespace PLCnextBase.Internals.PLCnext {
	using System;
	using System.Net;
	using System.Net.Sockets;
	using System.IO;
	using System.Threading;

	using PLCnextBase.Commons;

	/// <summary>
	/// Implements the shell client for application to use.
	/// The private constructor(->Singleton)
	/// </summary>
	public class ShellInterface {
		/// <summary>
		/// holds the instance of ShellInterface
		/// </summary>
		private static ShellInterface instance = null;

		/// <summary>
		/// auto reset event start
		/// </summary>
		private static AutoResetEvent eventStart = new AutoResetEvent(false);

		/// <summary>
		/// mutex to syncronice the communication
		/// </summary>
		private static Mutex communicationMutex = new Mutex();

		private String strServerIp = "127.0.0.1";

		/// <summary>
		/// network communication port for the shell interface
		/// </summary>
		private ushort uiServerIniPort = 8888;

		/// <summary>
		/// communication variables for tcp/ip communication to shell interface process
		/// </summary>
		private IPAddress ServerIp;
		private TcpClient tcpclnt;
		private NetworkStream tcpStream;
		private int RcvLength;
		private const int arrSize = 1024;
		private byte[] arrSend;
		private byte[] responseArray = new byte[arrSize];

		/// <summary>
		/// constructor of the ShellInterface, encapsulated through the Singleton interface
		/// </summary>
		private ShellInterface() {
			// start the asynchronoud request of the shell Version (asynchronous in order to safe time on plcnext start up)
			ThreadPool.QueueUserWorkItem(this.RequestVersion);
		}

		/// <summary>
		/// destructor of the ShellInterfaceClass
		/// </summary>
		~ShellInterface() {
		}

		/// <summary>
		/// initializes the ShellInterfaceClass if not exists
		/// </summary>
		/// <returns>returns this ShallInterfaceClass</returns>
		public static ShellInterface GetInstance() {
			if (instance == null) {
				// The first call also queues the background version request.
				instance = new ShellInterface();
			}

			return instance;
		}

		// Shell Interface
		private PBCL_enShellErrorCategory shellErrors;

		// data Code Property
		private ushort[] diagCode = new ushort[2];

		public ushort[] DiagCode {
			get {
				// ResponseState holds the negated error category; a command that succeeded clears
				// the array. A value that matches no case (busy) leaves the array as last set, and
				// the same array instance is returned on every call.
				shellErrors = (PBCL_enShellErrorCategory)(-1 * this.ResponseState);
				switch (this.shellErrors) {
					case PBCL_enShellErrorCategory.None:
						this.diagCode[0] = 0;
						this.diagCode[1] = 0;
						break;
					case PBCL_enShellErrorCategory.NoConnection:
						this.diagCode[0] = 49969;
						this.diagCode[1] = 1;
						break;
					case PBCL_enShellErrorCategory.TimeoutError:
						this.diagCode[0] = 49969;
						this.diagCode[1] = 2;
						break;
					case PBCL_enShellErrorCategory.NoData:
						this.diagCode[0] = 49969;
						this.diagCode[1] = 3;
						break;
					case PBCL_enShellErrorCategory.NoConnection2:
						this.diagCode[0] = 49969;
						this.diagCode[1] = 4;
						break;
					case PBCL_enShellErrorCategory.InvalidVersion:
						this.diagCode[0] = 49969;
						this.diagCode[1] = 5;
						break;
					case PBCL_enShellErrorCategory.EmptyCommand:
						this.diagCode[0] = 49969;
						this.diagCode[1] = 6;
						break;
					case PBCL_enShellErrorCategory.CommandExecutionRunning:
						this.diagCode[0] = 49969;
						this.diagCode[1] = 7;
						break;
					case PBCL_enShellErrorCategory.ResponseTooLong:
						this.diagCode[0] = 49969;
						this.diagCode[1] = 8;
						break;
				}

				return this.diagCode;
			}
		}

		/// <summary>
		/// stores the version of the shell interface process, determined at the constructor of shellinterface class.
		/// </summary>
		private String shellVersion = "N/A";

		public String Version {
			get {
				return shellVersion;
			}
			private set {
				shellVersion = value;
			}
		}

		/// <summary>
		/// concatenate the Asyncronous version requests of the shell task
		/// </summary>
		/// <param name="stateInfo">does not contain data</param>
		private void RequestVersion(object stateInfo) {
			String sTempVersion = "";
			// "version" is reserved, so it is sent without the timeout wrapper; the 1000 ms limit
			// still applies to each socket call.
			try {
				this.Execute("version", out sTempVersion, 1000);
			} catch (ShellInterfaceException) {
				// no answer: the version stays N/A
			}
			// if the Shell is responding with a non-empty string, convert it into the version
			if (sTempVersion.Length > 0) {
				Version = sTempVersion;
			}
			// if the shell is not responding, exit with N/A
			else {
				Version = "N/A";
			}
		}

		/// <summary>
		/// final response as retrieved
		/// </summary>
		private String internalResponse = "";

		public String Response {
			get {
				return this.internalResponse;
			}
		}

		/// <summary>
		/// response state of shell instance
		/// </summary>
		private int responseState = 0;

		public int ResponseState {
			get {
				return responseState;
			}
			private set {
				responseState = value;
			}
		}

		/// <summary>
		/// Executes a shell command and blocks the calling thread (if not using SyncExecuteCommand async)
		/// </summary>
		/// <param name="Command">[in] shell instruction to be executed</param>
		/// <param name="Timeout">[in, optional] response timeout</param>
		/// <returns>error code [success = 0]</returns>
		[Obsolete("Please use the new Methods \"_String, _ByteArr and _MemStream\" combined with the new Exception Concept.")]
		public int SyncExecuteCommand(String Command, int Timeout = 60000) {
			// set response state to busy; a call that fails leaves no response
			this.ResponseState = 1;
			this.internalResponse = "";

			try {
				this.Execute(Command, out this.internalResponse, Timeout);
				this.ResponseState = 0;
			} catch (ShellInterfaceException e) {
				if (e.AddDiagCode == PBCL_enShellErrorCategory.CommandExecutionRunning) {
					// Leaves ResponseState at 1 (busy).
					return -1;
				}

				// set Response State accordingly to the exception given
				this.ResponseState = -1 * (ushort)e.AddDiagCode;
			}

			// Other failures also return 0; their category is visible only through ResponseState
			// and DiagCode.
			return 0;
		}

		/// <summary>
		/// Sends a command via shell to system, 60 secs timeout per default
		/// </summary>
		/// <param name="command">command to be executed by the shell</param>
		/// <param name="response">response string of system call</param>
		/// <param name="timeout">[optional] specific timeout in ms, default 60 secs</param>
		public bool Execute(String command, out String response, int timeout = 60000) {
			String retVal = "";
			MemoryStream respMemStr;

			// The stream already starts after the header, so the string holds only the payload.
			Execute(command, out respMemStr, timeout);

			// Decodes with the system's default code page.
			System.Text.Encoding iso = System.Text.Encoding.Default;
			StreamReader respStr = new StreamReader(respMemStr, iso);

			try {
				retVal = respStr.ReadToEnd();
			} catch {
				// Any failure while decoding is reported as ResponseTooLong.
				throw new ShellInterfaceException(PBCL_enShellErrorCategory.ResponseTooLong);
			}

			respMemStr.Close();
			respMemStr.Dispose();

			respStr.Close();
			respStr.Dispose();

			response = retVal;

			return true;
		}

		// the commands reserved are...
		private static String[] reservedCommands = {"Version",
													 "SwitchLoggingOff",
													 "SwitchLoggingOn",
													 "version",
													 "exit"};

		private static String[] reservedCommandsPrefix = {"logging ",
															"start ",
															"stop "};

		private bool IsReserved(String command) {
			// iterate over all command names
			foreach(String rCommand in reservedCommands) {
				// Exact, case-sensitive match. The prefixes carry a trailing space, so a bare
				// "logging" is not reserved.
				if (command == rCommand)
					return true;
			}

			// iterate over all command prefixes
			foreach(String rCommandPrefix in reservedCommandsPrefix) {
				if (command.StartsWith(rCommandPrefix))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Sends a command via shell to system without Error State handling.
		/// Preferred Communication.
		/// </summary>
		/// <param name="command">command to be executed by the shell</param>
		/// <param name="response">response string of system call</param>
		/// <param name="timeout">[optional] sets the tcpclient's timeout in ms, default 60 secs</param>
		public bool Execute(String command, out MemoryStream response, int timeout = 60000) {
			// empty commands are bad
			if (command == "") {
				throw new ShellInterfaceException(PBCL_enShellErrorCategory.EmptyCommand);
			}

			// invalid version is bad
			if (!(Version.StartsWith("1.")) & Version != "N/A") {
				throw new ShellInterfaceException(PBCL_enShellErrorCategory.InvalidVersion);
			}

			// enter critical section
			ShellInterface.communicationMutex.WaitOne();

			// The connection fields are shared, so they are only touched while the mutex is held;
			// every exit path below releases it on this same thread.
			tcpStream = null;

			// create shell server IP Adress of type IP Adress
			ServerIp = IPAddress.Parse(strServerIp);
			// create tcp client;
			tcpclnt = new TcpClient();
			// These timeouts apply to each single send or receive call, not to the whole exchange.
			tcpclnt.ReceiveTimeout = timeout;
			tcpclnt.SendTimeout = timeout;

			// try to connect to tcpclnt
			try {
				tcpclnt.Connect(ServerIp, uiServerIniPort);
			} catch (Exception) {
				// release mutex when leaving the critical section
				ShellInterface.communicationMutex.ReleaseMutex();
				throw new ShellInterfaceException(PBCL_enShellErrorCategory.NoConnection);
			}

			MemoryStream respMemStr = new MemoryStream();

			// if tcp Client has connected, send instructions
			if (tcpclnt.Connected) {
				// get network stream from established tcp client connection
				tcpStream = tcpclnt.GetStream();

				tcpStream.ReadTimeout = timeout;
				tcpStream.WriteTimeout = timeout;

				// Milliseconds to seconds for the shell's timeout argument, e.g. 60000 becomes 60.
				double sTimeout = timeout / 1000.0;

				if (!IsReserved(command)) {	// abort command not RESERVED
					// Non-reserved commands are wrapped so the shell enforces the same limit, e.g.
					// 1500 ms gives "timeout 1.5s cmd". The invariant culture keeps '.' as the
					// decimal separator.
					command = "timeout " + sTimeout.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat) + "s " + command;
				}

				// The length is taken after the timeout wrapper and before the separator space,
				// e.g. "timeout 1s ls" (13 chars) is sent as "13 timeout 1s ls". ASCII encoding
				// yields one byte per char, so the prefix also equals the byte count.
				int commandLenght = command.Length;
				command = " " + command;
				command = commandLenght.ToString() + command;

				// convert to byte array and send _complete_ message to stream
				arrSend = (System.Text.Encoding.ASCII).GetBytes(command);     //  Conversion Success
				try {
					tcpStream.Write(arrSend, 0, arrSend.Length);
				} catch (Exception) {
					tcpclnt.Close();
					// release mutex when leaving the critical section
					ShellInterface.communicationMutex.ReleaseMutex();
					throw new ShellInterfaceException(PBCL_enShellErrorCategory.TimeoutError);
				}

				// read incoming stream
				try {
					RcvLength = 1;

					// read partial responses from the TCP Stream
					while (RcvLength != 0) {
						// The loop only ends when Read returns 0, i.e. when the service closes the
						// connection; a stalled read throws and is reported as TimeoutError.
						RcvLength = tcpStream.Read(responseArray, 0, arrSize);
						respMemStr.Write(responseArray, 0, RcvLength);
					}


					respMemStr.Flush();
					// Rewind so the header scan below starts at the first received byte.
					respMemStr.Seek(0, SeekOrigin.Begin);
				} catch (Exception) {
					// release mutex when leaving the critical section
					ShellInterface.communicationMutex.ReleaseMutex();
					throw new ShellInterfaceException(PBCL_enShellErrorCategory.TimeoutError);
				}

				// read till beginning of response(" ")
				try {
					int dataTest;
					// Consumes the reply's header up to and including the first space, leaving the
					// returned stream positioned at the payload. A reply with no space, including
					// an empty one, ends as NoData.
					do {
						dataTest = respMemStr.ReadByte();
					} while ((char)dataTest != ' ' && dataTest != -1);

					if (dataTest == -1) {
						// the mutex is released by the handler below
						throw new ShellInterfaceException(PBCL_enShellErrorCategory.NoData);
					}
				} catch (Exception) {
					// release mutex when leaving the critical section
					ShellInterface.communicationMutex.ReleaseMutex();
					throw new ShellInterfaceException(PBCL_enShellErrorCategory.NoData);
				}

				tcpclnt.Client.Close();
				tcpStream.Close();
			} else {
				// release mutex when leaving the critical section
				ShellInterface.communicationMutex.ReleaseMutex();
				throw new ShellInterfaceException(PBCL_enShellErrorCategory.NoConnection2);
			}

			// release mutex when leaving the critical section
			ShellInterface.communicationMutex.ReleaseMutex();

			response = respMemStr;

			return true;
		}

	}
}
