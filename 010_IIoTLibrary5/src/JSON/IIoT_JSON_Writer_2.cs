/*
 * Converts the structure referenced by anyStruct into JSON text, writes it into anyResult on a
 * thread-pool worker, and reports the written length in udSize. xValueAsString and xBoolAsNum are
 * passed unchanged to the conversion. It uses the same handshake as the parser: a high xProcess
 * queues one job guarded by the triggered and isRunning flags. The worker sets xDone, or sets
 * xError with the exception's code, or with 2304 plus a log entry for unexpected exceptions. A low
 * xProcess clears all outputs, including udSize, and rearms the block.
 */
using System;
using System.Threading;

using JSON;
using System.Iec61131Lib;

using Eclr;
using EclrHelper;
using EclrHelper.json;
using EclrHelper.any;

using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;
using Iec61131.Engineering.Prototypes.Methods;
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Diagnostics;


namespace JSON
{
    [FunctionBlock()]

    public class IIoT_JSON_Writer_2
    {

        [Input()]
        public bool xProcess = false;

        [Input(), DataType("ANY")]
        public Any anyStruct;

        [Input()]
        public bool xValueAsString = false;
        [Input()]
        public bool xBoolAsNum = false;

        [Output()]
        public bool xDone;
        [Output()]
        public bool xError;
        [Output(), DataType("WORD")]
        public UInt16 wErrorCode;
        [Output()]
        public IecString80 strErrorMessage;
        [Output()]
        public UInt32 udSize;

        [InOut(), DataType("ANY")]
        public Any anyResult;

        /// <summary>
        /// Marks that the current high phase of xProcess already started a job; only a low xProcess
        /// clears it.
        /// </summary>
        private bool triggered;
        /// <summary>
        /// Cleared only in the worker's finally block, so it keeps a second worker from running
        /// while the first is still writing anyResult or the outputs.
        /// </summary>
        private bool isRunning = false;

        // -FunctionBlock-Init--------------------------------

        [Initialization()]
        public void __Init()
        {
            strErrorMessage.ctor();
        }

        // -FunctionBlock-Main--------------------------------

        public void ThreadProc(Object stateInfo)
        {
            // Starts as null and is created by the conversion through its ref parameter.
            JSONObject jsonObj = null;
            // Filled through the ref parameter with the number of characters written into
            // anyResult, then reported as udSize.
            Int32 length = 0;
            try
            {
                if (anyStruct.nLength == 0)
                {
                    throw new EclrJsonException("The input parameter 'anyStruct' is empty", 258);
                }

                // The flags are read when the worker runs, so a change between queueing and
                // running still affects this conversion.
                EclrJSON.GetJsonObjectFromAnyStruct(ref anyStruct, ref jsonObj, xValueAsString, xBoolAsNum);
                IecStringUtil.WriteStringToAny(ref anyResult, jsonObj.ToString(), ref length);
                // The Int32 length is cast to the unsigned output, so the value is carried over as
                // a count.
                udSize = (UInt32)length;

                xDone = true;
            }
            catch (CodeBasedException ex)
            {
                xError = true;
                wErrorCode = ex.ErrCode;

                strErrorMessage.s.Init(ex.Message);
            }
            catch (JSONException jsonEx)
            {
                xError = true;
            }
            catch (Exception ex)
            {
                xError = true;
                wErrorCode = 2304;

                Eclr.Log.Error("JSON Function Exception : {0}", ex);
                strErrorMessage.s.Init(ex.Message);
            }
            finally
            {
                // triggered stays set while xProcess stays high, so only a low xProcess rearms the
                // block; if xProcess went low meanwhile, the block is already rearmed and the
                // outputs are cleared.
                if (triggered == false)
                {
                    // udSize is reset together with the flags, so a size from a result that has
                    // been cleared does not stay visible.
                    udSize = 0;
                    xDone = false;
                    xError = false;
                    wErrorCode = 0;
                    strErrorMessage.s.Init("");
                }
                isRunning = false;
            }
        }


        /// <summary>
        /// Runs every cycle. Example: xProcess goes high, so a job is queued; later cycles with
        /// xProcess still high only wait for xDone or xError. Dropping xProcess clears udSize and
        /// the status outputs at once, and the next rising edge can start only after the worker has
        /// reset isRunning.
        /// </summary>
        [Execution()]
        public void __Process()
        {
            if (xProcess == false)
            {
                udSize = 0;
                xDone = false;
                xError = false;
                wErrorCode = 0;
                // clear strings
                strErrorMessage.s.Init("");

                triggered = false;
            }
            else if (triggered == false && isRunning == false)
            {
                triggered = true;
                isRunning = true;
                ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadProc));
            }
        }
    }
}
