/*
 * Runs one MQTTnet client as a cyclically called PLC function block, and keeps all network work
 * off the calling cycle. __Process creates the client on a rising edge of EN and destroys it when
 * EN is FALSE. Each user method starts its job on a rising edge of xRequest and hands it to a
 * thread-pool worker. On later calls it polls for the xDone or xError that the worker sets in that
 * method's status struct, shows the result for one call and then clears it. Received messages are
 * queued only between StartConsuming and StopConsuming, and TryConsumeMessage takes them one at a
 * time.
 */
using System;

using Eclr;
using System.Buffers;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MQTTnet;
using MQTTnet.Formatter;
using MQTTnet.Protocol;
using Iec61131.Engineering.Prototypes;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;
using Iec61131.Engineering.Prototypes.Lib;
using Iec61131.Engineering.Prototypes.Methods;
using System.Iec61131Lib;

namespace IIoT_Library_5.MqttFunctionBlocks
{
    /// <summary>
    /// The cyclic caller and the pool-thread workers share the instance fields without locks. Each
    /// worker writes its results into its own status struct and sets xDone or xError as its last
    /// step. The cyclic side reads the other fields only after it has seen one of those flags.
    /// destroyClient follows the same rule with xBusy.
    /// </summary>
    [Native]
    [FunctionBlock()]
    public unsafe class IIoT_MqttClient_6 : DcgNonGeneric
    {
        #region Inputs
        /// <summary>
        /// Only the rising edge matters for creation: a FALSE to TRUE change, detected through
        /// enPrevious, queues CreateClient. Any call with EN FALSE while a client exists and no
        /// creation or destruction is running queues destroyClient.
        /// </summary>
        [Input] public bool EN;
        [Input] public IecString80 strServerUri;
        /// <summary>
        /// Read by every connect, unlike strServerUri, so it can change between connections without
        /// a new client.
        /// </summary>
        [Input] public IIoTLibraryString200 strClientId;
        [Input] public IecString80 strPersistDir;
        [Input] public int diMaxBufferedMessages;
        #endregion
        #region Outputs
        /// <summary>
        /// Mirrors clientSituation, not EN. It turns TRUE only after createClient has succeeded,
        /// and it falls once destroyClient has disposed the client. Only __Process updates it, so
        /// the user methods see the value from the last __Process call. Each of them rejects a
        /// request with wDiagCode 1 while it is FALSE.
        /// </summary>
        [Output] public bool ENO;
        /// <summary>
        /// The four status outputs are copied from processStatus at the end of every __Process
        /// call. They describe only client creation and destruction. The user methods report
        /// through their own udtStatus arguments.
        /// </summary>
        [Output] public bool xBusy;
        [Output] public bool xDone;
        [Output] public bool xError;
        [Output] public MQTT_UDT_DIAGNOSTICS udtDiag;
        #endregion
        #region private members
        ///If isClientCreated is true; otherwise,false
        private bool clientSituation = false;
        /// If called CreateClient and completed, iniClientCreated is true, otherwise false.
        private bool isClientCreated = false;
        ///Save the status of input EN before. 
        private bool enPrevious = false;
        
        /// <summary>
        /// TRUE from the call that queues destroyClient until that worker ends. While it is set,
        /// every user method except Reconnect skips its state machine and leaves the caller's
        /// udtStatus as it was.
        /// </summary>
        private bool destroyStatus = false;

        /// <summary>
        /// processStatus.xDone as __Process saw it in the previous call. It turns the lasting xDone
        /// of a finished creation into a one-call pulse on the xDone output.
        /// </summary>
        private bool xDoneLast = false;
        /// last request for is connected or not.
        private bool isConnectedRequest = false;
        /// Result of IsConnected.
        private bool isConnect = false;
        /// last request for connect.
        private bool connectRequest = false;
        /// last request for publish.
        private bool publishRequest = false;
        /// last request for startconsuming.
        private bool startConsumingRequest = false;
        /// last request for subscribe.
        private bool subscribeRequest;
        /// last request for tryconsummessage.
        private bool tryConsumeMessageRequest = false;
        /// Save the result of trycomsummessage.
        private bool newMessage = false;
        /// last request for unsubscribe.
        private bool unsubscribeRequest = false;
        /// last request for stopcomsuming.
        private bool stopConsumingRequest = false;
        /// last request for disconnect.
        private bool disconnectRequest = false;
        /// last request for reconnect.
        private bool reconnectRequest = false;
        /// Back up the connect option's connecttime out for thread use.
        private int connectTimeout;

        //If method publish is doing, situation will be true, otherwise false
        private bool publishSituation = false;
        //If method connect is doing, situation will be true, otherwise false
        private bool connectSituation = false;
        //If method subscribe is doing, situation will be true, otherwise false
        private bool subscribeSituation = false;
        //If method disconenct is doing, situation will be true, otherwise false
        private bool disconnectSituation = false;
        //If method unsubscribe is doing, situation will be true, otherwise false
        private bool unsubscribeSituation = false;
        //If tryconsummessage is true, existMessage will be true.
        private bool existMessage = false;

        //Storage isconnected status variables.
        private MQTT_UDT_METHOD_STATUS isConnectedStatus;
        //Storage connect status variables.
        private MQTT_UDT_METHOD_STATUS connectedStatus;
        //Storage publish status variables.
        private MQTT_UDT_METHOD_STATUS publishStatus;
        //Storage startConsuming status variables.
        private MQTT_UDT_METHOD_STATUS startConsumingStatus;
        //Storage Subscribe Status variables.
        private MQTT_UDT_METHOD_STATUS subscribeStatus;
        //Storage tryconsummessage status variables.
        private MQTT_UDT_METHOD_STATUS tryConsumeMessageStatus;
        //Storage unsubscribe status variables.
        private MQTT_UDT_METHOD_STATUS unsubscribeStatus;
        //Storage stopconsumming status variables.
        private MQTT_UDT_METHOD_STATUS stopConsumingStatus;
        //Storage disconnect status variables.
        private MQTT_UDT_METHOD_STATUS disconnectStatus;
        //Storage reconnect status variables.
        private MQTT_UDT_METHOD_STATUS reconnectStatus;
        //Storage process status variables.
        private MQTT_UDT_METHOD_STATUS processStatus;
        //Storage message information.
        private MQTT_UDT_MESSAGE_INFO tryComsumeMessageInfo;
        /// Topic of the message the tryConsumeMessage worker took, written to the caller at completion.
        private string tryConsumeMessageTopic;
        /// The client made by createClient; null while there is none.
        private IMqttClient mqttClient;
        /// strServerUri as createClient read it, Paho's ssl:// given as mqtts://.
        private string serverUri;
        /// TRUE from startConsuming to stopConsuming; received messages are queued only then.
        private bool consuming = false;
        /// Received messages waiting for tryConsumeMessage.
        private ConcurrentQueue<MqttApplicationMessage> messages = new ConcurrentQueue<MqttApplicationMessage>();
        /// xAutomaticReconnect of the last connect; FALSE from the block's own disconnect or destroy on.
        private bool automaticReconnect = false;
        /// diMinRetryInterval and diMaxRetryInterval of the last connect, in seconds.
        private int minRetryInterval;
        /// <summary>
        /// Caps the doubling wait in AutomaticReconnectThread. With 0 or a negative value, every
        /// wait after the first is one second, because the result is raised to at least 1.
        /// </summary>
        private int maxRetryInterval;
        #endregion
        #region init Method
        /// <summary>
        /// Sets up the string inputs, the diagnostic output and every method's status struct before
        /// the first cycle. processStatus is among them, and __Process copies it to the outputs on
        /// every call.
        /// </summary>
        [Initialization]
        public unsafe new void __Init()
        {
            strServerUri.ctor();
            strClientId.Init();
            strPersistDir.ctor();
            udtDiag.Init();
            isConnectedStatus.Init();
            connectedStatus.Init();
            publishStatus.Init();
            startConsumingStatus.Init();
            subscribeStatus.Init();
            tryConsumeMessageStatus.Init();
            unsubscribeStatus.Init();
            stopConsumingStatus.Init();
            disconnectStatus.Init();
            reconnectStatus.Init();
            processStatus.Init();
        }
        #endregion
        #region Operation_Method
        /// <summary>
        /// Called once per cycle. At most one branch of the if-chain below starts or settles client
        /// work per call. The code after the chain then makes the xDone pulse, copies processStatus
        /// to the outputs and stores EN for the next edge test.
        /// </summary>
        [Managed]
        [Execution]
        public new void __Process()
        {
            // Idle with no client: processStatus is cleared. A failed creation therefore keeps
            // xError and its diagnosis on the outputs while EN stays TRUE, and drops them as soon
            // as EN is FALSE.
            if (!EN && !isClientCreated && !clientSituation)
            {
                processStatus.xError = false;
                processStatus.xBusy = false;
                processStatus.xDone = false;
                processStatus.udtDiag.strDiagMsg = new IecString80();
                processStatus.udtDiag.wAddDiagCode = 0;
                processStatus.udtDiag.wDiagCode = 0;
                enPrevious = false;
            }
            else if (!EN && !isClientCreated && clientSituation)
            {
                processStatus.xBusy = false;
            }
            else if (EN && !enPrevious && !processStatus.xBusy)
            {
                // xBusy is set here, before the worker is queued, so a second rising edge cannot
                // queue another creation before this one ends. A failed creation is not retried by
                // itself; only the next rising edge of EN starts a new try.
                processStatus.xBusy = true;
                Log.Debug("Send CreateClient to queue");
                ThreadPool.QueueUserWorkItem(CreateClient);
            }
            else if (!EN && isClientCreated && !processStatus.xBusy)
            {
                // destroyStatus is raised before the worker is queued, so from this call on the
                // user methods stop driving jobs on the client that is about to be disposed. The
                // xBusy test keeps a second destroy from being queued while this one runs.
                destroyStatus = true;
                processStatus.xBusy = true;
                ThreadPool.QueueUserWorkItem(destroyClient);
                Log.Debug("Send DestroyClient to queue ");
            }
            // Example: creation finishes between calls n and n+1. Call n+1 sees xDoneLast FALSE
            // and outputs xDone TRUE. Call n+2 finds both TRUE, clears xDone and outputs FALSE.
            // xError gets no such pulse and stays until cleared.
            if (xDoneLast && processStatus.xDone)
            {
                processStatus.xDone = false;
            }
            xDoneLast = processStatus.xDone;
            xDone = processStatus.xDone;
            xBusy = processStatus.xBusy;
            xError = processStatus.xError;
            udtDiag = processStatus.udtDiag;
            // ENO reports whether a client exists, so it stays TRUE after EN falls until
            // destroyClient finishes.
            ENO = clientSituation;
            // Stored last, so the next call compares EN against the value seen in this call.
            enPrevious = EN;
        }
        /// <summary>
        /// When EN is true, this method will be send to queue to excuted as a thread.
        /// </summary>
        [Managed]
        private void CreateClient(Object stateInfo)
        {
            // Both flags are cleared first, because processStatus may still hold the result of an
            // earlier creation. createClient ends with one of them set on every path, so xBusy is
            // released and __Process can accept the next edge.
            processStatus.xError = false;
            processStatus.xDone = false;
            createClient();
            if (processStatus.xDone || processStatus.xError)
            {
                processStatus.xBusy = false;
            }

        }

