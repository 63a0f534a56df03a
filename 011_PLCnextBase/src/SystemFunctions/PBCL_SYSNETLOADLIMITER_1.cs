/*
 * Monitors and sets the netload limiter of one network adapter through the NetloadLimiterService
 * of the RSC service provider. AsyncExecute runs the configured work. In Write or ReadWrite mode
 * it stores a byte or packet limit. In Read or ReadWrite mode it then reads back the limits and
 * enabled flags into udtNetloadlimiterInfo. Once a read has reported a limiter enabled, each cycle
 * of __Process queues GetNetloadState on the thread pool, and the cycle copies the last reported
 * active flags into the output. The running flag stops a second poll from being queued while one
 * is pending, and the EdgeTrigger events log when each limiter changes state.
 */
using System;
using System.Threading;

using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;

using Arp.Hardware.Nim.Services;

using PLCnextBase.Commons.Signal;
using PLCnextBase.Commons.Types;
using PLCnextBase.Internals.Iec61131;
using PLCnextBase.Internals.PLCnext;

namespace PLCnextBase.SystemFunctions
{
    /// <summary>
    /// Checks or sets netload limitation.
    /// </summary>
    [FunctionBlock]
    public class PBCL_SysNetloadLimiter_1 : AbstractServicePou
    {
        /// <summary>
        /// Set enExecutionMode to deactivate/activate byte/packet limiter.
        /// </summary>
        [Input, DataType("PBCL_enExecutionMode")]
        public PBCL_enExecutionMode enExecutionMode;
        /// <summary>
        /// Set uiAdapterNumber to specify adapter to set byte/packet limiter.
        /// </summary>
        [Input, DataType("UINT")]
        public ushort uiAdapterNumber = 0;
        /// <summary>
        /// Set uiMaxPackages to activate packet limiter in context of uiAdapterNumber.
        /// </summary>
        [Input, DataType("UINT")]
        public ushort uiMaxPackets;
        /// <summary>
        /// Set uiMaxBytes to activate byte limiter in context of uiAdapterNumber.
        /// </summary>
        [Input, DataType("UINT")]
        public ushort uiMaxBytes = 0;
        /// <summary>
        /// Contains information about netload limitation for a network connection.
        /// </summary>
        [Output, DataType("PBCL_udtNetlaodLimiterInformation_1")]
        public PBCL_udtNetlaodLimiterInformation_1 udtNetloadlimiterInfo;

        /// <summary>
        /// Raw result code of the latest NetloadLimiterService call, written by the polling worker
        /// and by both configuration methods; each caller treats zero as success.
        /// </summary>
        int serviceResultValue;

        /// <summary>
        /// Holds the byte limiter's active state as last reported by GetNetloadState; __Process
        /// copies its Value to xByteLimiterActive, and its Rising and Falling events drive the log
        /// handlers.
        /// </summary>
        EdgeTrigger byteLimiterSignal = new EdgeTrigger();
        EdgeTrigger frameLimiterSignal  = new EdgeTrigger();

        /// <summary>
        /// Start time of the current activation, read by the falling handler to report the
        /// duration. Because it is initialised at construction, a falling event with no rising
        /// event before it measures from object creation.
        /// </summary>
        DateTime byteLimiterStartTime = DateTime.Now;
        DateTime frameLimiterStartTime = DateTime.Now;
        /// <summary>
        /// Set on the cycle thread when a poll is queued and cleared by GetNetloadState when it
        /// finishes, so __Process never queues a new poll while one is still pending.
        /// </summary>
        bool running;

        /// <summary>
        /// The four log handlers are attached once here, so state changes written by the polling
        /// worker are reported without any later setup.
        /// </summary>
        public PBCL_SysNetloadLimiter_1()
        {
            byteLimiterSignal.Rising += ByteLimiterSignal_Rising;
            byteLimiterSignal.Falling += ByteLimiterSignal_Falling;
            frameLimiterSignal.Rising += FrameLimiterSignal_Rising;
            frameLimiterSignal.Falling += FrameLimiterSignal_Falling;
        }

        /// <inheritdoc />
        public override void __Process()
        {
            // Polling below depends on the enabled flags, which only a read in AsyncExecute sets.
            // Until a read reports at least one limiter enabled, no poll is queued.
            base.__Process();

            if( (udtNetloadlimiterInfo.xByteLimiterEnabled || udtNetloadlimiterInfo.xPacketLimitEnabled) 
                &&  (enExecutionMode == PBCL_enExecutionMode.Read || enExecutionMode == PBCL_enExecutionMode.ReadWrite) )
            {
                if (!running)
                {
                    running = true;
                    // The adapter number is cast to byte and boxed as the work item state;
                    // GetNetloadState unboxes it as byte, so the two casts must stay the same
                    // type.
                    ThreadPool.QueueUserWorkItem(GetNetloadState, (byte)uiAdapterNumber);
                }

                // do not update in error state
                if (IsErrorState) return;

                // Copies whatever the worker stored last, so these outputs lag the service by at
                // least one poll; in error state the previous values are kept.
                udtNetloadlimiterInfo.xByteLimiterActive = byteLimiterSignal.Value;
                udtNetloadlimiterInfo.xPacketLimiterActive = frameLimiterSignal.Value;
            }
        }

