using System;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading;

namespace System.Net.Sockets
{
	//
	// Port to work with a WinSock1 library
	//
	public unsafe class Socket : IDisposable
	{
		/// <summary>
		/// Every polling loop below sleeps this many milliseconds between native calls, so a
		/// blocking call waits in steps of at least 1 ms.
		/// </summary>
		const int acceptSleepTime = 1; // ms
		const int connectSleepTime = 1; // ms
		const int pollSleepTime = 1; // ms
		const int receiveSleepTime = 1; // ms
		const int sendSleepTime = 1; // ms

		private AddressFamily addressFamily = AddressFamily.Unknown;
		private SocketType socketType = SocketType.Unknown;
		private ProtocolType protocolType;

		private IPEndPoint remoteEndPoint;
		private IPEndPoint localEndPoint;

		private bool isBlocking = true;
		private bool isListening = false;
		private bool isDisposed = false;
		private bool isConnected = false;

		/// <summary>
		/// Used only by the blocking Connect loop; nothing in the class changes it from 10000 ms.
		/// </summary>
		private int connectTimeout = 10000; // 10 sec
		/// <summary>
		/// Zero or negative means the blocking send loops never time out.
		/// </summary>
		private int sendTimeout;
		/// <summary>
		/// Zero or negative means the blocking receive loops never time out.
		/// </summary>
		private int receiveTimeout;

		private SocketInfoInternal socketInfo;

		/// <summary>
		/// Only InterNetwork is accepted; any other family throws before a native socket is
		/// created.
		/// </summary>
		public Socket(AddressFamily addressFamily, SocketType socketType, ProtocolType protocolType)
		{
			if (addressFamily != AddressFamily.InterNetwork)
				throw new NotSupportedException();

			this.addressFamily = addressFamily;
			this.socketType = socketType;
			this.protocolType = protocolType;

			SocketInternal.Create(ref this.socketInfo, (int)socketType, (int)protocolType);
			// A null handle means the native create failed, and the error code must then be
			// nonzero; a valid handle with a nonzero code is treated as an inconsistency and
			// throws InvalidOperationException.
			if (this.socketInfo.SocketHandle == (void*)0)
			{
				CheckIsNotErrorCodeSuccess(this.socketInfo.ErrorCode, "SocketInternal.Create()");
				throw new SocketException(this.socketInfo.ErrorCode);
			}
			else
			{
				CheckIsErrorCodeSuccess(this.socketInfo.ErrorCode, "SocketInternal.Create()");
			}
		}

		// Function is used internally to create a socket from an accepted handle
		private Socket(Socket acceptSocket, IPEndPoint remoteEP, void* socketHandle)
		{
			addressFamily = acceptSocket.addressFamily;
			socketType = acceptSocket.socketType;
			protocolType = acceptSocket.protocolType;
			// A fresh info struct holds only the handle, so its error code starts at zero.
			this.socketInfo = new SocketInfoInternal();
			this.socketInfo.SocketHandle = socketHandle;
			isBlocking = acceptSocket.isBlocking;

			this.localEndPoint = acceptSocket.localEndPoint;
			this.remoteEndPoint = remoteEP;
			this.isConnected = true;
		}

		~Socket()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Closing the native socket happens once; the end point and state reset runs on every
		/// call, so Close after Dispose is harmless.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!isDisposed)
			{
				// Always dispose unmanaged resources if any
				SocketInternal.Close(ref this.socketInfo);
				isDisposed = true;
			}

			localEndPoint = null;
			remoteEndPoint = null;
			isConnected = false;
		}

		/// <summary>
		/// Gets the address family of the Socket
		/// </summary>
		public AddressFamily AddressFamily
		{
			get { return this.addressFamily; }
		}

		/// <summary>
		/// Gets and Sets boolean Blocking status of the Socket.
		/// <remarks>
		/// Default value is <b>true</b>
		/// </remarks>
		/// </summary>
		public bool Blocking
		{
			get { return this.isBlocking; }
			set
			{
				CheckDisposed();
				this.isBlocking = value;
			}
		}

		/// <summary>
		/// Gets a boolean value that indicates whether a Socket is connected 
		/// to a remote host as of the last Send or Receive operation.
		/// </summary>
		public bool Connected
		{
			// A pending non-blocking connect is finished lazily here: a zero-timeout connect poll
			// that succeeds flips the socket to connected.
			get
			{
				if (IsConnecting && PollInternal(0, SelectModeInternal.SelectConnect))
				{
					this.isConnected = true;
				}
				return this.isConnected;
			}
		}

		/// <summary>
		/// Connect sets the remote end point before the native connect, so a set remote end point
		/// without the connected flag means a connect is still pending.
		/// </summary>
		private bool IsConnecting
		{
			get { return !isConnected && remoteEndPoint != null; }
		}