        /// <summary>
        /// Inner method for CreateClient thread.
        /// </summary>
        private void createClient()
        {
            // Every field assignment follows the URI check. A rejected URI therefore leaves
            // serverUri, mqttClient and the flags as they were, and the catch reports wDiagCode 5
            // with the exception text.
            try
            {
                // The URI is checked here; connect makes the connection.
                string uri = strServerUri.ToString();
                if (uri.StartsWith("ssl://"))
                {
                    uri = "mqtts://" + uri.Substring(6);
                }
                // The built options are discarded. The call is made only so that the builder
                // throws on a URI it cannot use.
                new MqttClientOptionsBuilder().WithConnectionUri(uri).Build();
                serverUri = uri;
                // The handlers are attached once per client: queueMessage fills the message queue
                // and connectionLost drives automatic reconnect. The client stays unconnected
                // until Connect runs.
                mqttClient = new MqttClientFactory().CreateMqttClient();
                mqttClient.ApplicationMessageReceivedAsync += queueMessage;
                mqttClient.DisconnectedAsync += connectionLost;
                // __Process reads these two flags to pick its branch and to drive ENO. xDone is
                // set after them, so CreateClient releases xBusy only once the client is in place.
                isClientCreated = true;
                clientSituation = true;
                processStatus.xDone = true;
            }
            catch (Exception e)
            {
                setError(ref processStatus, 0, e.Message);
            }
        }
        /// <summary>
        /// When EN is false, this method will be send to queue to excuted as a thread.
        /// </summary>
        private void destroyClient(Object stateInfo)
        {
            // Cleared before disconnecting, so the DisconnectedAsync event raised by this
            // disconnect does not queue AutomaticReconnectThread. A reconnect loop that is already
            // waiting also exits at its next check.
            automaticReconnect = false;
            try
            {
                // If the disconnect fails, the exception is only logged and the client is disposed
                // anyway. Destruction cannot end with an error.
                mqttClient.DisconnectAsync(new MqttClientDisconnectOptions()).GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                Log.Error("MQTT client not disconnected: {0}", e.Message);
            }
            mqttClient.Dispose();
            mqttClient = null;
            // Consuming ends with the client. A new client starts with an empty queue and needs
            // StartConsuming again before messages are kept.
            consuming = false;
            messages.Clear();
            // ENO falls first; busy is released last, so __Process queues no second destroy.
            clientSituation = false;
            isClientCreated = false;
            destroyStatus = false;
            // Destruction sets no xDone; only xBusy falls, and destroyStatus is already clear, so
            // the user methods run again at their next call.
            processStatus.xBusy = false;
        }
        /// <summary>
        /// Receives a message from the broker: queued while consuming, dropped otherwise.
        /// </summary>
        private Task queueMessage(MqttApplicationMessageReceivedEventArgs e)
        {
            // Runs on the client's receive path, not in the cycle. A message that arrives while
            // consuming is FALSE is dropped here and never reaches TryConsumeMessage.
            if (consuming)
            {
                // The payload's buffer is the client's only until this returns.
                e.ApplicationMessage.Payload = new ReadOnlySequence<byte>(e.ApplicationMessage.Payload.ToArray());
                // A message stays in the queue until a TryConsumeMessage job takes it, or until
                // stopConsuming or destroyClient clears the queue.
                messages.Enqueue(e.ApplicationMessage);
            }
            return Task.CompletedTask;
        }
        /// <summary>
        /// Reports a job that the MQTT client failed: wDiagCode 5, the MQTT reason code (0 when
        /// there is none) and the client's message, then xError.
        /// </summary>
        private static void setError(ref MQTT_UDT_METHOD_STATUS status, int reasonCode, string message)
        {
            Log.Error("MQTT client: {0}", message);
            status.udtDiag.wDiagCode = 5;
            // The cast keeps the low 16 bits. MQTT reason codes are single bytes, so they pass
            // unchanged, and 0 stands for an exception.
            status.udtDiag.wAddDiagCode = (UInt16)reasonCode;
            status.udtDiag.strDiagMsg.Init(message);
            // xError is set after the diagnosis, so a cyclic call that sees it copies a complete
            // udtDiag to the caller.
            status.xError = true;
        }

        /// <summary>
        /// Three states: 0 waits for a FALSE to TRUE change of xRequest, 1 waits for the worker,
        /// and 2 shows the result for one call and returns to 0. udtStatus.iState shows them
        /// unchanged. The return value is isConnect, which keeps the last checked result between
        /// checks, also while destroyStatus is set.
        /// </summary>
        [Managed]
        [User]
        public bool IsConnected(bool xRequest, ref MQTT_UDT_METHOD_STATUS udtStatus)
        {
            if (!destroyStatus)
            {
                switch (isConnectedStatus.iState)
                {
                    case 0:
                        // isConnectedRequest holds xRequest from the previous call, so only a
                        // rising edge starts a check. Holding xRequest TRUE runs just one check.
                        if (xRequest && !isConnectedRequest)
                        {
                            isConnectedStatus.xDone = false;
                            isConnectedStatus.xError = false;
                            udtStatus.xDone = isConnectedStatus.xDone;
                            udtStatus.xError = isConnectedStatus.xError;
                            // Without a client the answer is known at once. isConnect is forced to
                            // FALSE, and state 2 clears the error on the next call without any
                            // worker.
                            if (!ENO)
                            {
                                isConnectedStatus.udtDiag.wDiagCode = 1;
                                isConnectedStatus.udtDiag.wAddDiagCode = 0;
                                isConnectedStatus.udtDiag.strDiagMsg.s.Init("Client is not ready.");
                                isConnectedStatus.xDone = false;
                                isConnectedStatus.xError = true;
                                isConnect = false;
                                isConnectedStatus.iState = 2;
                                udtStatus.xDone = isConnectedStatus.xDone;
                                udtStatus.xError = isConnectedStatus.xError;
                            }
                            else
                            {
                                isConnectedStatus.xBusy = true;
                                isConnectedStatus.udtDiag.wDiagCode = 0;
                                isConnectedStatus.udtDiag.wAddDiagCode = 0;
                                isConnectedStatus.udtDiag.strDiagMsg.s.Init("");
                                ThreadPool.QueueUserWorkItem(isConnected);
                                isConnectedStatus.iState = 1;
                            }
                        }
                        else
                        {
                            udtStatus.xDone = isConnectedStatus.xDone;
                            udtStatus.xError = isConnectedStatus.xError;
                        }
                        break;
                    case 1:
                        // The worker sets only xDone, never xError, so a check that was queued
                        // always ends with xDone TRUE, whatever the connection state.
                        if (isConnectedStatus.xDone || isConnectedStatus.xError)
                        {
                            isConnectedStatus.xBusy = false;
                            udtStatus.xDone = isConnectedStatus.xDone;
                            udtStatus.xError = isConnectedStatus.xError;
                            isConnectedStatus.iState = 2;
                        }
                        break;
                    case 2:
                        // The flags are cleared one call after they were shown, so the caller sees
                        // xDone or xError TRUE for exactly one call.
                        isConnectedStatus.xDone = false;
                        isConnectedStatus.xError = false;
                        isConnectedStatus.iState = 0;
                        udtStatus.xDone = isConnectedStatus.xDone;
                        udtStatus.xError = isConnectedStatus.xError;
                        break;
                    default:
                        Log.Error("An inernal error in IsConnected");
                        isConnectedStatus.iState = 0;
                        break;
                }
                isConnectedRequest = xRequest;
                udtStatus.udtDiag = isConnectedStatus.udtDiag;
                udtStatus.iState = isConnectedStatus.iState;
                udtStatus.xBusy = isConnectedStatus.xBusy;
            }
            // While a check is running this is still the previous result. The new one appears in
            // the same call that reports xDone.
            return isConnect;
        }
        private void isConnected(Object stateInfo)
        {
            // The field is read once, so the null test and IsConnected apply to the same client
            // even if destroyClient clears mqttClient in between.
            IMqttClient client = mqttClient;
            isConnect = client != null && client.IsConnected;
            isConnectedStatus.xDone = true;
        }