        /// <inheritdoc />
        protected override void AsyncExecute(object threadInfo)
        {
            ushort tByteLimit = 0;
            ushort tFrameLimit = 0;
            bool tByteLimiterEnable = false;
            bool tFrameLimiterEnable = false;

            // Adapter 0 and numbers above 255 are refused with additional code 1 before any
            // service call, which keeps the byte casts below within range.
            if (uiAdapterNumber == 0 || uiAdapterNumber > 255)
            {
                SetState(PBCL_enDiagPou.InvalidParameter, 1);
                return;
            }

            // write configured values
            if (enExecutionMode == PBCL_enExecutionMode.Write || enExecutionMode == PBCL_enExecutionMode.ReadWrite)
            {
                // In ReadWrite mode the write comes before the read, so the read returns the
                // settings just applied.
                SetNetloadConfig((byte)uiAdapterNumber, uiMaxBytes, uiMaxPackets);

                // do not update in error state
                if (IsErrorState) return;

                // reset everything
                udtNetloadlimiterInfo.uiByteLimit = 0;
                // After a write the enabled flags are cleared, which stops __Process polling. In
                // Write mode they stay cleared, and in ReadWrite mode the read below sets them
                // again.
                udtNetloadlimiterInfo.uiPacketLimit = 0;
                udtNetloadlimiterInfo.xByteLimiterEnabled = false;
                udtNetloadlimiterInfo.xPacketLimitEnabled = false;
            }

            if (enExecutionMode == PBCL_enExecutionMode.Read || enExecutionMode == PBCL_enExecutionMode.ReadWrite)
            {
                // On a non-zero service result all four values come back as zero or false, so the
                // outputs show no limiter.
                GetNetloadConfig((byte)uiAdapterNumber, out tByteLimit, out tFrameLimit, out tByteLimiterEnable, out tFrameLimiterEnable);

                // do not update in error state
                if (IsErrorState) return;

                udtNetloadlimiterInfo.uiByteLimit = tByteLimit;
                udtNetloadlimiterInfo.uiPacketLimit = tFrameLimit;

                udtNetloadlimiterInfo.xByteLimiterEnabled = tByteLimiterEnable;
                udtNetloadlimiterInfo.xPacketLimitEnabled = tFrameLimiterEnable;
            }

            // Reports completion after the requested steps; in Write mode SetNetloadConfig has
            // already called Done once on success.
            Done();
        }

        private void ByteLimiterSignal_Rising(object sender, EventArgs e)
        {
            // Records the activation time that ByteLimiterSignal_Falling subtracts; for example,
            // an activation 5 s before release logs 00:00:05.
            byteLimiterStartTime = DateTime.Now;
            Eclr.Log.Info("PBCL_SysNetloadLimiter: Bytelimiter of port {0} is active!", uiAdapterNumber);
        }

        private void ByteLimiterSignal_Falling(object sender, EventArgs e)
        {
            // Measured from the last recorded activation, or from construction if no rising event
            // has occurred.
            TimeSpan spanTime = (DateTime.Now - byteLimiterStartTime);
            Eclr.Log.Info("PBCL_SysNetloadLimiter: Bytelimiter of port {0} deactivated after {1}!", uiAdapterNumber, spanTime);
        }
                
        private void FrameLimiterSignal_Rising(object sender, EventArgs e)
        {
            // Same pattern as the byte limiter, using its own start time so the two durations are
            // independent.
            frameLimiterStartTime = DateTime.Now;
            Eclr.Log.Info("PBCL_SysNetloadLimiter: Framelimiter of port {0} is active!", uiAdapterNumber);
        }

        private void FrameLimiterSignal_Falling(object sender, EventArgs e)
        {
            TimeSpan spanTime = (DateTime.Now - frameLimiterStartTime);
            Eclr.Log.Info("PBCL_SysNetloadLimiter: Framelimiter of port {0} deactivated after {1}!", uiAdapterNumber, spanTime);
        }

        /// <summary>
        /// Runs on a thread-pool worker queued by __Process. It queries the limiter state and
        /// writes both active flags into the EdgeTriggers. Any exception sets diagnostic 0xC100
        /// with additional code 0x10. running is cleared in every path, including after an
        /// exception, so the next cycle can poll again.
        /// </summary>
        private void GetNetloadState(object threadinfo)
        {
            NetloadLimiterState state;

            try
            {
                byte networkInterface = (byte)threadinfo;

                // invoke service
                serviceResultValue = (int)RscServiceProvider.NetloadLimiterService.GetState(networkInterface, out state);

                if (serviceResultValue == 0)
                {
                    // check limiters
                    byteLimiterSignal.Value = state.ByteLimiterActive;
                    frameLimiterSignal.Value = state.PacketLimiterActive;
                }
                else
                {
                    // A non-zero result reports both limiters as inactive instead of keeping the
                    // last state.
                    byteLimiterSignal.Value = false;
                    frameLimiterSignal.Value = false;
                }
            }
            catch (NullReferenceException)
            {
                SetState(0xC100, 0x10);
            }
            catch (Exception)
            {
                SetState(0xC100, 0x10);
            }

            running = false;
        }