		/// <summary>
		/// Gets or sets the Disabling state of the Nagle's algorithm (true or false).
		/// </summary>
		public bool NoDelay
		{
			get
			{
				// Value is not 0
				if ((int)GetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.NoDelay) != 0)
					return true;

				return false;
			}
			set
			{
				SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.NoDelay, value);
			}
		}

		/// <summary>
		/// Gets the protocol type of the Socket. 
		/// </summary>
		public ProtocolType ProtocolType
		{
			get { return this.protocolType; }
		}

		/// <summary>
		/// Gets the Socket type of the Socket instance. 
		/// </summary>
		public SocketType SocketType
		{
			get { return this.socketType; }
		}

		/// <summary>
		/// Gets the local end point of the socket (local address and port number).
		/// </summary>
		public EndPoint LocalEndPoint
		{
			get
			{
				CheckDisposed();
				return localEndPoint;
			}
		}

		/// <summary>
		/// Gets the remote end point of the socket (remote address and port number).
		/// </summary>
		public EndPoint RemoteEndPoint
		{
			get
			{
				CheckDisposed();
				return remoteEndPoint;
			}
		}

		/// <summary>
		/// Gets or sets a value that specifies how long the Socket will wait for 
		/// a send operation to complete successfully. 
		/// </summary>
		public int SendTimeout
		{
			get { return sendTimeout; }
			set
			{
				sendTimeout = value;
			}
		}

		/// <summary>
		/// Gets or sets a value that specifies how long the Socket will wait for 
		/// a receive operation to complete successfully. 
		/// </summary>
		public int ReceiveTimeout
		{
			get { return receiveTimeout; }
			set
			{
				receiveTimeout = value;
			}
		}

		/// <summary>
		/// Gets a Boolean that specifies if current instance is bind to a local socket.
		/// </summary>
		public bool IsBound
		{
			get
			{
				return localEndPoint != null;
			}
		}

		/// <summary>
		/// Gets or sets a Boolean value that specifies whether the Socket can send or receive 
		/// broadcast packets.
		/// </summary>
		public bool EnableBroadcast
		{
			get
			{
				if ((int)GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast) != 0)
					return true;
				return false;
			}
			set
			{
				SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, value);
			}
		}

		/// <summary>
		/// Reports only whether any data is readable: 1 or 0, never a byte count.
		/// </summary>
		internal int Available
		{
			get
			{
				if (PollInternal(0, SelectModeInternal.SelectRead))
				{
					return 1;
				} else
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Closes the Socket connection and releases all associated resources.
		/// </summary>
		public void Close()
		{
			Dispose(true);
		}

		/// <summary>
		/// Associates a Socket with a local endpoint.
		/// </summary>
		public void Bind(EndPoint endPoint)
		{
			CheckDisposed();

			if (endPoint == null)
				throw new ArgumentNullException();

			IPEndPoint ipEndPoint = endPoint as IPEndPoint;
			if (ipEndPoint == null)
				throw new ArgumentException();

			EndPointInternal epInternal = new EndPointInternal();
			epInternal.IPAddress = ipEndPoint.Address.AddressInternal;
			epInternal.Port = ipEndPoint.Port;

			if (!SocketInternal.Bind(ref socketInfo, ref epInternal))
			{
				CheckIsNotErrorCodeSuccess(socketInfo.ErrorCode, "SocketInternal.Bind()");
				throw new SocketException(socketInfo.ErrorCode);
			}
			else
			{
				CheckIsErrorCodeSuccess(socketInfo.ErrorCode, "SocketInternal.Bind()");
			}

			// The port is read back from the internal struct after the native bind, so a requested
			// port of 0 can be replaced by the port the native layer wrote back.
			localEndPoint = new IPEndPoint(ipEndPoint.Address, epInternal.Port);
		}

		/// <summary>
		/// Creates new Socket for a newly created connection.
		/// </summary>
		public Socket Accept()
		{
			CheckDisposed();

			// Accept rejects a connected socket, an unbound socket and one not listening, in that
			// order.
			if (!SocketHelper.ValidateProtocoltType(protocolType))
			{
				throw new SocketException(SocketError.ProtocolNotSupported);
			}

			// Throw if it is connected.
			if (isConnected)
				throw new SocketException(SocketError.IsConnected);
			
			if (!IsBound)
			{
				throw new InvalidOperationException();
			}

			if (!isListening)
			{
				throw new InvalidOperationException();
			}

			Socket newSocket = null;
			EndPointInternal epInternal = new EndPointInternal();
			void* socketHandle;

			// Repeat until the other end was connected
			while (true)
			{
				//
				// If we have a blocking socket.. just go ahead
				//
				socketHandle = SocketInternal.Accept(ref socketInfo, ref epInternal);
				// A non-null handle ends the loop; otherwise the error code must be nonzero and is
				// classified below.
				if (socketHandle != (void*)0)
					break;

				CheckIsNotErrorCodeSuccess(socketInfo.ErrorCode, "SocketInternal.Accept()");

				// Only codes outside the retry list in IsCriticalError abort; the others retry
				// while blocking.
				if (IsCriticalError(socketInfo.ErrorCode))
					throw new SocketException(socketInfo.ErrorCode);


				// If we are non-blocked.
				if (!isBlocking)
				{
					throw new SocketException(SocketError.WouldBlock);
				}

				//
				// Sleep if blocking
				Thread.Sleep(acceptSleepTime);
			}


			CheckIsErrorCodeSuccess(socketInfo.ErrorCode, "SocketInternal.Accept()");

			// The peer address and port come from the struct the native accept filled in.
			IPEndPoint remoteEP = new IPEndPoint((long)epInternal.IPAddress, epInternal.Port);
			newSocket = new Socket(this, remoteEP, socketHandle);

			return newSocket;
		}

		/// <summary>
		/// Returns false for codes that mean "try again later": 0, 10035, 10055 and 997. Every
		/// other code is fatal to the current operation.
		/// </summary>
		private bool IsCriticalError(int errorCode)
		{
			switch (errorCode)
			{
				case 0: // Not really error
					break;

				case 10035:
					// Only on a nonblocking socket
					//Resource temporarily unavailable
					break;

				case 10055:
					// Only on a nonblocking socket
					// No buffer space available to call this function.
					// The queue is probably full
					break;

				case 997:
					break;

				default:
					return true;
			}

			return false;
		}

		//
		// Default to AddressFamilye.Internetwork only?
		//
		public void Connect(string host, int port)
		{
			IPAddress address;
			if (!IPAddress.TryParse(host, out address))
				throw new ArgumentException();

			Connect(new IPEndPoint(address, port));
		}

		public void Connect(IPAddress address, int port)
		{
			Connect(new IPEndPoint(address, port));
		}

		public void Connect(EndPoint endPoint)
		{
			if (!SocketHelper.ValidateProtocoltType(protocolType))
			{
				throw new SocketException(SocketError.ProtocolNotSupported);
			}

			CheckDisposed();

			// Validate parameters
			if (endPoint == null)
				throw new ArgumentNullException();

			if (isConnected)
				throw new SocketException(SocketError.IsConnected);

			if (isListening)
				throw new InvalidOperationException();

			IPEndPoint ipAddress = endPoint as IPEndPoint;
			if (ipAddress == null)
				throw new ArgumentException();

			EndPointInternal epInternal = new EndPointInternal();
			epInternal.IPAddress = ipAddress.Address.AddressInternal;
			epInternal.Port = ipAddress.Port;

			// Check if connect if trying to connect to 0
			if (epInternal.IPAddress == 0)
				throw new SocketException(SocketError.AddressNotAvailable);

			// If they did not Bind a port before connect; we must do it now.
			if (localEndPoint == null)
			{
				Bind(new IPEndPoint(IPAddress.Any, 0));
			}

			int nonBlockingStart = Environment.TickCount;

			// Setting the remote end point first is what marks the socket as connecting for
			// IsConnecting, Connected and Poll; Disconnect clears it again on failure.
			if (this.remoteEndPoint == null)
				this.remoteEndPoint = new IPEndPoint((long)epInternal.IPAddress, epInternal.Port);

			// Datagram sockets make no native connect call; they only record the remote end point
			// and become connected.
			if (socketType != SocketType.Dgram)
			{
				if (!SocketInternal.Connect(ref this.socketInfo, ref epInternal))
				{
					CheckIsNotErrorCodeSuccess(this.socketInfo.ErrorCode, "SocketInternal.Connect()");

					// For WinCE, errorCode is 10056 when connection is success
					if (!isBlocking && this.socketInfo.ErrorCode == 10056)
					{
						// This fix must be kept. 
						// It is a bug in the socket api. It is trying to check inner workings of the socket.. and it fails yet still trying to return a error.
						this.socketInfo.ErrorCode = 0;
					}
					else
					{
						if (IsCriticalError(this.socketInfo.ErrorCode))
						{
							Disconnect();
							throw new SocketException(this.socketInfo.ErrorCode);
						}

						// A blocking connect polls until the connection completes, fails with a
						// critical code, or connectTimeout ms pass, checked after each failed
						// poll.
						if (isBlocking)
						{
							// Wait for the connection until the connect timeout expires
							while (!SocketInternal.Poll(ref this.socketInfo, (int)SelectModeInternal.SelectConnect, 0))
							{
								if (IsCriticalError(this.socketInfo.ErrorCode))
								{
									Disconnect();
									throw new SocketException(this.socketInfo.ErrorCode);
								}

								// Check for user connect timeout!
								int timeDiff = Environment.TickCount - nonBlockingStart;
								if (timeDiff > connectTimeout)
								{
									Disconnect();
									throw new SocketException(SocketError.TimedOut);
								}

								Thread.Sleep(connectSleepTime);
							} // while..
						}
						else
						{
							// A non-blocking connect with a retry code leaves the remote end point
							// set, so later Poll or Connected calls can complete it.
							throw new SocketException(SocketError.WouldBlock);
						}
					}
				}
				else
				{
					CheckIsErrorCodeSuccess(this.socketInfo.ErrorCode, "SocketInternal.Connect()");
				}
			} // if (socketType != SocketType.Dgram)

			isConnected = true;
		}

		/// <summary>
		/// Places a Socket in a listening state.
		/// </summary>
		public void Listen(int backlog)
		{
			CheckDisposed();

			if (!SocketHelper.ValidateProtocoltType(protocolType))
			{
				throw new SocketException(SocketError.ProtocolNotSupported);
			}

			if (isConnected)
			{
				// Throw if it is connected. We checked this before though.
				throw new SocketException(SocketError.IsConnected);
			}

			// Listen requires a prior Bind and reports SocketError.InvalidArgument without one.
			if (localEndPoint == null)
			{
				throw new SocketException(SocketError.InvalidArgument);
			}

			if (!SocketInternal.Listen(ref socketInfo, backlog))
			{
				CheckIsNotErrorCodeSuccess(socketInfo.ErrorCode, "SocketInternal.Listen()");
				throw new SocketException(socketInfo.ErrorCode);
			}
			else
			{
				CheckIsErrorCodeSuccess(socketInfo.ErrorCode, "SocketInternal.Listen()");
			}

			isListening = true;
		}

		/// <summary>
		/// Determines the status of the Socket.
		/// </summary>
		public bool Poll(int microSeconds, SelectMode mode)
		{
			CheckDisposed();

			// Error mode is not supported here and always throws.
			if (mode == SelectMode.SelectError)
				throw new NotSupportedException();

			// While connecting, only SelectWrite is answered, by a connect poll; other modes
			// return false without touching the native layer.
			if (IsConnecting)
			{
				return mode == SelectMode.SelectWrite &&
				       PollInternal(microSeconds, SelectModeInternal.SelectConnect);
			}

			// A listening socket answers only SelectRead, with an accept poll.
			if (isListening)
			{
				return mode == SelectMode.SelectRead &&
				       PollInternal(microSeconds, SelectModeInternal.SelectAccept);
			}

			// The public SelectMode value is cast directly to the internal mode, so their numbers
			// must line up.
			return PollInternal(microSeconds, (SelectModeInternal)mode);
		}

		/// <summary>
		/// The native poll is always called with zero wait; waiting is done here by sleeping
		/// between polls. Zero means one poll only.
		/// </summary>
		internal bool PollInternal(int microSeconds, SelectModeInternal mode)
		{
			bool status = false;

			if (microSeconds == 0)
			{
				status = SocketInternal.Poll(ref socketInfo, (int)mode, 0);

				if (status == false)
				{
					if (IsCriticalError(socketInfo.ErrorCode))
					{
						throw new SocketException(socketInfo.ErrorCode);
					}
				}
				else
				{
					CheckIsErrorCodeSuccess(socketInfo.ErrorCode, "SocketInternal.Poll()");
				}
			}
			else
			{
				int startTime = Environment.TickCount;
				// The wait is rounded up to whole ms: 1500 us gives 2 ms. A negative value gives
				// no limit, and then the loop runs until the poll succeeds or fails with a
				// critical code.
				int mSeconds = microSeconds / 1000 + (microSeconds % 1000 > 0 ? 1 : 0);

				while (true)
				{
					if (SocketInternal.Poll(ref socketInfo, (int)mode, 0))
					{
						CheckIsErrorCodeSuccess(socketInfo.ErrorCode, "SocketInternal.Poll()");
						status = true;
						break;
					}
					else
					{
						if (IsCriticalError(socketInfo.ErrorCode))
						{
							throw new SocketException(socketInfo.ErrorCode);
						}
					}

					if (mSeconds > 0)
					{
						// Check for user poll timeout!
						int timeDiff = Environment.TickCount - startTime;

						// Sleep for (microSeconds/1,000,000) seconds. Or leave the loop of time has expired.
						if (timeDiff >= mSeconds)
						{
							break;
						}
					}

					Thread.Sleep(pollSleepTime);
				} // while ..
			}

			// A successful connect poll also marks the socket connected.
			if (status && mode == SelectModeInternal.SelectConnect)
				isConnected = true;

			return status;
		}

		/// <summary>
		/// Receives data from a connected Socket or bound Socket into a receive buffer.
		/// </summary>
		public int Receive(byte[] buffer)
		{
			// The wrappers throw NullReferenceException on a null buffer before the argument
			// checks in the full overload run.
			return Receive(buffer, 0, buffer.Length, SocketFlags.None);
		}

		/// <summary>
		/// Overloaded method wrapper
		/// </summary>
		public int Receive(byte[] buffer, int size, SocketFlags sFlags)
		{
			return Receive(buffer, 0, size, sFlags);
		}

		/// <summary>
		/// Overloaded method wrapper
		/// </summary>
		public int Receive(byte[] buffer, SocketFlags sFlags)
		{
			return Receive(buffer, 0, buffer.Length, sFlags);
		}

		/// <summary>
		/// Receives data from a connected Socket. This is the extended version of our familly (Receive()).
		/// </summary>
		///   
		/// <remarks>
		/// Parameters;
		///    buffer - Data buffer to receive data.
		///    offset - Offset position in the data buffer to begin receiving.
		///    size   - Size of the total data buffer where cand be received.
		///   
		///    socketFlags - See "socketCalls.h"
		///          NONE,
		///          OOB,
		///          PARTIAL
		/// </remarks>
		public int Receive(byte[] buffer, int offset, int size, SocketFlags socketFlags)
		{
			if (!SocketHelper.ValidateProtocoltType(protocolType))
			{
				throw new SocketException(SocketError.ProtocolNotSupported);
			}

			CheckDisposed();

			// Datagram sockets also need Connect first, since receive and send use the remote end
			// point it stores.
			if (!isConnected)
				throw new SocketException(SocketError.NotConnected);

			// Validate parameters
			if (buffer == null)
				throw new ArgumentNullException();

			// If offset is negative
			// If offset is higher than length of buffer
			if (offset < 0 || offset > buffer.Length)
				throw new ArgumentOutOfRangeException();

			// If size is smaller than zero or if offset+size is larger than byffer; the lenght
			if (size < 0 || (offset + size) > buffer.Length)
				throw new ArgumentOutOfRangeException();

			// Throw if other flags are set
			// Not supported
			if ((int)socketFlags != 0)
				throw new NotSupportedException();

			// Calculate timeout
			int startTicks = Environment.TickCount;
			int bytesReceived = 0;

			// Taking the address of buffer[offset] throws when offset equals the buffer length,
			// including an empty buffer, even though the checks above allow it.
			fixed(byte* bufferPtr = &buffer[offset])
			{
				while (true)
				{
					// For a blocking socket this will run forever untill a timeout occurs
					// For a non blocking socket it is the same forever loop
					if (socketType == SocketType.Dgram)
					{
						EndPointInternal endPoint = new EndPointInternal();
						// For datagram sockets the stored remote end point is passed to the native
						// receive-from call.
						endPoint.IPAddress = this.remoteEndPoint.Address.AddressInternal;
						endPoint.Port = this.remoteEndPoint.Port;

						bytesReceived = SocketInternal.ReceiveFrom(ref this.socketInfo, ref endPoint, bufferPtr, size);
					}
					else
					{
						bytesReceived = SocketInternal.Receive(ref this.socketInfo, bufferPtr, size);
					}

					// Zero counts as success, so a zero return ends the loop without retry.
					if (bytesReceived >= 0)
						break;

					if (IsCriticalError(this.socketInfo.ErrorCode))
					{
						throw new SocketException(this.socketInfo.ErrorCode);
					}
					else
					{
						if (!this.isBlocking)
						{
							// We should have got a 'bytesReceived' above.
							throw new SocketException(SocketError.WouldBlock);
						}
					}

					// The timeout is checked only after a failed attempt, so a blocking receive
					// always tries at least once.
					if (receiveTimeout > 0)
					{
						int timeDiff = Environment.TickCount - startTicks;
						if (timeDiff >= receiveTimeout)
						{
							throw new SocketException(SocketError.TimedOut);
						}
					}

					// Give up timeslice
					Thread.Sleep(receiveSleepTime);
				}

				CheckIsErrorCodeSuccess(this.socketInfo.ErrorCode, "SocketInternal.Receive(..)");
			} // fixed(..)

			return bytesReceived;
		}

		public int ReceiveFrom(byte[] buffer, ref EndPoint endPoint)
		{
			return ReceiveFrom(buffer, 0, buffer.Length, SocketFlags.None, ref endPoint);
		}

		public int ReceiveFrom(byte[] buffer, SocketFlags socketFlags, ref EndPoint endPoint)
		{
			return ReceiveFrom(buffer, 0, buffer.Length, socketFlags, ref endPoint);
		}

		public int ReceiveFrom(byte[] buffer, int size, SocketFlags socketFlags, ref EndPoint endPoint)
		{
			return ReceiveFrom(buffer, 0, size, socketFlags, ref endPoint);
		}

		public int ReceiveFrom(byte[] buffer, int offset, int size, SocketFlags socketFlags, ref EndPoint endPoint)
		{
			CheckDisposed();

			// On a stream socket this is a plain Receive, and the end point argument is left
			// unchanged.
			if (socketType == SocketType.Stream)
			{
				// TCP
				if (!isConnected)
				{
					throw new SocketException(SocketError.NotConnected);
				}

				return Receive(buffer, offset, size, socketFlags);
			}
			else
			{
				// UDP
				// Validate parameters
				if (buffer == null || endPoint == null)
					throw new ArgumentNullException();

				// A negative size passes this check; the block below turns size 0 or less into a
				// null buffer of length 0.
				if (offset < 0 || (offset + size) > buffer.Length)
					throw new ArgumentOutOfRangeException();

				int bytesReceived = 0;

				// Throw if other flags are set. Not supported
				if ((int)socketFlags != 0)
					throw new NotSupportedException();

				EndPointInternal epInternal = new EndPointInternal();
				int startTicks = Environment.TickCount;

				fixed (byte* bufferPtr = &buffer[offset])
				{
					//
					// To solve (Compact framework bug?)
					// Exception occurs when passing "null" as buffer parameter. It requires <var>binding</var>..
					//
					int tmpSize = size;
					byte* tmpBufferPtr = bufferPtr;
					// With no room to receive, the native call gets a null pointer and length 0
					// rather than a pointer into the array.
					if (size <= 0)
					{
						tmpSize = 0;
						tmpBufferPtr = null;
					}
					// End fix
        			
					while (true)
					{
						bytesReceived = SocketInternal.ReceiveFrom(ref socketInfo,
							ref epInternal,
							tmpBufferPtr,
							tmpSize);

						if (bytesReceived >= 0)
							break;

						if (IsCriticalError(this.socketInfo.ErrorCode))
							throw new SocketException(socketInfo.ErrorCode);
						else
						{
							if (!isBlocking)
								throw new SocketException(SocketError.WouldBlock);
						}

						if (receiveTimeout > 0)
						{
							int timeDiff = Environment.TickCount - startTicks;
							if (timeDiff >= receiveTimeout)
							{
								throw new SocketException(SocketError.TimedOut);
							}
						}

						Thread.Sleep(receiveSleepTime);
					}

					CheckIsErrorCodeSuccess(socketInfo.ErrorCode, "SocketInternal.ReceiveFrom(..)");
				}

				// The caller's end point is replaced with the sender address the native call
				// filled in.
				endPoint = new IPEndPoint((long)epInternal.IPAddress, epInternal.Port);

				return (int)bytesReceived;
			}
		}

		/// <summary>
		/// Sends data to a connected Socket.
		/// </summary>
		public int Send(byte[] buf)
		{
			return Send(buf, 0, buf.Length, SocketFlags.None);
		}

		/// <summary>
		/// Overloaded method wrapper
		/// </summary>
		/// <param name="buf">Sending data buffer</param>
		/// <param name="size">Sending data buffer size</param>
		/// <param name="sFlags">One of the SocketFlags values</param>
		public int Send(byte[] buf, int size, SocketFlags sFlags)
		{
			return Send(buf, 0, size, sFlags);
		}

		/// <summary>
		/// Overloaded method wrapper
		/// </summary>
		public int Send(byte[] buf, SocketFlags sFlags)
		{
			return Send(buf, 0, buf.Length, sFlags);
		}

		/// <summary>
		/// Sends data to a connected Socket. This is the extended version of our familly (Send()).
		/// </summary>
		///   
		/// <remarks>
		/// Parameters;
		///    buf - The data buffer to send
		///    offset - The zero-based position in the buffer parameter a starting sending from
		///    size - The size of the buffer where sending date must start
		/// 
		///    socketFlags - see "socketCalls.h"
		///          NONE,
		///          OOB,
		///          PARTIAL
		/// </remarks>
		public int Send(byte[] buffer, int offset, int size, SocketFlags socketFlags)
		{
			if (!SocketHelper.ValidateProtocoltType(protocolType))
			{
				throw new SocketException(SocketError.ProtocolNotSupported);
			}

			CheckDisposed();

			if (!isConnected)
				throw new SocketException(SocketError.NotConnected);

			// Validate parameters
			if (buffer == null)
				throw new ArgumentNullException();

			// If offset is negative
			// If offset is higher than length of buffer
			if (offset < 0 || offset > buffer.Length)
				throw new ArgumentOutOfRangeException();

			// If size is smaller than zero or if offset+size is larger than byffer; the lenght
			if (size < 0 || (offset + size) > buffer.Length)
				throw new ArgumentOutOfRangeException();

			// Throw if other flags are set
			// Not supported
			if ((int)socketFlags != 0)
				throw new NotSupportedException();

			int bytesSent = 0;
			int startTicks = Environment.TickCount;

			// A blocking send repeats until all size bytes are written, advancing the pointer by
			// what was sent so far; a non-blocking send returns after the first successful native
			// call, which may be a partial count.
			while (true)
			{
				int ret = 0;
				// The buffer is pinned only around each native call so it can move during the
				// sleep between attempts.
				fixed (byte* pStart = &buffer[offset])
				{
					if (socketType == SocketType.Dgram)
					{
						EndPointInternal epInternal = new EndPointInternal();
						epInternal.IPAddress = remoteEndPoint.Address.AddressInternal;
						epInternal.Port = remoteEndPoint.Port;

						ret = SocketInternal.SendTo(ref socketInfo, ref epInternal, pStart + bytesSent, size - bytesSent);
					}
					else
					{
						ret = SocketInternal.Send(ref socketInfo, pStart + bytesSent, size - bytesSent);

					}
				}

				if (ret < 0)
				{
					CheckIsNotErrorCodeSuccess(socketInfo.ErrorCode, "SocketInternal.Send()");

					if (IsCriticalError(socketInfo.ErrorCode))
					{
						throw new SocketException(socketInfo.ErrorCode);
					}
					else
					{
						if (!isBlocking)
						{
							throw new SocketException(SocketError.WouldBlock);
						}
					}
				}
				else
				{
					CheckIsErrorCodeSuccess(socketInfo.ErrorCode, "SocketInternal.Send()");

					bytesSent += ret;
					if (!isBlocking ||
						// sent everything
						bytesSent == size)
					{
						break;
					}
				}

				// The send timeout counts from the start of the call and also covers a partly
				// finished send.
				if (sendTimeout > 0)
				{
					int timeDiff = Environment.TickCount - startTicks;
					if (timeDiff >= sendTimeout)
					{
						throw new SocketException(SocketError.TimedOut);
					}
				}

				// Yield to other threads.
				Thread.Sleep(sendSleepTime);

			} // while ..

			return bytesSent;
		}

		public int SendTo(byte[] buffer, EndPoint endPoint)
		{
			return SendTo(buffer, 0, buffer.Length, SocketFlags.None, endPoint);
		}

		public int SendTo(byte[] buffer, SocketFlags socketFlags, EndPoint endPoint)
		{
			return SendTo(buffer, 0, buffer.Length, socketFlags, endPoint);
		}

		public int SendTo(byte[] buffer, int size, SocketFlags socketFlags, EndPoint endPoint)
		{
			return SendTo(buffer, 0, size, socketFlags, endPoint);
		}

		public int SendTo(byte[] buffer, int offset, int size, SocketFlags socketFlags, EndPoint endPoint)
		{
			CheckDisposed();

			// Validate parameters
			if (buffer == null || endPoint == null)
				throw new ArgumentNullException();

			// If offset is negative
			// If offset is higher than length of buffer
			if (offset < 0 || offset > buffer.Length)
				throw new ArgumentOutOfRangeException();

			// If size is smaller than zero or if offset+size is larger than byffer; the lenght
			if (size < 0 || (offset + size) > buffer.Length)
				throw new ArgumentOutOfRangeException();

			if (this.addressFamily != AddressFamily.InterNetwork)
			{
				throw new NotSupportedException();
			}

			// Only IPEndPoint targets are supported.
			IPEndPoint endPointSunken = endPoint as IPEndPoint;
			if (endPointSunken == null)
				throw new NotSupportedException();

			if ((int)socketFlags != 0)
				throw new NotSupportedException();

			int startTicks = Environment.TickCount;

			EndPointInternal epInternal = new EndPointInternal();
			epInternal.IPAddress = endPointSunken.Address.AddressInternal;
			epInternal.Port = endPointSunken.Port;

			int bytesSent = 0;
			while (true)
			{
				int ret = 0;
				// A zero size sends an empty datagram with a null pointer, since buffer[offset]
				// could be past the end.
				if (size > 0)
				{
					fixed (byte* pStart = &buffer[offset])
					{
						ret = SocketInternal.SendTo(ref socketInfo,
							ref epInternal, pStart + bytesSent, size - bytesSent);
					}
				}
				else
				{
					ret = SocketInternal.SendTo(ref socketInfo,
							ref epInternal, null, 0);
				}

				if (ret < 0)
				{
					CheckIsNotErrorCodeSuccess(socketInfo.ErrorCode, "SocketInternal.SendTo()");

					if (IsCriticalError(this.socketInfo.ErrorCode))
						throw new SocketException(this.socketInfo.ErrorCode);
					else
					{
						if (!isBlocking)
						{
							// Would block
							throw new SocketException(SocketError.WouldBlock);
						}
					}
				}
				else
				{
					CheckIsErrorCodeSuccess(socketInfo.ErrorCode, "SocketInternal.Send()");

					bytesSent += ret;
					// With size 0 a single successful call of 0 bytes meets bytesSent == size and
					// ends the loop.
					if (!isBlocking ||
						// sent everything
						bytesSent == size)
					{
						break;
					}
				}

				if (sendTimeout > 0)
				{
					int timeDiff = Environment.TickCount - startTicks;
					if (timeDiff >= sendTimeout)
					{
						throw new SocketException(SocketError.TimedOut);
					}
				}

				// Give up timeslice
				Thread.Sleep(sendSleepTime);
			} // while

			return bytesSent;
		}

		/// <summary>
		/// Sets the value of the specified Socket option.
		/// </summary>
		public void SetSocketOption(SocketOptionLevel optionLevel, SocketOptionName optionName, bool optionValue)
		{
			// Level and name are checked before the disposed check, so a bad option throws even on
			// a disposed socket.
			CheckSocketOptionArguments(optionLevel, optionName);
			CheckDisposed();

			// The bool is passed to the native layer as 1 or 0.
			int optionValueInt = optionValue ? 1 : 0;

			SocketInternal.SetSocketOption(ref socketInfo, (int)optionName, optionValueInt);
			
			if (socketInfo.ErrorCode != 0)
				throw new SocketException(socketInfo.ErrorCode);
		}

		public void SetSocketOption(SocketOptionLevel optionLevel, SocketOptionName optionName, int optionValue)
		{
			CheckSocketOptionArguments(optionLevel, optionName);
			CheckDisposed();

			SocketInternal.SetSocketOption(ref socketInfo, (int)optionName, optionValue);
			
			if (socketInfo.ErrorCode != 0)
				throw new SocketException(socketInfo.ErrorCode);
		}

		/// <summary>
		/// Only Linger at socket level and Add/DropMembership at IP level are handled here; every
		/// other pair ends in InvalidArgument.
		/// </summary>
		public void SetSocketOption(SocketOptionLevel optionLevel, SocketOptionName optionName, object optionValue)
		{
			CheckSocketOptionArguments(optionLevel, optionName);
			CheckDisposed();

			// Check for arguments
			if (optionValue == null)
				throw new ArgumentNullException();

			if (optionLevel == SocketOptionLevel.Socket && optionName == SocketOptionName.Linger)
			{
				LingerOption linger = optionValue as LingerOption;
				if (linger == null)
					throw new SocketException(SocketError.InvalidArgument);

				// Native struct
				LingerOpt lingerStruct = new LingerOpt();
				lingerStruct.enable = linger.Enabled;
				lingerStruct.lingerTime = linger.LingerTime;

				// Occurs when trying to set a negative time period.
				if (linger.LingerTime < 0 || linger.LingerTime > ushort.MaxValue)
					throw new SocketException(SocketError.InvalidArgument);

				SocketInternal.SetSocketOption2(ref socketInfo, (int)optionName, (void*)&lingerStruct, sizeof(LingerOpt));
				
				if (socketInfo.ErrorCode != 0)
					throw new SocketException(socketInfo.ErrorCode);

				return;
			}
			else if (optionLevel == SocketOptionLevel.IP)
			{
				if (optionName == SocketOptionName.AddMembership || optionName == SocketOptionName.DropMembership)
				{
					MulticastOption membership = optionValue as MulticastOption;
					if (membership == null)
						throw new SocketException(SocketError.InvalidArgument);

					MulticastOpt mcOption = new MulticastOpt();
					mcOption.InterfaceIndex = membership.InterfaceIndex;

					uint addr;
					byte[] b = membership.LocalAddress.GetAddressBytes();
					addr = (uint)((uint)(b[3]) << 24) + ((uint)(b[2]) << 16) + ((uint)(b[1]) << 8) + (uint)(b[0]);
					mcOption.LocalAddress = addr;

					b = membership.Group.GetAddressBytes();
					addr = (uint)((uint)(b[3]) << 24) + ((uint)(b[2]) << 16) + ((uint)(b[1]) << 8) + (uint)(b[0]);
					mcOption.Group = addr;

					SocketInternal.SetSocketOption2(ref socketInfo, (int)optionName, (void*)&mcOption, sizeof(MulticastOpt));

					if (socketInfo.ErrorCode != 0)
						throw new SocketException(socketInfo.ErrorCode);

					return;
				}
			}

			throw new SocketException(SocketError.InvalidArgument);
		}

		/// <summary>
		/// Returns the value of a Socket option.
		/// </summary>
		public object GetSocketOption(SocketOptionLevel optionLevel, SocketOptionName optionName)
		{
			CheckSocketOptionArguments(optionLevel, optionName);
			CheckDisposed();

			// Only the option name goes to the native call; the level is used for validation
			// alone.
			int optionValue = SocketInternal.GetSocketOption(ref socketInfo, (int)optionName);

			if (socketInfo.ErrorCode != 0)
				throw new SocketException(socketInfo.ErrorCode);

			return optionValue;
		}

		private void CheckDisposed()
		{
			if (isDisposed == true)
				throw new ObjectDisposedException(this.ToString());
		}

		private void Disconnect()
		{
			this.remoteEndPoint = null;
			this.isConnected = false;
		}

		/// <summary>
		/// Throws when a native call reported success but left a nonzero error code.
		/// </summary>
		private void CheckIsErrorCodeSuccess(int errorCode, string internalOperation)
		{
			if (errorCode != 0)
			{
				throw new InvalidOperationException(
					internalOperation + " operation was successful but errorCode is not 'Success' but "
					+ ((SocketError)errorCode).ToString()
					);
			}
		}

		private void CheckIsErrorCodeWouldBlock(int errorCode, string internalOperation)
		{
			if (errorCode != (int)SocketError.WouldBlock)
			{
				throw new InvalidOperationException(
					internalOperation + " operation was NOT successful but errorCode is not 'WouldBlock' but "
					+ ((SocketError)errorCode).ToString()
					);
			}
		}

		/// <summary>
		/// Throws when a native call reported failure but left error code 0.
		/// </summary>
		private static void CheckIsNotErrorCodeSuccess(int errorCode, string internalOperation)
		{
			if (errorCode == 0)
			{
				throw new InvalidOperationException(
					internalOperation + " operation was NOT successful but has invalid errorCode 'Success'"
					);
			}
		}

		/// <summary>
		/// Only Tcp, Udp, IP and Socket levels pass; every other level throws
		/// NotSupportedException. This check runs before every get or set.
		/// </summary>
		private void CheckSocketOptionArguments(SocketOptionLevel optionLevel, SocketOptionName optionName)
		{
			switch (optionLevel)
			{
				case SocketOptionLevel.Tcp:
				case SocketOptionLevel.Udp:
				case SocketOptionLevel.IP:
				case SocketOptionLevel.Socket:
					switch (optionName)
					{
						// Broadcast is accepted only on datagram sockets and only at socket level.
						case SocketOptionName.Broadcast:
							// Only applicable to non-stream sockets
							if (this.SocketType == SocketType.Dgram)
							{
								// Contrary to the norm, MSDN states this option can only occur at SOL_SOCKET
								if (optionLevel != SocketOptionLevel.Socket)
									throw new SocketException(SocketError.InvalidArgument);
							}
							else
							{
								throw new SocketException(SocketError.InvalidArgument);
							}
							break;

						case SocketOptionName.ReuseAddress:
						case SocketOptionName.KeepAlive:
							if (optionLevel != SocketOptionLevel.Socket)
								throw new SocketException(SocketError.InvalidArgument);
							break;

						case SocketOptionName.NoDelay:
							if (optionLevel != SocketOptionLevel.Tcp)
								throw new SocketException(SocketError.InvalidArgument);
							break;

						// These names are allowed only at IP or Udp level.
						case SocketOptionName.MulticastInterface:
						case SocketOptionName.MulticastTimeToLive:
						case SocketOptionName.MulticastLoopback:
						case SocketOptionName.AddMembership:
						case SocketOptionName.DropMembership:
						case SocketOptionName.AddSourceMembership:
						case SocketOptionName.DropSourceMembership:
							if (optionLevel != SocketOptionLevel.IP
								&& optionLevel != SocketOptionLevel.Udp
								)
								throw new SocketException(SocketError.InvalidArgument);
							break;

						// Linger is accepted only at Socket level here.
						case SocketOptionName.Linger:
							if (optionLevel != SocketOptionLevel.Socket)
							{
								throw new SocketException(SocketError.InvalidArgument);
							}
							break;

						default:
							throw new NotSupportedException(optionLevel.ToString());
					} // switch( optionName )

					break;

				default:
					throw new NotSupportedException(optionLevel.ToString());
			} // switch(..)
		}

	} // class..
} // namespace..