        /// <summary>
        /// The state field runs 0 idle, 1 worker running and 3 result shown for one call. The
        /// caller's udtStatus.iState shows these as 0, 1 and 2. A request is refused with wDiagCode
        /// 1 when there is no client and with wDiagCode 2 while an earlier job still holds xBusy.
        /// </summary>
        [Managed]
        [User]
        public void Connect(bool xRequest, ref IecStringEx strUserName, ref IecStringEx strPassword, ref MQTT_UDT_CONNECT_OPTIONS udtOptions, ref MQTT_UDT_METHOD_STATUS udtStatus)
        {
            if (!destroyStatus)
            {
                // Computed on every call, even when no job starts. Example: diConnectTimeout 10
                // gives 10000 ms. The worker reads this field when it builds its options, and a
                // value of 0 or less leaves the library's default timeout.
                connectTimeout = udtOptions.diConnectTimeout * 1000;
                switch (connectedStatus.iState)
                {
                    case 0:
                        // connectSituation stays TRUE from an accepted edge until the reset in
                        // state 3, so a new edge is ignored until the previous job's result has
                        // been shown.
                        if (xRequest && !connectRequest && !connectSituation)
                        {
                            connectedStatus.xDone = false;
                            connectedStatus.xError = false;
                            connectSituation = true;
                            udtStatus.xDone = connectedStatus.xDone;
                            udtStatus.xError = connectedStatus.xError;
                            // Refused without a worker. State 3 clears the error on the next call,
                            // so xError is TRUE for one call only.
                            if (!ENO)
                            {
                                connectedStatus.udtDiag.wDiagCode = 1;
                                connectedStatus.udtDiag.wAddDiagCode = 0;
                                connectedStatus.udtDiag.strDiagMsg.s.Init("Client is not ready.");
                                connectedStatus.xDone = false;
                                connectedStatus.xError = true;
                                connectedStatus.iState = 3;
                                udtStatus.xDone = connectedStatus.xDone;
                                udtStatus.xError = connectedStatus.xError;
                                udtStatus.iState = 2;
                            }
                            else if (connectedStatus.xBusy == true)
                            {
                                // Refusal code 2 for a job that still holds xBusy. It ends like
                                // the refusal for a missing client.
                                connectedStatus.udtDiag.wDiagCode = 2;
                                connectedStatus.udtDiag.wAddDiagCode = 0;
                                connectedStatus.udtDiag.strDiagMsg.s.Init("Error when previous job not fiunished.");
                                connectedStatus.xDone = false;
                                connectedStatus.xError = true;
                                connectedStatus.iState = 3;
                                udtStatus.xDone = connectedStatus.xDone;
                                udtStatus.xError = connectedStatus.xError;
                                udtStatus.iState = 2;
                            }
                            else
                            {
                                connectedStatus.xBusy = true;
                                connectedStatus.udtDiag.wDiagCode = 0;
                                connectedStatus.udtDiag.wAddDiagCode = 0;
                                connectedStatus.udtDiag.strDiagMsg.s.Init("");
                                // The keep-alive is capped before the worker is queued, and the
                                // cap is written back into the caller's udtOptions: 600 becomes
                                // 300. The note stays in strDiagMsg with wDiagCode 0 unless the
                                // connect fails, in which case setError replaces it.
                                if (udtOptions.diKeepAliveInterval > 300)
                                {
                                    udtOptions.diKeepAliveInterval = 300;
                                    connectedStatus.udtDiag.strDiagMsg.s.Init("The maximum diKeepAliveInterval is 300");
                                }
                                // The worker receives the text of the caller's user name and
                                // password variables, read now, and uses it on a pool thread.
                                fixed (IecStringEx* strUser = &strUserName)
                                {
                                    fixed (IecStringEx* strPass = &strPassword)
                                    {
                                        // The array order must match the unpacking in
                                        // ConnectThread: user name, password, options.
                                        ThreadPool.QueueUserWorkItem(this.ConnectThread, new object[] { strUser->ToString(), strPass->ToString(), udtOptions });
                                    }
                                }
                                // udtStatus.iState is set here because state 1 does not write it
                                // again while the job runs.
                                connectedStatus.iState = 1;
                                udtStatus.iState = 1;
                            }
                        }
                        else
                        {
                            udtStatus.xDone = connectedStatus.xDone;
                            udtStatus.xError = connectedStatus.xError;
                            udtStatus.iState = connectedStatus.iState;
                        }
                        break;
                    case 1:
                        // Polls for the worker's flags. On completion the caller gets xDone or
                        // xError with iState 2 in the same call, and state 3 resets everything on
                        // the next call.
                        if (connectedStatus.xDone || connectedStatus.xError)
                        {
                            connectedStatus.xBusy = false;
                            udtStatus.xDone = connectedStatus.xDone;
                            udtStatus.xError = connectedStatus.xError;
                            udtStatus.iState = 2;
                            connectedStatus.iState = 3;
                        }
                        else
                        {
                            getConnectStatus();
                        }
                        if (connectedStatus.iState == 2)
                            goto case 2;
                        break;
                    case 2:
                        if (connectedStatus.xDone || connectedStatus.xError)
                        {
                            connectedStatus.xBusy = false;
                            udtStatus.xDone = connectedStatus.xDone;
                            udtStatus.xError = connectedStatus.xError;
                            connectedStatus.iState = 3;
                            udtStatus.iState = 2;
                        }
                        break;
                    case 3:
                        // connectSituation is released one call after the result. Together with
                        // connectRequest, this means xRequest must go FALSE and TRUE again before
                        // the next connect starts.
                        connectedStatus.xDone = false;
                        connectedStatus.xError = false;
                        connectedStatus.iState = 0;
                        connectSituation = false;
                        udtStatus.xDone = connectedStatus.xDone;
                        udtStatus.xError = connectedStatus.xError;
                        udtStatus.iState = connectedStatus.iState;
                        break;
                    default:
                        Log.Error("Inernal error: Invalid state in Connect");
                        connectedStatus.iState = 0;
                        break;
                }
                // The diagnosis and xBusy are copied on every call. connectRequest is stored last
                // for the next edge test.
                udtStatus.udtDiag = connectedStatus.udtDiag;
                udtStatus.xBusy = connectedStatus.xBusy;
                connectRequest = xRequest;
            }
        }
        /// <summary>
        /// Runs on a pool thread. It unpacks the array in the order Connect packed it.
        /// </summary>
        [Managed]
        public void ConnectThread(Object state)
        {
            Object[] arguments = (Object[])state;
            var username = (string)arguments[0];
            var password = (string)arguments[1];
            MQTT_UDT_CONNECT_OPTIONS options = (MQTT_UDT_CONNECT_OPTIONS)arguments[2];
            connect(username, password, ref options);
        }
        /// <summary>
        /// Inner method of Connect.
        /// </summary>
        private void connect(string strUserName, string strPassword, ref MQTT_UDT_CONNECT_OPTIONS udtOptions)
        {
            // New options are built from serverUri, set by createClient, on every connect, so the
            // URI changes only with a new client. Client id, timeout, version, credentials, will
            // and TLS follow the values passed to this call.
            try
            {
                MqttClientOptionsBuilder options = new MqttClientOptionsBuilder()
                    .WithConnectionUri(serverUri)
                    .WithKeepAlivePeriod(TimeSpan.FromSeconds(udtOptions.diKeepAliveInterval))
                    .WithCleanSession(udtOptions.xCleanSession);
                // An empty strClientId leaves the client id to the options builder.
                if (!strClientId.s.IsEmpty)
                {
                    options.WithClientId(strClientId.s.ToString());
                }
                if (connectTimeout > 0)
                {
                    options.WithTimeout(TimeSpan.FromMilliseconds(connectTimeout));
                }
                // Paho's versions 3 (3.1), 4 (3.1.1) and 5 have the same numbers here; 0 keeps the
                // default.
                if (udtOptions.diMqttVersion >= 3 && udtOptions.diMqttVersion <= 5)
                {
                    // Any value outside 3 to 5 keeps the builder's default version without an
                    // error, not only 0; 6 and -1 are simply ignored.
                    options.WithProtocolVersion((MqttProtocolVersion)udtOptions.diMqttVersion);
                }
                // Credentials are sent only when the user name is not empty. A password given
                // alone is dropped.
                if (strUserName.Length > 0)
                {
                    options.WithCredentials(strUserName, strPassword);
                }
                // Will QoS 0, 1 and 2 become the same MQTT levels through the cast. The will topic
                // and payload are read from udtWill as text.
                if (udtOptions.xUseWillOptions)
                {
                    options.WithWillTopic(udtOptions.udtWill.strTopic.ToString())
                        .WithWillPayload(udtOptions.udtWill.strPayload.ToString())
                        .WithWillQualityOfServiceLevel((MqttQualityOfServiceLevel)udtOptions.udtWill.diQos)
                        .WithWillRetain(udtOptions.udtWill.xRetained);
                }
                if (udtOptions.xUseSslOptions)
                {
                    // tlsOptions reads the PEM files here. A missing or unreadable file throws,
                    // and the catch below turns that into wDiagCode 5 with the exception text.
                    options.WithTlsOptions(tlsOptions(ref udtOptions.udtSsl));
                }
                // The reconnect settings are stored before ConnectAsync, and they are stored even
                // when this connect fails. They are in place when a later loss of this connection
                // reaches connectionLost.
                automaticReconnect = udtOptions.xAutomaticReconnect;
                minRetryInterval = udtOptions.diMinRetryInterval;
                maxRetryInterval = udtOptions.diMaxRetryInterval;
                // Blocks this pool thread until the broker answers or the timeout ends. Meanwhile
                // the cyclic caller keeps polling in state 1.
                MqttClientConnectResult result = mqttClient.ConnectAsync(options.Build()).GetAwaiter().GetResult();
                // A refusal that returns instead of throwing is reported with its result code in
                // wAddDiagCode. The message is the broker's reason string when one was sent,
                // otherwise the name of the code.
                if (result.ResultCode != MqttClientConnectResultCode.Success)
                {
                    setError(ref connectedStatus, (int)result.ResultCode, result.ReasonString ?? result.ResultCode.ToString());
                    return;
                }
                connectedStatus.xDone = true;
            }
            catch (Exception e)
            {
                setError(ref connectedStatus, 0, e.Message);
            }
        }
        /// <summary>
        /// The client lost its connection. Unless the block asked for it, a connection made with
        /// xAutomaticReconnect is made again on a pool thread.
        /// </summary>
        private Task connectionLost(MqttClientDisconnectedEventArgs e)
        {
            // Only the loss of an established connection starts the loop, and only while
            // automaticReconnect is TRUE. A failed connect or reconnect attempt does not start
            // another loop.
            if (automaticReconnect && e.ClientWasConnected)
            {
                ThreadPool.QueueUserWorkItem(this.AutomaticReconnectThread);
            }
            return Task.CompletedTask;
        }
        /// <summary>
        /// Connects again with the options of the last connect: the first try after
        /// diMinRetryInterval seconds, the wait doubled after each failed try up to
        /// diMaxRetryInterval. It stops when connected or when the block disconnects.
        /// </summary>
        [Managed]
        public void AutomaticReconnectThread(Object stateInfo)
        {
            // Example with diMinRetryInterval 1 and diMaxRetryInterval 8: the waits are 1, 2, 4,
            // 8, 8 and so on seconds. With minimum 10 and maximum 5, the first wait is 10 seconds
            // and every later one is 5.
            int interval = Math.Max(0, minRetryInterval);
            while (true)
            {
                // The loop sleeps before every try, including the first. With diMinRetryInterval 0
                // the first try is immediate, and the waits after it are 1, 2, 4 and so on
                // seconds.
                Thread.Sleep(TimeSpan.FromSeconds(interval));
                IMqttClient client = mqttClient;
                // Checked after every sleep. Disconnect and destroyClient clear
                // automaticReconnect, destroyClient also nulls mqttClient, and a Connect or
                // Reconnect from the block may have connected already.
                if (!automaticReconnect || client == null || client.IsConnected)
                {
                    return;
                }
                try
                {
                    // Uses the options of the last connect. A refusal may return without throwing,
                    // so the loop tests IsConnected itself.
                    client.ReconnectAsync().GetAwaiter().GetResult();
                    if (client.IsConnected)
                    {
                        return;
                    }
                }
                catch (Exception e)
                {
                    // Failures are only logged. This loop never writes any status struct, so the
                    // caller learns of the reconnect only through IsConnected.
                    Log.Error("MQTT client not reconnected: {0}", e.Message);
                }
                // The doubled wait is capped by maxRetryInterval and raised to at least one
                // second, so the loop never spins without waiting after its first try.
                interval = Math.Max(1, Math.Min(interval * 2, maxRetryInterval));
            }
        }
        /// <summary>
        /// TLS as Paho's SSL options give it: the trust store (CA certificates, PEM), the key store
        /// (client certificate, PEM) with its private key and password, the ALPN protocol, and
        /// whether the server's certificate is checked.
        /// </summary>
        private static MqttClientTlsOptions tlsOptions(ref MQTT_UDT_SSL_OPTIONS udtSsl)
        {
            // TLS is used whenever xUseSslOptions is TRUE, whatever scheme the server URI has.
            // Exceptions from loading files pass up to connect.
            MqttClientTlsOptionsBuilder tls = new MqttClientTlsOptionsBuilder().UseTls();
            // With a trust store path, the CA certificates in that PEM file become the chain that
            // the server certificate is checked against. With an empty path, the builder's default
            // validation is kept.
            if (!udtSsl.strTrustStore.s.IsEmpty)
            {
                X509Certificate2Collection trustStore = new X509Certificate2Collection();
                trustStore.ImportFromPemFile(udtSsl.strTrustStore.ToString());
                tls.WithTrustChain(trustStore);
            }
            if (!udtSsl.strKeyStore.s.IsEmpty)
            {
                // Without strPrivateKey, the key is looked for in the key store.
                string privateKey = udtSsl.strPrivateKey.s.IsEmpty ? null : udtSsl.strPrivateKey.ToString();
                // A non-empty strPrivateKeyPassword selects the encrypted-PEM loader, which
                // decrypts the key with that password. Otherwise the key must be stored
                // unencrypted.
                X509Certificate2 certificate = udtSsl.strPrivateKeyPassword.s.IsEmpty
                    ? X509Certificate2.CreateFromPemFile(udtSsl.strKeyStore.ToString(), privateKey)
                    : X509Certificate2.CreateFromEncryptedPemFile(udtSsl.strKeyStore.ToString(), udtSsl.strPrivateKeyPassword.ToString(), privateKey);
                tls.WithClientCertificates(new X509Certificate2[] { certificate });
            }
            // The text of anyAlpnPort is offered as the single ALPN protocol name. With an empty
            // string, no ALPN list is set.
            if (!udtSsl.anyAlpnPort.s.IsEmpty)
            {
                tls.WithApplicationProtocols(new List<SslApplicationProtocol> { new SslApplicationProtocol(udtSsl.anyAlpnPort.ToString()) });
            }
            if (!udtSsl.xEnableServerCertAuth)
            {
                tls.WithCertificateValidationHandler(e => true);
            }
            return tls.Build();
        }
        private void getConnectStatus()
        {
            // Nothing to poll: connect waits for the broker on its pool thread and reports itself.
        }