        /// <summary>
        /// Called only from AsyncExecute. The out values start at zero and false, so an early
        /// return after a NullReferenceException still leaves them defined.
        /// </summary>
        private void GetNetloadConfig(byte networkInterface, out ushort byteLimit, out ushort frameLimit, out bool byteLimiterEnable, out bool frameLimiterEnable)
        {
            byteLimit = 0;
            frameLimit = 0;
            byteLimiterEnable = false;
            frameLimiterEnable = false;

            NetloadLimiterSettings settings;

            // invoke service
            try
            {
                // Only NullReferenceException is caught here; it sets 0xC100/0x10 and returns with
                // the zeroed values.
                serviceResultValue = (int)RscServiceProvider.NetloadLimiterService.GetSettings(networkInterface, out settings);
            }
            catch (NullReferenceException)
            {
                SetState(0xC100, 0x10);
                return;
            }

            if (serviceResultValue == 0)
            {
                // return settings
                byteLimit = (ushort)(settings.ByteLimit);
                frameLimit = settings.PacketLimit;
                byteLimiterEnable = settings.ByteLimiterEnabled;
                frameLimiterEnable = settings.PacketLimiterEnabled;
            }
            else
            {
                byteLimit = 0;
                frameLimit = 0;
                byteLimiterEnable = false;
                frameLimiterEnable = false;
            }
        }

        /// <summary>
        /// Builds settings that enable at most one limiter. A non-zero byte limit wins: byteLimit
        /// 100 with frameLimit 50 enables only the byte limiter at 100, while byteLimit 0 with
        /// frameLimit 50 enables only the packet limiter. Both zero disables both limiters. The
        /// settings are written through SetSettings, and on success the method logs them and, in
        /// Write mode, calls Done.
        /// </summary>
        private void SetNetloadConfig(byte networkInterface, ushort byteLimit, ushort frameLimit)
        {
            try
            {
                if (networkInterface > 255)
                {
                    SetState(PBCL_enDiagPou.InvalidParameter, 0);
                    return;
                }

                // prepare settings
                NetloadLimiterSettings settings = new NetloadLimiterSettings(); ;

                if (byteLimit > 0)
                {
                    settings.ByteLimit = byteLimit;
                    settings.ByteLimiterEnabled = true;

                    settings.PacketLimit = 0;
                    settings.PacketLimiterEnabled = false;
                }
                else if (frameLimit > 0)
                {
                    settings.PacketLimit = frameLimit;
                    settings.PacketLimiterEnabled = true;

                    settings.ByteLimit = 0;
                    settings.ByteLimiterEnabled = false;
                }
                else
                {
                    Eclr.Log.Info("Disable");
                    // default
                    settings.PacketLimit = 0;
                    settings.PacketLimiterEnabled = false;
                    settings.ByteLimit = 0;
                    settings.ByteLimiterEnabled = false;
                }

                // invoke service
                serviceResultValue = (int)RscServiceProvider.NetloadLimiterService.SetSettings(networkInterface, settings);

                if (serviceResultValue == 0)
                {
                    Eclr.Log.Info("PBCL_SysNetloadLimiter: Set configuration of Port {0}, byte-limit={1}, frame-limit={2}",
                                networkInterface, settings.ByteLimit, settings.PacketLimit);

                    // this function block confirms itself
                    if (enExecutionMode == PBCL_enExecutionMode.Write) Done();
                }
                else
                {
                    // A non-zero service result sets xError directly, without setting a diagnostic
                    // code.
                    xError = true;
                }
            }
            catch (NullReferenceException)
            {
                // A NullReferenceException anywhere in the method sets 0xC100/0x10; other
                // exceptions are not caught here.
                SetState(0xC100, 0x10);
                return;
            }
        }

        /// <inheritdoc />
        protected override void Reset()
        {
            // After the base reset, clears every limit and flag in the output structure. Clearing
            // the enabled flags also stops __Process from polling until the next read.
            base.Reset();

            udtNetloadlimiterInfo.uiByteLimit = 0;
            udtNetloadlimiterInfo.uiPacketLimit = 0;
            udtNetloadlimiterInfo.xByteLimiterActive = false;
            udtNetloadlimiterInfo.xByteLimiterEnabled = false;
            udtNetloadlimiterInfo.xPacketLimitEnabled = false;
            udtNetloadlimiterInfo.xPacketLimiterActive = false;
        }
    }
}
