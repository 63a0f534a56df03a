/*
 * Parses the JSON text in anyJsonString on a thread-pool worker and writes the values into the
 * structure referenced by anyResult. The cycle method and the worker share the output fields and
 * the triggered and isRunning flags. A high xProcess queues one job. Results appear on a later
 * cycle once the worker sets xDone, or sets xError with a code: 512 for a JSON syntax error, the
 * exception's own code for coded exceptions, and 2304 (also logged) for anything else. A low
 * xProcess clears the outputs and rearms the block.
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

    public class IIoT_JSON_Parser_2
    {

        [Input()]
        public bool xProcess;

        [Input(), DataType("ANY")]
        public Any anyJsonString;

        [Output()]
        public bool xDone;
        [Output()]
        public bool xError;
        [Output(), DataType("WORD")]
        public UInt16 wErrorCode;
        [Output()]
        public IecString80 strErrorMessage;

        [InOut(), DataType("ANY")]
        public Any anyResult;

        /// <summary>
        /// Set when a job is queued and cleared only when __Process sees xProcess low, so a steady
        /// high input starts exactly one parse.
        /// </summary>
        private bool triggered;
        /// <summary>
        /// True from queueing until the worker's finally block, so a quick low-high toggle cannot
        /// start a second worker while the first is still writing anyResult.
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
            try
            {
                // Empty input is rejected before any parsing, with 258 passed to the exception as
                // its code.
                if (anyJsonString.nLength == 0)
                {
                    throw new EclrJsonException("The input parameter 'anyJsonString' is empty", 258);
                }

                String strJsonString = IecStringUtil.GetStringFromAny(ref anyJsonString);
                JSONObject jsonObj = new JSONObject(strJsonString);
                // The target structure is chosen by the caller through the InOut ANY, so the JSON
                // is mapped onto whatever type anyResult refers to.
                EclrJSON.WriteJsonObjectToAnyStruct(ref anyResult, ref jsonObj);

                xDone = true;
            }
            catch (JSONException jsonEx)
            {
                xError = true;
                wErrorCode = 512;

                strErrorMessage.s.Init(string.Format("Json syntax error"));
            }
            catch (CodeBasedException ex)
            {
                xError = true;
                wErrorCode = ex.ErrCode;

                strErrorMessage.s.Init(ex.Message);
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
                // triggered stays set while xProcess stays high, so parsing does not start again;
                // if xProcess went low meanwhile, the block is already rearmed and the outputs are cleared.
                if (triggered == false)
                {
                    xError = false;
                    wErrorCode = 0;
                    xDone = false;
                    strErrorMessage.s.Init("");
                }
                isRunning = false;
            }
        }


        /// <summary>
        /// Runs every cycle. Example: xProcess goes high, so a job is queued; it stays high, so
        /// nothing more happens; it goes low while the job runs, so the outputs are cleared and
        /// triggered drops, but isRunning blocks a restart until the worker finishes, and that
        /// worker's finally then clears its own results.
        /// </summary>
        [Execution()]
        public void __Process()
        {
            if (xProcess == false)
            {
                xError = false;
                wErrorCode = 0;
                xDone = false;

                triggered = false;

                // clear strings
                strErrorMessage.s.Init("");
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