        /// <summary>
        /// Uses the same state layout as Connect. Three checks run before a worker is queued, and
        /// each ends the request with xError for one call: no client (1/0), a payload variable
        /// shorter than udiLength (3/2), and udiLength above 262144 bytes (4/3).
        /// </summary>
        [Managed]
        [User]
        public void Publish(bool xRequest, ref IecStringEx strTopic, ref Any anyPayload, uint udiLength, int diQos, bool xRetained, ref MQTT_UDT_METHOD_STATUS udtStatus)
        {
            if (!destroyStatus)
            {
                switch (publishStatus.iState)
                {
                    case 0:
                        if (xRequest && !publishRequest && !publishSituation)
                        {
                            publishStatus.xDone = false;
                            publishStatus.xError = false;
                            publishSituation = true;
                            udtStatus.xDone = publishStatus.xDone;
                            udtStatus.xError = publishStatus.xError;
                            if (!ENO)
                            {
                                publishStatus.udtDiag.wDiagCode = 1;
                                publishStatus.udtDiag.wAddDiagCode = 0;
                                publishStatus.udtDiag.strDiagMsg.s.Init("Client is not ready.");
                                publishStatus.xDone = false;
                                publishStatus.xError = true;
                                publishStatus.iState = 3;
                                udtStatus.xDone = publishStatus.xDone;
                                udtStatus.xError = publishStatus.xError;
                                udtStatus.iState = 2;
                            }
                            else if (anyPayload.nLength < udiLength)
                            {
                                // Example: a 100-byte payload variable with udiLength 120 is
                                // refused here. With udiLength 80, only its first 80 bytes are
                                // sent.
                                publishStatus.udtDiag.wDiagCode = 3;
                                publishStatus.udtDiag.wAddDiagCode = 2;
                                publishStatus.udtDiag.strDiagMsg.s.Init("Payload length is less than requested message length");
                                publishStatus.xDone = false;
                                publishStatus.xError = true;
                                publishStatus.iState = 3;
                                udtStatus.xDone = publishStatus.xDone;
                                udtStatus.xError = publishStatus.xError;
                                udtStatus.iState = 2;
                            }
                            else if (udiLength > 262144)
                            {
                                // 262144 bytes is 256 KiB. A length of exactly 262144 is still
                                // accepted.
                                publishStatus.udtDiag.wDiagCode = 4;
                                publishStatus.udtDiag.wAddDiagCode = 3;
                                publishStatus.udtDiag.strDiagMsg.s.Init("Message length is longer than the maximum allowed");
                                publishStatus.xDone = false;
                                publishStatus.xError = true;
                                publishStatus.iState = 3;
                                udtStatus.xDone = publishStatus.xDone;
                                udtStatus.xError = publishStatus.xError;
                                udtStatus.iState = 2;
                            }
                            else
                            {
                                publishStatus.xBusy = true;
                                publishStatus.udtDiag.wDiagCode = 0;
                                publishStatus.udtDiag.wAddDiagCode = 0;
                                publishStatus.udtDiag.strDiagMsg.s.Init("");
                                // Only the address of strTopic reaches the worker, which reads the
                                // text through it when it runs. The topic sent is whatever the
                                // caller's variable holds at that time.
                                fixed (IecStringEx* strTop = &strTopic)
                                {
                                    var strTopPointer = (IntPtr)strTop;
                                    // anyPayload goes into the array as an Any value. The worker
                                    // reads the bytes through its pValue when it runs, so the
                                    // payload variable's contents at that time are what is sent.
                                    ThreadPool.QueueUserWorkItem(this.PublishThread, new object[] { strTopPointer, anyPayload, udiLength, diQos, xRetained });
                                }
                                publishStatus.iState = 1;
                                udtStatus.iState = 1;
                            }
                        }
                        else
                        {
                            udtStatus.xDone = publishStatus.xDone;
                            udtStatus.xError = publishStatus.xError;
                            udtStatus.iState = publishStatus.iState;
                        }
                        break;
                    case 1:
                        if (publishStatus.xDone || publishStatus.xError)
                        {
                            publishStatus.xBusy = false;
                            udtStatus.xDone = publishStatus.xDone;
                            udtStatus.xError = publishStatus.xError;
                            publishStatus.iState = 3;
                            udtStatus.iState = 2;
                        }
                        else
                        {
                            getpublishStatus();
                        }
                        if (publishStatus.iState == 2)
                            goto case 2;
                        break;
                    case 2:
                        if (publishStatus.xDone || publishStatus.xError)
                        {
                            publishStatus.xBusy = false;
                            udtStatus.xDone = publishStatus.xDone;
                            udtStatus.xError = publishStatus.xError;
                            udtStatus.iState = 2;
                            publishStatus.iState = 3;
                        }
                        break;
                    case 3:
                        publishStatus.xDone = false;
                        publishStatus.xError = false;
                        publishStatus.iState = 0;
                        publishSituation = false;
                        udtStatus.xDone = publishStatus.xDone;
                        udtStatus.xError = publishStatus.xError;
                        udtStatus.iState = publishStatus.iState;
                        break;
                    default:
                        publishStatus.iState = 0;
                        break;
                }
                udtStatus.udtDiag = publishStatus.udtDiag;
                udtStatus.xBusy = publishStatus.xBusy;
                publishRequest = xRequest;
            }
        }
        [Managed]
        public void PublishThread(Object state)
        {
            Object[] arguments = (Object[])state;
            var strTopic = (IecStringEx*)(void*)(IntPtr)arguments[0];
            var anyPayload = (Any)arguments[1];
            var udiLength = (uint)arguments[2];
            var diQos = (int)arguments[3];
            var xRetained = (bool)arguments[4];
            publish(strTopic, ref anyPayload, udiLength, diQos, xRetained);
        }
        private void publish(IecStringEx* strTopic, ref Any anyPayload, uint udiLength, int diQos, bool xRetained)
        {
            try
            {
                // The bytes of a STRING payload are its characters, after its header.
                byte* payload = Eclr.Pcos.TypeInfo.IsIecString(anyPayload.pRuntimeTypeHandle) ? ((IecStringEx*)anyPayload.pValue)->GetIecString() : (byte*)anyPayload.pValue;
                // The span is copied to an array, so the built message no longer refers to PLC
                // memory. diQos goes straight through a cast, as it does for the will.
                MqttApplicationMessage message = new MqttApplicationMessageBuilder()
                    .WithTopic(strTopic->ToString())
                    .WithPayload(new ReadOnlySpan<byte>(payload, (int)udiLength).ToArray())
                    .WithQualityOfServiceLevel((MqttQualityOfServiceLevel)diQos)
                    .WithRetainFlag(xRetained)
                    .Build();
                MqttClientPublishResult result = mqttClient.PublishAsync(message).GetAwaiter().GetResult();
                // A negative acknowledgement is reported with its reason code. An exception, for
                // example from a client that is not connected, gives wAddDiagCode 0 and its
                // message.
                if (!result.IsSuccess)
                {
                    setError(ref publishStatus, (int)result.ReasonCode, result.ReasonString ?? result.ReasonCode.ToString());
                    return;
                }
                publishStatus.xDone = true;
            }
            catch (Exception e)
            {
                setError(ref publishStatus, 0, e.Message);
            }
        }
        private void getpublishStatus()
        {
            // Nothing to poll: publish reports itself.
        }

