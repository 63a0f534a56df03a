/*
 * Wraps a native socket handle, held in socketInfo and driven through SocketInternal, as a managed
 * IPv4 socket with blocking and non-blocking modes. Each native call reports through a return
 * value plus socketInfo.ErrorCode. The code checks that the two agree, throws SocketException for
 * codes that IsCriticalError rejects, throws WouldBlock in non-blocking mode, and otherwise sleeps
 * 1 ms and retries. Bind sets localEndPoint, Listen needs it, and Accept needs Listen. Send and
 * Receive need isConnected, which is set by Connect, by a connect poll, or for accepted sockets.
 * Datagram sockets use the same paths, and for them Connect records the peer without a native
 * connect.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace System.Net.Sockets 
{    
    public class Socket : IDisposable
    {        		
        #region Members
        /// <summary>
        /// Pause in milliseconds between retries in the Accept, Connect, Poll, Receive and Send
        /// loops; each loop sleeps this long after a non-critical failure before calling the native
        /// side again.
        /// </summary>
        private const int acceptSleepTime  = 1;
        private const int connectSleepTime = 1;
        private const int pollSleepTime    = 1;
        private const int receiveSleepTime = 1;
        private const int sendSleepTime    = 1;
        
        private ProtocolType protocolType;
        /// <summary>
        /// Peer address. Connect sets it before the native connect finishes, so a non-null value
        /// while isConnected is false is what IsConnecting treats as a connect in progress.
        /// Disconnect and Dispose clear it.
        /// </summary>
        private IPEndPoint remoteEndPoint;
        /// <summary>
        /// Non-null means bound (IsBound). Bind sets it, accepted sockets copy it from the
        /// listener, and Dispose clears it.
        /// </summary>
        private IPEndPoint localEndPoint;  
        
        private bool isListening = false;
        /// <summary>
        /// Guards the single native Close; once it is true, CheckDisposed makes most members throw
        /// ObjectDisposedException.
        /// </summary>
        private bool isDisposed  = false;
        private bool isConnected = false;        
        /// <summary>
        /// When false, loops that would otherwise wait throw SocketException WouldBlock instead.
        /// Send and SendTo also return after the first successful native call, even if it sent only
        /// part of the data.
        /// </summary>
        private bool isBlocking  = true;
        
        /// <summary>
        /// Milliseconds a blocking Connect waits for connect completion, measured with
        /// Environment.TickCount. It is only assigned here, so it is always 10000.
        /// </summary>
        private int connectTimeout = 10000;
        /// <summary>
        /// Milliseconds. Only values above zero impose a limit, so the default 0, or any negative
        /// value, lets a blocking Send or SendTo retry without end.
        /// </summary>
        private int sendTimeout    = 0;
        /// <summary>
        /// Milliseconds. Only values above zero impose a limit, so with 0 or a negative value a
        /// blocking Receive or ReceiveFrom retries without end.
        /// </summary>
        private int receiveTimeout = 0;        
        
        /// <summary>
        /// Holds the native handle and the ErrorCode that each SocketInternal call leaves behind.
        /// It is passed by ref so the native side can update both, and every check after a call
        /// reads ErrorCode from here.
        /// </summary>
        private SocketInfoInternal socketInfo;
        
        /// <summary>
        /// Unknown is only a default for both fields; both constructors overwrite them.
        /// </summary>
        private AddressFamily addressFamily = AddressFamily.Unknown;
        private SocketType socketType       = SocketType.Unknown;
        #endregion
                                         																									
        #region Constructors
        /// <summary>
        /// Only InterNetwork is accepted. A null handle from SocketInternal.Create means failure,
        /// and its ErrorCode becomes the SocketException. A non-null handle must come with
        /// ErrorCode 0, or CheckIsErrorCodeSuccess throws InvalidOperationException.
        /// </summary>
        public unsafe Socket(AddressFamily addressFamily, SocketType socketType, ProtocolType protocolType)
        {			
            if (addressFamily != AddressFamily.InterNetwork)
                throw new NotSupportedException();				
							
            this.addressFamily = addressFamily;
            this.socketType    = socketType;
            this.protocolType  = protocolType;
                        			
            SocketInternal.Create(ref socketInfo, (int)socketType, (int)protocolType);    
			
            if (socketInfo.SocketHandle == null)
            {                				
                // Turns a failure that reports code 0 into InvalidOperationException, so the
                // SocketException below never carries 0.
                CheckIsNotErrorCodeSuccess(socketInfo.ErrorCode, "SocketInternal.Create()");
                throw new SocketException(socketInfo.ErrorCode);
            }
            CheckIsErrorCodeSuccess(socketInfo.ErrorCode, "SocketInternal.Create()");  						
        }                
        
        /// <summary>
        /// Used only by Accept to build the connection it returns. The new socket copies family,
        /// type, protocol, blocking mode and local endpoint from the listener, and takes the peer
        /// from the accept result. It starts out connected and not listening, so Send and Receive
        /// work on it at once.
        /// </summary>
        private unsafe Socket(Socket acceptSocket, IPEndPoint remoteEP, void* socketHandle)
        {			
            addressFamily = acceptSocket.addressFamily;
            socketType    = acceptSocket.socketType;
            protocolType  = acceptSocket.protocolType;
            
            // A fresh SocketInfoInternal with only the handle set, rather than the listener's
            // native state.
            socketInfo                 = new SocketInfoInternal();
            socketInfo.SocketHandle    = socketHandle;			
            
            isBlocking    = acceptSocket.isBlocking;            
            localEndPoint = acceptSocket.localEndPoint;
            remoteEndPoint = remoteEP;
            isConnected = true;
        }
        #endregion
        /// <summary>
        /// Runs Dispose(false) when Dispose was never called; that call still closes the native
        /// handle, once.
        /// </summary>
        ~Socket()
        {
            Dispose(false);
        }
        
        #region IDisposable interface methods
        public void Dispose()
        {
            Dispose (true);
            // Skips the finalizer for a socket that is already closed.
            GC.SuppressFinalize(this);
        } //Dispose             
        
        /// <summary>
        /// The disposing flag is not consulted: on either path, only the first call closes the
        /// native socket, guarded by isDisposed. Clearing the endpoints and isConnected happens on
        /// every call, so afterwards IsBound, Connected and IsConnecting report false.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!isDisposed)
            {    
                SocketInternal.Close(ref socketInfo);   			 					              
                
                isDisposed = true;
            }			
            
            localEndPoint  = null;
            remoteEndPoint = null;			
            isConnected    = false;            
        } //Dispose
        #endregion
        
        #region Properties       
        public AddressFamily AddressFamily
        {
            get { return addressFamily; }
        }
		        
        /// <summary>
        /// The setter makes no native call; the flag only steers the retry loops in this class.
        /// </summary>
        public bool Blocking
        {
            get { return isBlocking; }
            set 
            { 
                CheckDisposed();

                isBlocking = value; 
            }
        }
		        
        /// <summary>
        /// While a connect is pending, each read polls once with zero wait for connect completion
        /// and sets isConnected when the poll succeeds; PollInternal also sets the flag itself. A
        /// critical error during that poll throws from the getter.
        /// </summary>
        public bool Connected
        {
            get 
			{				
                if (IsConnecting && PollInternal(0, SelectModeInternal.SelectConnect))
                {
                    isConnected = true;
                }				
                
                return isConnected; 
            }
        }
        
        /// <summary>
        /// True between Connect storing remoteEndPoint and the connection being confirmed, for
        /// example after a non-blocking Connect threw WouldBlock. Disconnect clears remoteEndPoint,
        /// so a failed connect does not stay pending.
        /// </summary>
        private bool IsConnecting
        {
            get { return (isConnected == false && remoteEndPoint != null); }
        }
		        
        /// <summary>
        /// Goes through GetSocketOption and SetSocketOption at Tcp level, which
        /// CheckSocketOptionArguments accepts; any nonzero native value reads as true.
        /// </summary>
        public bool NoDelay
        {
            get 
            { 							
                int intBool = (int)GetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.NoDelay);			
                return (intBool == 0) ? false : true;
            }
            
            set 
            { 
                SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.NoDelay, value); 				
            }
        }
		
        public ProtocolType ProtocolType
        {
            get { return protocolType; }
        }

        public SocketType SocketType
        {
            get { return socketType; }
        }
		        
        public EndPoint LocalEndPoint
        {
            get 
            { 	
                CheckDisposed();

                return localEndPoint; 
            }
        }
		        
        public EndPoint RemoteEndPoint
        {
            get
            {
                CheckDisposed();

                return remoteEndPoint; 
            }
        }		
        
        /// <summary>
        /// No validation and no native call; only the Send and SendTo loops read this value.
        /// </summary>
        public int SendTimeout
        {
            get { return this.sendTimeout; }
            set { this.sendTimeout = value; }
        }		
        
        public int ReceiveTimeout
        {
            get { return this.receiveTimeout; }
            set { this.receiveTimeout = value; }
        }
		
        public bool IsBound
        {
            get { return localEndPoint != null; }
        }
		
		/// <summary>
		/// Socket-level Broadcast option. CheckSocketOptionArguments rejects it with
		/// InvalidArgument unless the socket is Dgram, so reading or writing it on a stream socket
		/// throws.
		/// </summary>
		public bool EnableBroadcast
		{
            get
            { 
                int intBool = (int)GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast);
                return (intBool == 0) ? false : true;
            }

            set
            { 
                SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, value); 				
            }
		}
        
        /// <summary>
        /// Not a byte count: a zero-wait read poll maps ready to 1 and not ready to 0.
        /// </summary>
        internal int Available
        {
           get { return (PollInternal(0, SelectModeInternal.SelectRead) ? 1 : 0); }
        }
        #endregion
		
        #region Methods					        
        /// <summary>
        /// Same as Dispose(true) but without SuppressFinalize; the finalizer later finds isDisposed
        /// set and only clears the fields again.
        /// </summary>
        public void Close()
        {
            Dispose(true);
        }
        
        /// <summary>
        /// Converts the endpoint to the native EndPointInternal form, binds, and on success records
        /// localEndPoint, which IsBound, Listen and Accept depend on. Connect calls this itself
        /// with IPAddress.Any and port 0 when the socket is unbound.
        /// </summary>
        public void Bind(EndPoint endPoint)
        {
            CheckDisposed();
			
            if (endPoint == null) 
				throw new ArgumentNullException();
			
            IPEndPoint iPEndPoint = endPoint as IPEndPoint;
			
            if (iPEndPoint == null) 
				throw new ArgumentException();
			
			
            EndPointInternal endPointInternal = new EndPointInternal();			
            endPointInternal.IPAddress = iPEndPoint.Address.AddressInternal;
            endPointInternal.Port = iPEndPoint.Port;
						
            if (!SocketInternal.Bind(ref socketInfo, ref endPointInternal))
            {                
                CheckIsNotErrorCodeSuccess(socketInfo.ErrorCode, "SocketInternal.Bind()");
                throw new SocketException(socketInfo.ErrorCode);
            }
            
            CheckIsErrorCodeSuccess(socketInfo.ErrorCode, "SocketInternal.Bind()");
            
            // The port is read back from the struct passed by ref, so any port the native call
            // wrote there replaces the requested one; the address stays as given.
            localEndPoint = new IPEndPoint(iPEndPoint.Address, endPointInternal.Port);			
        }        
        
         /// <summary>
         /// Checks run in order: not disposed, protocol accepted by
         /// SocketHelper.ValidateProtocoltType, not connected, bound, listening. It then retries
         /// the native accept until a handle appears; a blocking socket waits with no time limit,
         /// sleeping acceptSleepTime between tries.
         /// </summary>
         unsafe public Socket Accept()
         {	
            CheckDisposed();

            if (!SocketHelper.ValidateProtocoltType(protocolType)) 
                throw new SocketException(SocketError.ProtocolNotSupported);            
            
            if (isConnected)                            
                throw new SocketException(SocketError.IsConnected);   
                
			if (!IsBound)
                throw new InvalidOperationException();

            if (!isListening)  
                throw new InvalidOperationException();
				    
            Socket socket = null;
            EndPointInternal endPointInternal = new EndPointInternal();    
            void* socketHandle;

            while (true)
            {
               // A null handle with a non-critical ErrorCode means no connection is pending yet;
               // on success endPointInternal receives the peer address.
               socketHandle = SocketInternal.Accept(ref socketInfo, ref endPointInternal);

                if (socketHandle != null)
                        break;

                CheckIsNotErrorCodeSuccess(socketInfo.ErrorCode, "SocketInternal.Accept()");

                if (IsCriticalError(socketInfo.ErrorCode))
                    throw new SocketException(socketInfo.ErrorCode);            
		
                if (!isBlocking)
                     throw new SocketException(SocketError.WouldBlock);

                Thread.Sleep(acceptSleepTime);
            }

            CheckIsErrorCodeSuccess(socketInfo.ErrorCode, "SocketInternal.Accept()");

            // The peer comes from the native result, while the new socket shares the listener's
            // localEndPoint object.
            IPEndPoint remoteEP = new IPEndPoint(endPointInternal.IPAddress, endPointInternal.Port);        
            socket = new Socket (this, remoteEP, socketHandle);
        
            return socket;
        }
        
        /// <summary>
        /// Codes 0, 10035, 10055 and 997 count as transient, so callers keep retrying, or throw
        /// WouldBlock in non-blocking mode. Every other code ends the operation with a
        /// SocketException carrying that code.
        /// </summary>
        private bool IsCriticalError(int errorCode)
        {    
            switch (errorCode)
            {
                case 0:      
                case 10035:   
                case 10055:
                case 997:
                    return false;
            }
            
            return true;
        }
        
        /// <summary>
        /// The host must be a literal address that IPAddress.TryParse accepts. No name lookup is
        /// done, and any other text throws ArgumentException before the socket state changes.
        /// </summary>
        public void Connect(string host, int port)
        {            
            IPAddress iPAddress;
            
            if (!IPAddress.TryParse(host, out iPAddress))            
                throw new ArgumentException();            
                       
            Connect(new IPEndPoint(iPAddress, port));
        }
        
        public void Connect(IPAddress address, int port)
        {                
            Connect(new IPEndPoint(address, port));
        }
		
        /// <summary>
        /// Binds to IPAddress.Any port 0 first if the socket is unbound, and records remoteEndPoint
        /// before connecting; that lets IsConnecting, Poll and Connected finish a non-blocking
        /// connect later. Datagram sockets skip the native connect and are simply marked connected,
        /// so Send and Receive use the stored peer.
        /// </summary>
        public void Connect(EndPoint endPoint)
        {			
            if (!SocketHelper.ValidateProtocoltType(protocolType)) 
                throw new SocketException(SocketError.ProtocolNotSupported);            

			CheckDisposed();
			
            if (endPoint == null) 
				throw new ArgumentNullException();
			
            if (isConnected)
                throw new SocketException(SocketError.IsConnected);
                
			if (isListening)
                throw new InvalidOperationException();
			
            IPEndPoint iPEndPoint = endPoint as IPEndPoint;			
            if (iPEndPoint == null) 
				throw new ArgumentException();
								
            EndPointInternal endPointInternal = new EndPointInternal();            
            endPointInternal.IPAddress = iPEndPoint.Address.AddressInternal;
            endPointInternal.Port = iPEndPoint.Port;						           
            
            // A zero internal address cannot be a connect target, so it is rejected before any
            // bind.
            if (endPointInternal.IPAddress == 0)
                throw new SocketException(SocketError.AddressNotAvailable);
            
			if (localEndPoint == null)
				Bind(new IPEndPoint(IPAddress.Any, 0));												
            
            // Start of the connectTimeout window, which covers the native connect call and the
            // wait loop below.
            int startTicks = Environment.TickCount;
            
            if (remoteEndPoint == null)
                remoteEndPoint = new IPEndPoint(endPointInternal.IPAddress, endPointInternal.Port);
            
            if (socketType != SocketType.Dgram)
            {
                if (SocketInternal.Connect(ref socketInfo, ref endPointInternal) == false)
                { 
                    CheckIsNotErrorCodeSuccess(socketInfo.ErrorCode, "SocketInternal.Connect()");
                    
                    // Non-blocking only: code 10056 is cleared to 0 and counted as success, so
                    // control falls through to set isConnected.
                    if (isBlocking == false && socketInfo.ErrorCode == 10056)
                    {
                        // The socket is already connected.
                        socketInfo.ErrorCode = 0;
                    }            
                    else 
                    {
                        // A critical code clears the pending peer through Disconnect before
                        // throwing, so the socket does not look as if it is still connecting.
                        if (IsCriticalError(socketInfo.ErrorCode))
                        {
                            Disconnect();
                                
                            throw new SocketException(socketInfo.ErrorCode);                                
                        }
                        
                        // Non-blocking: the connect stays pending with remoteEndPoint set, and the
                        // caller finishes it through Poll with SelectWrite or through Connected.
                        if (!isBlocking)
                            throw new SocketException(SocketError.WouldBlock);

                        // Blocking: polls for connect completion with zero wait, sleeping
                        // connectSleepTime between tries. With the 10000 ms connectTimeout, a poll
                        // that never succeeds ends at the first check where more than 10000 ms
                        // have passed since startTicks; it calls Disconnect and throws TimedOut.
                        while (!SocketInternal.Poll(ref socketInfo, (int)SelectModeInternal.SelectConnect, 0)) 
                        {
                            if (IsCriticalError(socketInfo.ErrorCode))
                            {
                                Disconnect();

                                throw new SocketException(socketInfo.ErrorCode);
                            }
                            
                            int currentTicks = Environment.TickCount - startTicks;
                            if(currentTicks > connectTimeout)
                            {
                                Disconnect();
                                throw new SocketException(SocketError.TimedOut);
                            }
                            
                            Thread.Sleep(connectSleepTime);
                        } //while             
                    }
                } // if (SocketInternal.Connect() == false) 
                else
                {
                    CheckIsErrorCodeSuccess(socketInfo.ErrorCode, "SocketInternal.Connect()");
                }
            }
		            
			isConnected = true;
        }		
        
        /// <summary>
        /// Requires a prior Bind (otherwise InvalidArgument) and no connection, and passes the
        /// backlog to the native call unchecked. isListening becomes true only after native
        /// success; Accept requires it, and it makes Connect throw InvalidOperationException.
        /// </summary>
        public void Listen(int backlog)
        {
            CheckDisposed();

            if (!SocketHelper.ValidateProtocoltType(protocolType)) 
                throw new SocketException(SocketError.ProtocolNotSupported);            
            
            if (isConnected)                            
                throw new SocketException(SocketError.IsConnected);                                        			
			
            if (localEndPoint == null)
                throw new SocketException(SocketError.InvalidArgument);

            if (!SocketInternal.Listen(ref socketInfo, backlog))
            {
                CheckIsNotErrorCodeSuccess(socketInfo.ErrorCode, "SocketInternal.Listen()");
                throw new SocketException(socketInfo.ErrorCode);
            }
            
            CheckIsErrorCodeSuccess(socketInfo.ErrorCode, "SocketInternal.Listen()");
            
            isListening = true;
        }           
        
        /// <summary>
        /// Maps the public mode to the internal one by socket state. While connecting, only
        /// SelectWrite can return true, by polling for connect completion. While listening, only
        /// SelectRead can, by polling for a pending accept. Any other mode in those two states
        /// returns false without a native call; otherwise the enum is cast by numeric value.
        /// </summary>
        public bool Poll(int microSeconds, SelectMode mode)
        {
            CheckDisposed();

            if (mode == SelectMode.SelectError)
                throw new NotSupportedException();            

            if (IsConnecting)
                return (mode == SelectMode.SelectWrite && PollInternal(microSeconds, SelectModeInternal.SelectConnect));
		
            if (isListening)
                return (mode == SelectMode.SelectRead && PollInternal(microSeconds, SelectModeInternal.SelectAccept));

            return PollInternal(microSeconds, (SelectModeInternal)mode);
        }
        
        /// <summary>
        /// A microSeconds value of 0 polls once. Any other value polls repeatedly with zero native
        /// wait, sleeping pollSleepTime between tries, until the socket is ready, a critical error
        /// occurs, or the limit in whole milliseconds passes. For example, 2500 µs gives 2 ms, and
        /// 500 µs rounds down to 0 and is raised to 1 ms. A negative value leaves the limit at zero
        /// or below, so the loop runs until ready or until a critical error.
        /// </summary>
        internal bool PollInternal(int microSeconds, SelectModeInternal mode)
        {        	
        	bool status = false;

            if (microSeconds == 0)
            {

                status = SocketInternal.Poll(ref socketInfo, (int)mode, 0);

                if (status == false)
                {
                    // Not ready with a non-critical code simply returns false.
                    if (IsCriticalError(socketInfo.ErrorCode))
                        throw new SocketException(socketInfo.ErrorCode);	                    
                }
                else
                {
                    CheckIsErrorCodeSuccess(socketInfo.ErrorCode, "SocketInternal.Poll()");
                }
            }
            else // wait for microSeconds
            {
                int startTicks = Environment.TickCount;               
                
                int milliseconds = microSeconds / 1000;
                if (microSeconds > 0 && milliseconds == 0)
                    milliseconds = 1;
                
                while (true) 
                {
                    if (SocketInternal.Poll(ref socketInfo, (int)mode, 0))
                    {                        
                        CheckIsErrorCodeSuccess(socketInfo.ErrorCode, "SocketInternal.Poll()");
                        status = true;
                        break;
                    }
                    
                    if (IsCriticalError(socketInfo.ErrorCode))
                        throw new SocketException(socketInfo.ErrorCode);	

                    if (milliseconds > 0) 
                    {
                        int currentTicks = Environment.TickCount - startTicks;
                        if(currentTicks >= milliseconds)
                            break;
                    }
                    
                    Thread.Sleep(pollSleepTime);
                }
            }
	
            // A successful connect poll sets isConnected; this is how a pending non-blocking
            // Connect completes through Poll or Connected.
            if (status == true && mode == SelectModeInternal.SelectConnect)
                isConnected = true;
            
            return status;
        }
         
        public int Receive(byte[] buffer) 
        {
            return Receive(buffer, 0, buffer.Length, SocketFlags.None);
        }

        public int Receive(byte[] buffer, int size, SocketFlags sFlags)
        {
      		return Receive(buffer, 0, size, sFlags);
        }  
        
        public int Receive(byte[] buffer, SocketFlags sFlags)
        {
            return Receive(buffer, 0, buffer.Length, sFlags);
        }
        
         /// <summary>
         /// Checks run in order: protocol, disposed, connected, buffer and range, flags; only
         /// SocketFlags.None is supported. It returns the count from the first native call that
         /// yields zero or more bytes, so it may fill less than size. A blocking socket retries
         /// non-critical failures every receiveSleepTime until receiveTimeout elapses, when that
         /// timeout is above 0.
         /// </summary>
         unsafe public int Receive(byte[] buffer, int offset, int size, SocketFlags socketFlags) 
         {
            if (!SocketHelper.ValidateProtocoltType(protocolType)) 
                throw new SocketException(SocketError.ProtocolNotSupported);            

            CheckDisposed();
            
            if (!isConnected)
                throw new SocketException(SocketError.NotConnected);
            
			if (buffer == null) 
				throw new ArgumentNullException();					
			
			if (offset < 0 || offset > buffer.Length)
				throw new ArgumentOutOfRangeException();			

			// offset + size may equal buffer.Length, so a 10-byte buffer accepts offset 4 with
			// size 6 but not with size 7.
			if (size < 0 || offset + size > buffer.Length)
				throw new ArgumentOutOfRangeException();							
			
			if (socketFlags != SocketFlags.None)
                throw new NotSupportedException();
            
            int startTicks = Environment.TickCount; 
                        
            int result = 0;            			
		
            // Pins the buffer for the whole retry loop, so the native side writes straight into
            // buffer starting at offset.
            fixed (byte* bufferPtr = &buffer[offset])
            {                            
                while (true)
                {                        
                    // Datagram sockets receive through ReceiveFrom with the stored peer passed in,
                    // and any address the call writes back into remoteEP is discarded.
                    if (socketType == SocketType.Dgram)                    
                    {                        
                        EndPointInternal remoteEP = new EndPointInternal();
                        remoteEP.IPAddress = remoteEndPoint.Address.AddressInternal;
                        remoteEP.Port = remoteEndPoint.Port;
                        result = SocketInternal.ReceiveFrom(ref socketInfo, ref remoteEP, bufferPtr, size);                        
                    }
                    else                    
                    {
                        result = SocketInternal.Receive(ref socketInfo, bufferPtr, size);              
                    }
                    
                    // Zero is a valid result and ends the loop like any byte count; only negative
                    // results mean failure.
                    if (result >= 0)
                        break;                    
                    
                    if (IsCriticalError(socketInfo.ErrorCode))
                        throw new SocketException(socketInfo.ErrorCode);
                
                    if (!isBlocking)
                        throw new SocketException(SocketError.WouldBlock);

                    if (receiveTimeout > 0)
                    {
                        int currentTicks = Environment.TickCount - startTicks;
                        if(currentTicks >= receiveTimeout)
                            throw new SocketException(SocketError.TimedOut);
                    }
                    
                    Thread.Sleep(receiveSleepTime);
                }           
				
                CheckIsErrorCodeSuccess(socketInfo.ErrorCode, "SocketInternal.Receive(..)");
            } //fixed
			
            return result;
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
        
        /// <summary>
        /// Stream sockets go to Receive after a connected check and never touch endPoint. Other
        /// socket types need not be connected: after a successful receive, the sender replaces
        /// endPoint as a new IPEndPoint, and a failure throws before endPoint changes.
        /// </summary>
        unsafe public int ReceiveFrom(byte[] buffer, int offset, int size, SocketFlags socketFlags, ref EndPoint endPoint) 
        {            
			CheckDisposed();
			
			if (socketType == SocketType.Stream)
			{
                if (isConnected == false)
                    throw new SocketException(SocketError.NotConnected);
				
				return Receive(buffer, offset, size, socketFlags);
			}
            
			if (buffer == null || endPoint == null) 
				throw new ArgumentNullException();					
			
			// A negative size passes this check and is handled below like 0.
			if (offset < 0 || offset + size > buffer.Length)
				throw new ArgumentOutOfRangeException();
									
			int receivedLength = 0;			
			
			if (socketFlags != SocketFlags.None)
                throw new NotSupportedException();
            		
			EndPointInternal endPointInternal = new EndPointInternal();
			
			int startTicks = Environment.TickCount;            
			
            fixed (byte* bufferPtr = &buffer[offset])
            {          
                int nsize = size;
                  
                byte* nbuffer = bufferPtr;        
                
                // With a size of 0 or less, the native call gets a null buffer and length 0, and
                // the pinned pointer goes unused.
                if(size <= 0) 
                    { nsize = 0; nbuffer = null; } 
        
                while (true) 
                {                        
                    receivedLength = SocketInternal.ReceiveFrom(ref socketInfo, ref endPointInternal, nbuffer, nsize);
                    
                    if (receivedLength >= 0)
                        break;                    
                
                    if (IsCriticalError(socketInfo.ErrorCode))
                        throw new SocketException(socketInfo.ErrorCode);
                
                    if (!isBlocking)
                        throw new SocketException(SocketError.WouldBlock);
                        
                    if (receiveTimeout > 0)
                    {
                        int currentTicks = Environment.TickCount - startTicks;
                        if(currentTicks >= receiveTimeout)
                            throw new SocketException(SocketError.TimedOut);
                    }
                    
                    Thread.Sleep(receiveSleepTime);
                }           
				
                CheckIsErrorCodeSuccess(socketInfo.ErrorCode, "SocketInternal.ReceiveFrom(..)");
            } //fixed
            
            // The sender's address and port come from the struct that the native call filled in.
            endPoint = new IPEndPoint(endPointInternal.IPAddress, endPointInternal.Port);            
            
            return receivedLength;
        }                
        
        public int Send(byte[] buf) 
        {
            return Send (buf, 0, buf.Length, SocketFlags.None);
        }
        
        public int Send (byte[] buf, int size, SocketFlags sFlags) 
        {
            return Send (buf, 0, size, sFlags);
        }
        
        public int Send (byte[] buf, SocketFlags sFlags) 
        {
            return Send (buf, 0, buf.Length, sFlags);
        }        

        /// <summary>
        /// Keeps calling the native send with the unsent remainder at pBuffer + sentLength until
        /// sentLength reaches size in blocking mode; a non-blocking socket returns after the first
        /// call that sends anything, possibly a partial count. For example, with size 100 and a
        /// first call that sends 60, the loop sleeps sendSleepTime, sends the remaining 40 from
        /// offset + 60, and returns 100.
        /// </summary>
        unsafe public int Send(byte[] buffer, int offset, int size, SocketFlags socketFlags)
        {
            if (!SocketHelper.ValidateProtocoltType(protocolType)) 
                throw new SocketException(SocketError.ProtocolNotSupported);            

            CheckDisposed();

            if (!isConnected)
                throw new SocketException(SocketError.NotConnected);
 
 			if (buffer == null) 
				throw new ArgumentNullException();					
			
			if (offset < 0 || offset > buffer.Length)
				throw new ArgumentOutOfRangeException();			

			if (size < 0 || offset + size > buffer.Length)
				throw new ArgumentOutOfRangeException();	
            			
			if (socketFlags != SocketFlags.None)
                throw new NotSupportedException();
			
			int sentLength = 0;            
			int startTicks = Environment.TickCount;            
						            
			while (true)
			{                                                                   
                int result = 0;
				    
                // Pinned only for one native call inside each pass of the retry loop.
                fixed (byte* pBuffer = &buffer[offset])
                {   
                    // Datagram sockets send to the peer stored by Connect.
                    if (socketType == SocketType.Dgram)
                    {                        
                        EndPointInternal peer_end_point = new EndPointInternal();
                        peer_end_point.IPAddress = remoteEndPoint.Address.AddressInternal;
                        peer_end_point.Port = remoteEndPoint.Port;

                        result = SocketInternal.SendTo(ref socketInfo, ref peer_end_point, pBuffer + sentLength, size - sentLength);
                    }
                    else
                    {
                       result = SocketInternal.Send(ref socketInfo, pBuffer + sentLength, size - sentLength);
                    }
                }
                    
                // A negative result means failure; a blocking socket with a non-critical code
                // retries after the timeout check and the sleep.
                if (result < 0)
                {
                    CheckIsNotErrorCodeSuccess(socketInfo.ErrorCode, "SocketInternal.Send()");

                    if (IsCriticalError(socketInfo.ErrorCode))                  
                        throw new SocketException(socketInfo.ErrorCode);
            
                    if (!isBlocking)
                        throw new SocketException(SocketError.WouldBlock);                      						
                }
                else 
                {                    							
                    CheckIsErrorCodeSuccess(socketInfo.ErrorCode, "SocketInternal.Send()");

                    sentLength += result;
                                                                    
                    if (!isBlocking || sentLength == size)
                        break;										
				}
            
                // The timeout is checked on every pass, including passes that made progress, so a
                // blocking send that is still delivering data can throw TimedOut after part of the
                // buffer has gone out.
                if (sendTimeout > 0)
                {
                   int currentTicks = Environment.TickCount - startTicks;
                   if(currentTicks >= sendTimeout)
                        throw new SocketException(SocketError.TimedOut);
				}

				Thread.Sleep(sendSleepTime);
			} //while	                                                  
			
			return sentLength;
		}
        
        public int SendTo(byte[] buffer, EndPoint endPoint)
        {
            return SendTo (buffer, 0, buffer.Length, SocketFlags.None, endPoint);
        }
        
        public int SendTo(byte[] buffer, SocketFlags socketFlags, EndPoint endPoint)
        {
            return SendTo (buffer, 0, buffer.Length, socketFlags, endPoint);
        }
        
        public int SendTo(byte[] buffer, int size, SocketFlags socketFlags, EndPoint endPoint)
        {
            return SendTo (buffer, 0, size, socketFlags, endPoint);          
        }
        
        /// <summary>
        /// Unlike Send, it makes no protocol or connected check and needs no Bind here; the target
        /// comes from the argument. It runs the same partial-send loop, and a size of 0 sends an
        /// empty datagram.
        /// </summary>
        unsafe public int SendTo(byte[] buffer, int offset, int size, SocketFlags socketFlags, EndPoint endPoint)
        {
			CheckDisposed();
						
			if (buffer == null || endPoint == null) 
				throw new ArgumentNullException();					
			
			if (offset < 0 || offset > buffer.Length)
				throw new ArgumentOutOfRangeException();			

			if (size < 0 || offset + size > buffer.Length)
				throw new ArgumentOutOfRangeException();			
			
			if (addressFamily != AddressFamily.InterNetwork)
				throw new NotSupportedException();
			
			IPEndPoint iPEndPoint = endPoint as IPEndPoint;
			// Non-IP endpoints throw NotSupportedException here, not ArgumentException as in Bind
			// and Connect.
			if (iPEndPoint == null)
				throw new NotSupportedException();
			
			if (socketFlags != SocketFlags.None)
                throw new NotSupportedException();
            
			int startTicks = Environment.TickCount;		
			            
			EndPointInternal endPointInternal = new EndPointInternal();            
			endPointInternal.IPAddress = iPEndPoint.Address.AddressInternal;
			endPointInternal.Port = iPEndPoint.Port;
									
			int sentLength = 0;
			
			while (true)
			{                				
                int result = 0;
                
				// Skips pinning buffer[offset] when size is 0, which also lets offset equal
				// buffer.Length for an empty send.
				if (size > 0) {
					fixed (byte* pBuffer = &buffer[offset])
					{
                        result = SocketInternal.SendTo(ref socketInfo, ref endPointInternal, pBuffer + sentLength, size - sentLength);
					}
                }
				else {
                    result = SocketInternal.SendTo(ref socketInfo, ref endPointInternal, null, 0);
                }
                
                if (result < 0)
                {
                    CheckIsNotErrorCodeSuccess(socketInfo.ErrorCode, "SocketInternal.SendTo()");
                    
                    if (IsCriticalError(socketInfo.ErrorCode))                  
                        throw new SocketException(socketInfo.ErrorCode);
            
                    if (!isBlocking)
                        throw new SocketException(SocketError.WouldBlock);                      						
                }
                else 
                {                    							
                    CheckIsErrorCodeSuccess(socketInfo.ErrorCode, "SocketInternal.Send()");

                    sentLength += result;
                                                                    
                    if (!isBlocking || sentLength == size)
                        break;										
				}
            
                if (sendTimeout > 0)
                {
                    int currentTicks = Environment.TickCount - startTicks;
                    if(currentTicks >= sendTimeout)
                        throw new SocketException(SocketError.TimedOut);
				}

				Thread.Sleep(sendSleepTime);
			} //while	                
            
			return sentLength;			
        }        
        
        /// <summary>
        /// Validates the level and option first, then checks disposal, and sends the bool as 1 or
        /// 0. Only the option name reaches the native call, so the level serves only for the
        /// argument check. Any nonzero ErrorCode afterwards becomes a SocketException.
        /// </summary>
        public void SetSocketOption (SocketOptionLevel optionLevel, SocketOptionName optionName, bool optionValue)
        {
			CheckSocketOptionArguments (optionLevel, optionName);
			
			CheckDisposed();
            
            int value = (optionValue) ? 1 : 0;
			SocketInternal.SetSocketOption(ref socketInfo, (int)optionName, value);
			
            if (socketInfo.ErrorCode != 0)
                throw new SocketException(socketInfo.ErrorCode);						
		}
		
		/// <summary>
		/// Passes the int unchanged, with the same validation and error rule as the bool overload.
		/// </summary>
		public void SetSocketOption(SocketOptionLevel optionLevel, SocketOptionName optionName, int optionValue)
		{
			CheckSocketOptionArguments (optionLevel, optionName);
			
			CheckDisposed();

            SocketInternal.SetSocketOption(ref socketInfo, (int)optionName, optionValue);

			if (socketInfo.ErrorCode != 0)
				throw new SocketException(socketInfo.ErrorCode);						
		}
		
		/// <summary>
		/// Returns the native int boxed as object; callers such as NoDelay and EnableBroadcast
		/// unbox it with (int).
		/// </summary>
		public object GetSocketOption(SocketOptionLevel optionLevel, SocketOptionName optionName)
		{
			CheckSocketOptionArguments (optionLevel, optionName);
			
			CheckDisposed();
            
            int result = SocketInternal.GetSocketOption(ref socketInfo, (int)optionName);
            
			if (socketInfo.ErrorCode != 0)
				throw new SocketException(socketInfo.ErrorCode);

            return result;
		}    
        #endregion
        
        #region Private methods
        private void CheckDisposed()
        {
			// The object name in ObjectDisposedException is this instance's ToString().
			if (isDisposed) 
                throw new ObjectDisposedException(ToString());			
        }
        
        /// <summary>
        /// Clears only managed state and leaves the native handle open, so the failed connect does
        /// not block a later Connect.
        /// </summary>
        private void Disconnect()
        {
            remoteEndPoint = null;
            isConnected = false;
        }
        
        /// <summary>
        /// Consistency check after a native call that reported success: ErrorCode must be 0, or
        /// InvalidOperationException names the operation and the code as a SocketError.
        /// </summary>
        private void CheckIsErrorCodeSuccess(int errorCode, string internalOperation)
        {			
            if (errorCode != 0)
                throw new InvalidOperationException(internalOperation + " operation was successful but errorCode is not 'Success' but " 
                
                    + (SocketError)errorCode);
        }        
        
        private void CheckIsErrorCodeWouldBlock(int errorCode, string internalOperation)
        {		
            if (errorCode != 10035)
                throw new InvalidOperationException(internalOperation + " operation was NOT successful but errorCode is not 'WouldBlock' but " 
                    + (SocketError)errorCode);
        }        
        
        /// <summary>
        /// The opposite check after a reported failure: an ErrorCode of 0 there throws
        /// InvalidOperationException, so callers never build a SocketException from 0.
        /// </summary>
        private static void CheckIsNotErrorCodeSuccess(int errorCode, string internalOperation)
        {			
            if (errorCode == 0)
                throw new InvalidOperationException(internalOperation + " operation was NOT successful but has invalid errorCode 'Success'");
        }
        
		/// <summary>
		/// Allowed combinations are Broadcast at Socket level on Dgram sockets, ReuseAddress and
		/// KeepAlive at Socket level, and NoDelay at Tcp level. Other levels and options throw
		/// NotSupportedException with the level as the message, and a known option at the wrong
		/// level throws SocketException InvalidArgument.
		/// </summary>
		private void CheckSocketOptionArguments (SocketOptionLevel optionLevel, SocketOptionName optionName) 
        {
			if (optionLevel != SocketOptionLevel.Socket && optionLevel != SocketOptionLevel.Tcp)
				throw new NotSupportedException(optionLevel.ToString());

			switch (optionName)
			{
			case SocketOptionName.Broadcast:
                if (SocketType != SocketType.Dgram)
                    throw new SocketException(SocketError.InvalidArgument);
                if (optionLevel != SocketOptionLevel.Socket)
                    throw new SocketException(SocketError.InvalidArgument);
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
			default:
				throw new NotSupportedException(optionLevel.ToString());
			}
		}
        #endregion
    } // class Socket

} // namespace