        /// <summary>
        /// Uses the same state layout as Connect and Publish. An empty topic filter is refused with
        /// 2/1 before any worker starts.
        /// </summary>
        [Managed]
        [User]
        public void Subscribe(bool xRequest, ref IecStringEx strTopicFilter, int diQos, ref MQTT_UDT_METHOD_STATUS udtStatus)
        {
            if (!destroyStatus)
            {
                switch (subscribeStatus.iState)
                {
                    case 0:
                        if (xRequest && !subscribeRequest && !subscribeSituation)
                        {
                            subscribeStatus.xDone = false;
                            subscribeStatus.xError = false;
                            subscribeSituation = true;
                            udtStatus.xDone = subscribeStatus.xDone;
                            udtStatus.xError = subscribeStatus.xError;
                            if (!ENO)
                            {
                                subscribeStatus.udtDiag.wDiagCode = 1;
                                subscribeStatus.udtDiag.wAddDiagCode = 0;
                                subscribeStatus.udtDiag.strDiagMsg.s.Init("Client is not ready.");
                                subscribeStatus.xDone = false;
                                subscribeStatus.xError = true;
                                subscribeStatus.iState = 3;
                                udtStatus.xDone = subscribeStatus.xDone;
                                udtStatus.xError = subscribeStatus.xError;
                                udtStatus.iState = 2;
                            }
                            else if (strTopicFilter.IsEmpty)
                            {
                                // Refusal for an empty filter. It ends like the refusal for a
                                // missing client.
                                subscribeStatus.udtDiag.wDiagCode = 2;
                                subscribeStatus.udtDiag.wAddDiagCode = 1;
                                subscribeStatus.udtDiag.strDiagMsg.s.Init("Parameter is NULL.");
                                subscribeStatus.xDone = false;
                                subscribeStatus.xError = true;
                                subscribeStatus.iState = 3;
                                udtStatus.xDone = subscribeStatus.xDone;
                                udtStatus.xError = subscribeStatus.xError;
                                udtStatus.iState = 2;
                            }
                            else
                            {
                                subscribeStatus.xBusy = true;
                                subscribeStatus.udtDiag.wDiagCode = 0;
                                subscribeStatus.udtDiag.wAddDiagCode = 0;
                                subscribeStatus.udtDiag.strDiagMsg.s.Init("");
                                // As in Publish, the worker reads the filter text through this
                                // address when it runs, not when it is queued.
                                fixed (IecStringEx* strTopFil = &strTopicFilter)
                                {
                                    var strTopFilPointer = (IntPtr)strTopFil;
                                    ThreadPool.QueueUserWorkItem(this.SubscribeThread, new object[] { strTopFilPointer, diQos });
                                }
                                subscribeStatus.iState = 1;
                                udtStatus.iState = 1;
                            }
                        }
                        else
                        {
                            udtStatus.xDone = subscribeStatus.xDone;
                            udtStatus.xError = subscribeStatus.xError;
                            udtStatus.iState = subscribeStatus.iState;
                        }
                        break;
                    case 1:
                        if (subscribeStatus.xDone || subscribeStatus.xError)
                        {
                            subscribeStatus.xBusy = false;
                            udtStatus.xDone = subscribeStatus.xDone;
                            udtStatus.xError = subscribeStatus.xError;
                            udtStatus.iState = 2;
                            subscribeStatus.iState = 3;
                        }
                        else
                        {
                            getsubscribeStatus();
                        }
                        if (subscribeStatus.iState == 2)
                            goto case 2;
                        break;
                    case 2:
                        if (subscribeStatus.xDone || subscribeStatus.xError)
                        {
                            subscribeStatus.xBusy = false;
                            udtStatus.xDone = subscribeStatus.xDone;
                            udtStatus.xError = subscribeStatus.xError;
                            udtStatus.iState = 2;
                            subscribeStatus.iState = 3;
                        }
                        break;
                    case 3:
                        subscribeStatus.xDone = false;
                        subscribeStatus.xError = false;
                        subscribeStatus.iState = 0;
                        subscribeSituation = false;
                        udtStatus.xDone = subscribeStatus.xDone;
                        udtStatus.xError = subscribeStatus.xError;
                        udtStatus.iState = subscribeStatus.iState;
                        break;
                    default:
                        subscribeStatus.iState = 0;
                        break;
                }
                udtStatus.udtDiag = subscribeStatus.udtDiag;
                udtStatus.xBusy = subscribeStatus.xBusy;
                subscribeRequest = xRequest;
            }
        }
        [Managed] 
        public void SubscribeThread(Object state)
        {
            Object[] arguments = (Object[])state;
            var strTopicFilter = (IecStringEx*)(void*)(IntPtr)arguments[0];
            var dqos = (int)arguments[1];
            subscribe(strTopicFilter, dqos);
        }
        private void subscribe(IecStringEx* strTopicFilter, int diQos)
        {
            try
            {
                // Blocks this pool thread until the broker's SUBACK arrives. A single filter is
                // sent, so the result lists that filter's items.
                MqttClientSubscribeResult result = mqttClient.SubscribeAsync(strTopicFilter->ToString(), (MqttQualityOfServiceLevel)diQos).GetAwaiter().GetResult();
                foreach (MqttClientSubscribeResultItem item in result.Items)
                {
                    // Codes above GrantedQoS2 are refusals. Example: a QoS 2 request that the
                    // broker grants only at QoS 1 counts as success, and the lower level is not
                    // reported.
                    if (item.ResultCode > MqttClientSubscribeResultCode.GrantedQoS2)
                    {
                        setError(ref subscribeStatus, (int)item.ResultCode, item.ResultCode.ToString());
                        return;
                    }
                }
                subscribeStatus.xDone = true;
            }
            catch (Exception e)
            {
                setError(ref subscribeStatus, 0, e.Message);
            }
        }
        private void getsubscribeStatus()
        {
            // Nothing to poll: subscribe reports itself.
        }

        /// <summary>
        /// Three states like IsConnected: 0 idle, 1 running and 2 result for one call.
        /// udtStatus.iState shows them unchanged, including 2 for the call that shows the result.
        /// Only the state and the request edge guard against repeated requests.
        /// </summary>
        [Managed]
        [User]
        public void StartConsuming(bool xRequest, ref MQTT_UDT_METHOD_STATUS udtStatus)
        {
            if (!destroyStatus)
            {
                switch (startConsumingStatus.iState)
                {
                    case 0:
                        if (xRequest && !startConsumingRequest)
                        {
                            startConsumingStatus.xDone = false;
                            startConsumingStatus.xError = false;
                            udtStatus.xDone = startConsumingStatus.xDone;
                            udtStatus.xError = startConsumingStatus.xError;
                            if (!ENO)
                            {
                                startConsumingStatus.udtDiag.wDiagCode = 1;
                                startConsumingStatus.udtDiag.wAddDiagCode = 0;
                                startConsumingStatus.udtDiag.strDiagMsg.s.Init("Client is not ready.");
                                startConsumingStatus.xDone = false;
                                startConsumingStatus.xError = true;
                                startConsumingStatus.iState = 2;
                                udtStatus.xDone = startConsumingStatus.xDone;
                                udtStatus.xError = startConsumingStatus.xError;
                            }
                            else
                            {
                                startConsumingStatus.xBusy = true;
                                startConsumingStatus.udtDiag.wDiagCode = 0;
                                startConsumingStatus.udtDiag.wAddDiagCode = 0;
                                startConsumingStatus.udtDiag.strDiagMsg.s.Init("");
                                ThreadPool.QueueUserWorkItem(startConsuming);
                                startConsumingStatus.iState = 1;
                            }
                        }
                        else
                        {
                            udtStatus.xDone = startConsumingStatus.xDone;
                            udtStatus.xError = startConsumingStatus.xError;
                        }
                        break;
                    case 1:
                        if (startConsumingStatus.xDone || startConsumingStatus.xError)
                        {
                            startConsumingStatus.xBusy = false;
                            udtStatus.xDone = startConsumingStatus.xDone;
                            udtStatus.xError = startConsumingStatus.xError;
                            startConsumingStatus.iState = 2;
                        }
                        break;
                    case 2:
                        startConsumingStatus.xDone = false;
                        startConsumingStatus.xError = false;
                        startConsumingStatus.iState = 0;
                        udtStatus.xDone = startConsumingStatus.xDone;
                        udtStatus.xError = startConsumingStatus.xError;
                        break;
                    default:
                        startConsumingStatus.iState = 0;
                        break;
                }
                udtStatus.udtDiag = startConsumingStatus.udtDiag;
                udtStatus.iState = startConsumingStatus.iState;
                udtStatus.xBusy = startConsumingStatus.xBusy;
                startConsumingRequest = xRequest;
            }
        }
        private void startConsuming (Object stateInfo)
        {
            // Only from here on does queueMessage keep arriving messages, even for subscriptions
            // made earlier. consuming stays TRUE across disconnects and reconnects until
            // StopConsuming or destroyClient clears it.
            consuming = true;
            startConsumingStatus.xDone = true;
        }

        /// <summary>
        /// Takes at most one queued message per request edge. The return value is TRUE only in the
        /// one call where a job that found a message completes. A job that finds the queue empty
        /// still ends with xDone and returns FALSE, so xDone alone does not mean a message arrived.
        /// </summary>
        [Managed]
        [User]
        public bool TryConsumeMessage(bool xRequest, ref IecStringEx strTopic, ref Any anyPayload, ref MQTT_UDT_MESSAGE_INFO udtInfo, ref MQTT_UDT_METHOD_STATUS udtStatus)
        {
            if (!destroyStatus)
            {
                switch (tryConsumeMessageStatus.iState)
                {
                    case 0:
                        if (xRequest && !tryConsumeMessageRequest)
                        {
                            tryConsumeMessageStatus.xDone = false;
                            tryConsumeMessageStatus.xError = false;
                            udtStatus.xDone = tryConsumeMessageStatus.xDone;
                            udtStatus.xError = tryConsumeMessageStatus.xError;
                            if (!ENO)
                            {
                                tryConsumeMessageStatus.udtDiag.wDiagCode = 1;
                                tryConsumeMessageStatus.udtDiag.wAddDiagCode = 0;
                                tryConsumeMessageStatus.udtDiag.strDiagMsg.s.Init("Client is not ready.");
                                existMessage = false;
                                tryConsumeMessageStatus.xDone = false;
                                tryConsumeMessageStatus.xError = true;
                                tryConsumeMessageStatus.iState = 2;
                                udtStatus.xDone = tryConsumeMessageStatus.xDone;
                                udtStatus.xError = tryConsumeMessageStatus.xError;
                            }
                            else
                            {
                                tryConsumeMessageStatus.xBusy = true;
                                tryConsumeMessageStatus.udtDiag.wDiagCode = 0;
                                tryConsumeMessageStatus.udtDiag.wAddDiagCode = 0;
                                tryConsumeMessageStatus.udtDiag.strDiagMsg.s.Init("");
                                existMessage = false;
                                newMessage = false;
                                // The worker keeps the topic; it reaches strTopic at completion.
                                ThreadPool.QueueUserWorkItem(this.TryConsumeMessageThread, new object[] { anyPayload });
                                tryConsumeMessageStatus.iState = 1;
                            }
                        }
                        else
                        {
                            udtStatus.xDone = tryConsumeMessageStatus.xDone;
                            udtStatus.xError = tryConsumeMessageStatus.xError;
                        }
                        break;
                    case 1:
                        // Example: an edge in call n queues the worker. If it finishes before call
                        // n+1, call n+1 reports xDone and returns TRUE, and call n+2 returns FALSE
                        // and goes back to idle.
                        if (tryConsumeMessageStatus.xDone || tryConsumeMessageStatus.xError)
                        {
                            tryConsumeMessageStatus.xBusy = false;
                            udtStatus.xDone = tryConsumeMessageStatus.xDone;
                            udtStatus.xError = tryConsumeMessageStatus.xError;
                            // udtInfo and the topic are written only here, at completion. On every
                            // other call the caller's udtInfo and strTopic are left unchanged.
                            udtInfo = tryComsumeMessageInfo;
                            if (newMessage)
                                strTopic.Init(tryConsumeMessageTopic);
                            // existMessage carries newMessage to the return value for this call
                            // only. State 2 clears both on the next call.
                            existMessage = newMessage;
                            tryConsumeMessageStatus.iState = 2;
                        }
                        break;
                    case 2:
                        tryConsumeMessageStatus.xDone = false;
                        tryConsumeMessageStatus.xError = false;
                        existMessage = false;
                        newMessage = false;
                        tryConsumeMessageStatus.iState = 0;
                        udtStatus.xDone = tryConsumeMessageStatus.xDone;
                        udtStatus.xError = tryConsumeMessageStatus.xError;
                        break;
                    default:
                        tryConsumeMessageStatus.iState = 0;
                        break;
                }
                udtStatus.udtDiag = tryConsumeMessageStatus.udtDiag;
                udtStatus.iState = tryConsumeMessageStatus.iState;
                udtStatus.xBusy = tryConsumeMessageStatus.xBusy;
                tryConsumeMessageRequest = xRequest;
            }
            return existMessage;
        }
        [Managed]
        public void TryConsumeMessageThread(Object state)
        {
            Object[] arguments = (Object[])state;
            var anyPayload = (Any)arguments[0];
            tryConsumeMessage(ref anyPayload);
        }
        private void tryConsumeMessage(ref Any anyPayload)
        {
            MqttApplicationMessage message;
            // TryDequeue does not wait. With an empty queue, the job ends at once with newMessage
            // FALSE and the caller's variables untouched.
            if (messages.TryDequeue(out message))
            {
                // The payload is copied once, and its full length is what udiLength reports,
                // however much of it fits into the variable.
                byte[] payload = message.Payload.ToArray();
                tryConsumeMessageTopic = message.Topic;
                // A STRING gets the payload as its text, any other variable its bytes, each cut
                // to its size.
                if (Eclr.Pcos.TypeInfo.IsIecString(anyPayload.pRuntimeTypeHandle))
                {
                    ((IecStringEx*)anyPayload.pValue)->Init(Encoding.UTF8.GetString(payload));
                }
                else
                {
                    // Example: a 10-byte payload into a 4-byte DINT writes its first 4 bytes. A
                    // 2-byte payload writes 2 bytes and leaves the other 2 as they were.
                    new ReadOnlySpan<byte>(payload, 0, Math.Min(payload.Length, (int)anyPayload.nLength)).CopyTo(new Span<byte>(anyPayload.pValue, (int)anyPayload.nLength));
                }
                // For a non-STRING variable, a udiLength above the variable's size shows that the
                // message was cut.
                tryComsumeMessageInfo.udiLength = (UInt32)payload.Length;
                // The QoS level, DUP flag and retain flag are those of the message as it was
                // received.
                tryComsumeMessageInfo.diQos = (Int32)message.QualityOfServiceLevel;
                tryComsumeMessageInfo.xDuplicate = message.Dup;
                tryComsumeMessageInfo.xRetained = message.Retain;
                newMessage = true;
            }
            // Set last: TryConsumeMessage takes the info and newMessage once it sees xDone.
            tryConsumeMessageStatus.xDone = true;
        }

        /// <summary>
        /// Uses the same state layout and refusal codes as Subscribe, including 2/1 for an empty
        /// topic filter.
        /// </summary>
        [Managed]
        [User]
        public void Unsubscribe(bool xRequest, ref IecStringEx strTopicFilter, ref MQTT_UDT_METHOD_STATUS udtStatus)
        {
            if (!destroyStatus)
            {
                switch (unsubscribeStatus.iState)
                {
                    case 0:
                        if (xRequest && !unsubscribeRequest && !unsubscribeSituation)
                        {
                            unsubscribeStatus.xDone = false;
                            unsubscribeStatus.xError = false;
                            unsubscribeSituation = true;
                            udtStatus.xDone = unsubscribeStatus.xDone;
                            udtStatus.xError = unsubscribeStatus.xError;
                            if (!ENO)
                            {
                                unsubscribeStatus.udtDiag.wDiagCode = 1;
                                unsubscribeStatus.udtDiag.wAddDiagCode = 0;
                                unsubscribeStatus.udtDiag.strDiagMsg.s.Init("Client is not ready.");
                                unsubscribeStatus.xDone = false;
                                unsubscribeStatus.xError = true;
                                unsubscribeStatus.iState = 3;
                                udtStatus.xDone = unsubscribeStatus.xDone;
                                udtStatus.xError = unsubscribeStatus.xError;
                                udtStatus.iState = 2;
                            }
                            else if (strTopicFilter.IsEmpty)
                            {
                                unsubscribeStatus.udtDiag.wDiagCode = 2;
                                unsubscribeStatus.udtDiag.wAddDiagCode = 1;
                                unsubscribeStatus.udtDiag.strDiagMsg.s.Init("Parameter is NULL.");
                                unsubscribeStatus.xDone = false;
                                unsubscribeStatus.xError = true;
                                unsubscribeStatus.iState = 3;
                                udtStatus.xDone = unsubscribeStatus.xDone;
                                udtStatus.xError = unsubscribeStatus.xError;
                                udtStatus.iState = 2;
                            }
                            else
                            {
                                unsubscribeStatus.xBusy = true;
                                unsubscribeStatus.udtDiag.wDiagCode = 0;
                                unsubscribeStatus.udtDiag.wAddDiagCode = 0;
                                unsubscribeStatus.udtDiag.strDiagMsg.s.Init("");
                                // The worker reads the filter text through this address when it
                                // runs, as in Subscribe.
                                fixed (IecStringEx* strTopFil = &strTopicFilter)
                                {
                                    var strTopFilPointer = (IntPtr)strTopFil;
                                    ThreadPool.QueueUserWorkItem(this.UnsubscribeThread, new object[] { strTopFilPointer});
                                }
                                unsubscribeStatus.iState = 1;
                                udtStatus.iState = 1;
                            }
                        }
                        else
                        {
                            udtStatus.xDone = unsubscribeStatus.xDone;
                            udtStatus.xError = unsubscribeStatus.xError;
                            udtStatus.iState = unsubscribeStatus.iState;
                        }
                        break;
                    case 1:
                        if (unsubscribeStatus.xDone || unsubscribeStatus.xError)
                        {
                            unsubscribeStatus.xBusy = false;
                            udtStatus.xDone = unsubscribeStatus.xDone;
                            udtStatus.xError = unsubscribeStatus.xError;
                            udtStatus.iState = 2;
                            unsubscribeStatus.iState = 3;
                        }
                        else
                        {
                            getunsubscribeStatus();
                        }
                        if (unsubscribeStatus.iState == 2)
                            goto case 2;
                        break;
                    case 2:
                        if (unsubscribeStatus.xDone || unsubscribeStatus.xError)
                        {
                            unsubscribeStatus.xBusy = false;
                            udtStatus.xDone = unsubscribeStatus.xDone;
                            udtStatus.xError = unsubscribeStatus.xError;
                            udtStatus.iState = 2;
                            unsubscribeStatus.iState = 3;
                        }
                        break;
                    case 3:
                        unsubscribeStatus.xDone = false;
                        unsubscribeStatus.xError = false;
                        unsubscribeStatus.iState = 0;
                        unsubscribeSituation = false;
                        udtStatus.xDone = unsubscribeStatus.xDone;
                        udtStatus.xError = unsubscribeStatus.xError;
                        udtStatus.iState = unsubscribeStatus.iState;
                        break;
                    default:
                        unsubscribeStatus.iState = 0;
                        break;
                }
                udtStatus.udtDiag = unsubscribeStatus.udtDiag;
                udtStatus.xBusy = unsubscribeStatus.xBusy;
                unsubscribeRequest = xRequest;
            }
        }
        [Managed]
        public void UnsubscribeThread(Object state)
        {

            Object[] arguments = (Object[])state;
            var strTop = (IecStringEx*)(void*)(IntPtr)arguments[0];
            unsubscribe(strTop);
        }
        private void unsubscribe(IecStringEx* strTopicFilter)
        {
            try
            {
                MqttClientUnsubscribeResult result = mqttClient.UnsubscribeAsync(strTopicFilter->ToString()).GetAwaiter().GetResult();
                foreach (MqttClientUnsubscribeResultItem item in result.Items)
                {
                    // Codes from 128 on are errors; NoSubscriptionExisted (17) is not.
                    if ((int)item.ResultCode >= 128)
                    {
                        setError(ref unsubscribeStatus, (int)item.ResultCode, item.ResultCode.ToString());
                        return;
                    }
                }
                unsubscribeStatus.xDone = true;
            }
            catch (Exception e)
            {
                setError(ref unsubscribeStatus, 0, e.Message);
            }
        }
        private void getunsubscribeStatus()
        {
            // Nothing to poll: unsubscribe reports itself.
        }

        /// <summary>
        /// Uses the same three-state layout as StartConsuming, with the state shown unchanged in
        /// udtStatus.iState.
        /// </summary>
        [Managed]
        [User]
        public void StopConsuming(bool xRequest, ref MQTT_UDT_METHOD_STATUS udtStatus)
        {
            if (!destroyStatus)
            {
                switch (stopConsumingStatus.iState)
                {
                    case 0:
                        if (xRequest && !stopConsumingRequest)
                        {
                            stopConsumingStatus.xDone = false;
                            stopConsumingStatus.xError = false;
                            udtStatus.xDone = stopConsumingStatus.xDone;
                            udtStatus.xError = stopConsumingStatus.xError;
                            if (!ENO)
                            {
                                stopConsumingStatus.udtDiag.wDiagCode = 1;
                                stopConsumingStatus.udtDiag.wAddDiagCode = 0;
                                stopConsumingStatus.udtDiag.strDiagMsg.s.Init("Client is not ready.");
                                stopConsumingStatus.xDone = false;
                                stopConsumingStatus.xError = true;
                                stopConsumingStatus.iState = 2;
                                udtStatus.xDone = stopConsumingStatus.xDone;
                                udtStatus.xError = stopConsumingStatus.xError;
                            }
                            else
                            {
                                stopConsumingStatus.xBusy = true;
                                stopConsumingStatus.udtDiag.wDiagCode = 0;
                                stopConsumingStatus.udtDiag.wAddDiagCode = 0;
                                stopConsumingStatus.udtDiag.strDiagMsg.s.Init("");
                                ThreadPool.QueueUserWorkItem(stopConsuming);
                                stopConsumingStatus.iState = 1;
                            }
                        }
                        else
                        {
                            udtStatus.xDone = stopConsumingStatus.xDone;
                            udtStatus.xError = stopConsumingStatus.xError;
                        }
                        break;
                    case 1:
                        if (stopConsumingStatus.xDone || stopConsumingStatus.xError)
                        {
                            stopConsumingStatus.xBusy = false;
                            udtStatus.xDone = stopConsumingStatus.xDone;
                            udtStatus.xError = stopConsumingStatus.xError;
                            stopConsumingStatus.iState = 2;
                        }
                        break;
                    case 2:
                        stopConsumingStatus.xDone = false;
                        stopConsumingStatus.xError = false;
                        stopConsumingStatus.iState = 0;
                        udtStatus.xDone = stopConsumingStatus.xDone;
                        udtStatus.xError = stopConsumingStatus.xError;
                        break;
                    default:
                        stopConsumingStatus.iState = 0;
                        break;
                }
                udtStatus.udtDiag = stopConsumingStatus.udtDiag;
                udtStatus.iState = stopConsumingStatus.iState;
                udtStatus.xBusy = stopConsumingStatus.xBusy;
                stopConsumingRequest = xRequest;
            }
        }
        private void stopConsuming(Object stateInfo)
        {
            // Messages still queued are discarded, not delivered, so a later StartConsuming begins
            // with an empty queue. Messages that arrive after this are dropped by queueMessage.
            consuming = false;
            messages.Clear();
            stopConsumingStatus.xDone = true;
        }

        /// <summary>
        /// Uses the same state layout as Connect. diTimeout goes to the worker unchanged and is
        /// read there as milliseconds.
        /// </summary>
        [Managed]
        [User]
        public void Disconnect(bool xRequest, int diTimeout, ref MQTT_UDT_METHOD_STATUS udtStatus)
        {
            if (!destroyStatus)
            {
                switch (disconnectStatus.iState)
                {
                    case 0:
                        if (xRequest && !disconnectRequest && !disconnectSituation)
                        {
                            disconnectStatus.xDone = false;
                            disconnectStatus.xError = false;
                            disconnectSituation = true;
                            udtStatus.xDone = disconnectStatus.xDone;
                            udtStatus.xError = disconnectStatus.xError;
                            if (!ENO)
                            {
                                disconnectStatus.udtDiag.wDiagCode = 1;
                                disconnectStatus.udtDiag.wAddDiagCode = 0;
                                disconnectStatus.udtDiag.strDiagMsg.s.Init("Client is not ready.");
                                disconnectStatus.xDone = false;
                                disconnectStatus.xError = true;
                                disconnectStatus.iState = 3;
                                udtStatus.xDone = disconnectStatus.xDone;
                                udtStatus.xError = disconnectStatus.xError;
                                udtStatus.iState = 2;
                            }
                            else
                            {
                                disconnectStatus.xBusy = true;
                                disconnectStatus.udtDiag.wDiagCode = 0;
                                disconnectStatus.udtDiag.wAddDiagCode = 0;
                                disconnectStatus.udtDiag.strDiagMsg.s.Init("");
                                // A request from a caller with no client is refused before this
                                // point, so the worker always finds mqttClient set when it is
                                // queued.
                                ThreadPool.QueueUserWorkItem(this.DisconnectThread, new object[] { diTimeout });
                                disconnectStatus.iState = 1;
                                udtStatus.iState = 1;
                            }
                        }
                        else
                        {
                            udtStatus.xDone = disconnectStatus.xDone;
                            udtStatus.xError = disconnectStatus.xError;
                            udtStatus.iState = disconnectStatus.iState;
                        }
                        break;
                    case 1:
                        if (disconnectStatus.xDone || disconnectStatus.xError)
                        {
                            disconnectStatus.xBusy = false;
                            udtStatus.xDone = disconnectStatus.xDone;
                            udtStatus.xError = disconnectStatus.xError;
                            udtStatus.iState = 2;
                            disconnectStatus.iState = 3;
                        }
                        else
                        {
                            getdisconnectStatus();
                        }
                        if (disconnectStatus.iState == 2)
                            goto case 2;
                        break;
                    case 2:
                        if (disconnectStatus.xDone || disconnectStatus.xError)
                        {
                            disconnectStatus.xBusy = false;
                            udtStatus.xDone = disconnectStatus.xDone;
                            udtStatus.xError = disconnectStatus.xError;
                            udtStatus.iState = 2;
                            disconnectStatus.iState = 3;
                        }
                        break;
                    case 3:
                        disconnectStatus.xDone = false;
                        disconnectStatus.xError = false;
                        disconnectStatus.iState = 0;
                        disconnectSituation = false;
                        udtStatus.xDone = disconnectStatus.xDone;
                        udtStatus.xError = disconnectStatus.xError;
                        udtStatus.iState = disconnectStatus.iState;
                        break;
                    default:
                        disconnectStatus.iState = 0;
                        break;
                }
                udtStatus.udtDiag = disconnectStatus.udtDiag;
                udtStatus.xBusy = disconnectStatus.xBusy;
                disconnectRequest = xRequest;
            }
        }
        [Managed]
        public void DisconnectThread(Object state)
        {
            Object[] arguments = (Object[])state;
            var diTime = (int)arguments[0];
            disconnect(diTime);
        }
        private void disconnect(int diTimeout)
        {
            // Cleared first, so the DisconnectedAsync event raised by this disconnect does not
            // start AutomaticReconnectThread. It stays FALSE until the next Connect.
            automaticReconnect = false;
            try
            {
                // The timeout is in milliseconds, as in Paho; 0 waits without limit.
                using (CancellationTokenSource timeout = new CancellationTokenSource(diTimeout > 0 ? diTimeout : Timeout.Infinite))
                {
                    // Example: diTimeout 2000 cancels the wait after two seconds. The exception
                    // this raises is reported through the catch with wDiagCode 5.
                    mqttClient.DisconnectAsync(new MqttClientDisconnectOptions(), timeout.Token).GetAwaiter().GetResult();
                }
                // The client object is kept, so Connect or Reconnect can use it again without a
                // new creation.
                disconnectStatus.xDone = true;
            }
            catch (Exception e)
            {
                setError(ref disconnectStatus, 0, e.Message);
            }
        }
        private void getdisconnectStatus()
        {
            // Nothing to poll: disconnect reports itself.
        }

        /// <summary>
        /// Three states as StartConsuming, with the state shown unchanged. With ENO FALSE, the
        /// request is refused with wDiagCode 1 for one call.
        /// </summary>
        [Managed]
        [User]
        public void Reconnect(bool xRequest, ref MQTT_UDT_METHOD_STATUS udtStatus)
        {
            switch (reconnectStatus.iState)
            {
                case 0:
                    if (xRequest && !reconnectRequest)
                    {
                        reconnectStatus.xDone = false;
                        reconnectStatus.xError = false;
                        udtStatus.xDone = reconnectStatus.xDone;
                        udtStatus.xError = reconnectStatus.xError;
                        if (!ENO)
                        {
                            reconnectStatus.udtDiag.wDiagCode = 1;
                            reconnectStatus.udtDiag.wAddDiagCode = 0;
                            reconnectStatus.udtDiag.strDiagMsg.s.Init("Client is not ready.");
                            reconnectStatus.xDone = false;
                            reconnectStatus.xError = true;
                            reconnectStatus.iState = 2;
                            udtStatus.xDone = reconnectStatus.xDone;
                            udtStatus.xError = reconnectStatus.xError;
                        }
                        else
                        {
                            reconnectStatus.xBusy = true;
                            reconnectStatus.udtDiag.wDiagCode = 0;
                            reconnectStatus.udtDiag.wAddDiagCode = 0;
                            reconnectStatus.udtDiag.strDiagMsg.s.Init("");
                            ThreadPool.QueueUserWorkItem(reconnect);
                            reconnectStatus.iState = 1;
                        }
                    }
                    else
                    {
                        udtStatus.xDone = reconnectStatus.xDone;
                        udtStatus.xError = reconnectStatus.xError;
                    }
                    break;
                case 1:
                    if (reconnectStatus.xDone || reconnectStatus.xError)
                    {
                        reconnectStatus.xBusy = false;
                        udtStatus.xDone = reconnectStatus.xDone;
                        udtStatus.xError = reconnectStatus.xError;
                        reconnectStatus.iState = 2;
                    }
                    break;
                case 2:
                    reconnectStatus.xDone = false;
                    reconnectStatus.xError = false;
                    reconnectStatus.iState = 0;
                    udtStatus.xDone = reconnectStatus.xDone;
                    udtStatus.xError = reconnectStatus.xError;
                    break;
                default:
                    reconnectStatus.iState = 0;
                    break;
            }
            udtStatus.udtDiag = reconnectStatus.udtDiag;
            udtStatus.iState = reconnectStatus.iState;
            udtStatus.xBusy = reconnectStatus.xBusy;
            reconnectRequest = xRequest;
        }
        private void reconnect(Object stateInfo)
        {
            try
            {
                // The options of the last connect are used again. The broker's refusal is not
                // thrown, so the connection itself is checked.
                mqttClient.ReconnectAsync().GetAwaiter().GetResult();
                if (!mqttClient.IsConnected)
                {
                    // Code 0 with this text marks a refusal that returned without throwing.
                    setError(ref reconnectStatus, 0, "Not connected.");
                    return;
                }
                // automaticReconnect is not changed here. After a Disconnect, a reconnect made
                // through this method runs without automatic reconnect until the next Connect.
                reconnectStatus.xDone = true;
            }
            catch (Exception e)
            {
                setError(ref reconnectStatus, 0, e.Message);
            }
        }
        #endregion
        #region native stuff
        /// <summary>
        /// Returns FALSE and does nothing else. Change, Epilog and the finalizer below have empty
        /// bodies.
        /// </summary>
        public override bool Prolog(object o)
        {
            return false;
        }

        public override void Change(object o)
        {
        }

        public override void Epilog(object o)
        {
        }

        ~IIoT_MqttClient_6()
        {
        }
        #endregion
    }
}
