using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Methods;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;
using System.IO;
using System.Iec61131Lib;
using System.Runtime.CompilerServices;
using System.Threading;
using PLCnextBase.Commons.Types;

namespace PLCnextBase.Parametrization
{
    #region enum type definitions

#if false // PBCL_enParamBackupDiag_1 is built from PBCL_enParamBackupDiag_1.cs, which has every member its callers use
    [DataType("DWORD"), EnumTypeSerialization(Attributes = TypeSerializationAttributes.Extended)]
    public enum PBCL_enParamBackupDiag_1 : uint
    {
        Inactive        = 0,
        Active          = 1,
        Busy            = 2,
        ErrorLoadValue  = 63,
        ErrorUnkown     = 127,
    }
#endif

    #endregion


    #region struct type definitions

    #endregion


    #region function block definitions

    [FunctionBlock()]
    public unsafe class PBCL_ParamBackupMngt_1
    {
        #region input variables
        [Input, DataType("BOOL")]
        public bool xActivate;
        [Input, DataType("BOOL")]
        public bool xExecuteRecover;
        [Input, DataType("BOOL")]
        public bool xActivateBackupOnChange;
        [Input, DataType("PBCL_STR_500")]
        public PBCL_STR_500 strPath;
        #endregion

        #region output variables               
        [Output, DataType("BOOL")]
        public bool xActive;
        [Output, DataType("BOOL")]
        public bool xDoneRecover;
        [Output, DataType("BOOL")]
        public bool xDoneBackup;
        [Output, DataType("BOOL")]
        public bool xError;
        [Output, DataType("PBCL_enParamBackupDiag_1")]
        public PBCL_enParamBackupDiag_1 enStatus;
        #endregion

        #region in- and output variables
        #endregion

        private static string Path = "Backup.csv";

        private Thread Init;
        private bool reloadExecute;
        private bool reloadExecuteReq;

        private bool InitThreadIsRunning;

        private Thread ReloadBackup;
        private bool ReloadThreadIsRunning;

        private bool DoneBackupLo;

        [Initialization]
        public void __Init()
        {
            this.strPath.Init(); 
        }

        private static PBCL_ParamBackupMngt_1 instance = null;  // for future use

        public PBCL_ParamBackupMngt_1()
        {
            // for future use
            instance = this;
        }

        public static PBCL_ParamBackupMngt_1 GetInstance()
        {
            // for future use
            return instance;
        }

        [Execution()]
        public void __Process()
        {
            // activated
            if (xActivate & !this.xActive)
            {
                if (!InitThreadIsRunning)
                {
                    // Setup runs on its own thread so reading the path and setting the file do not
                    // stall the cycle; xActive turns true only when that thread sets it.
                    Init = new Thread(init);
                    Init.Priority = ThreadPriority.Lowest;
                    // Set before Start, as the reload flag below: the thread clears it when done,
                    // possibly before Start returns.
                    InitThreadIsRunning = true;
                    Init.Start();
                }
            }
            // deactivated
            else if (!xActivate)
            {
                // Deactivating returns early, so reload requests, pulse outputs and status are not
                // processed while inactive.
                this.xActive = false;
                this.enStatus = PBCL_enParamBackupDiag_1.Inactive;
                PBCL_ParamBackup_1.activateBackup = false;
                this.xError = false;
                return;
            }

            // reload
            if (xExecuteRecover & !reloadExecute & xActivate)
            {
                reloadExecuteReq = true;
            }
            reloadExecute = xExecuteRecover;

            // request for reload
            if (reloadExecuteReq & !PBCL_ParamBackup_1.ReloadThreadIsRunning & xActive)
            {
                if (!PBCL_ParamBackup_1.ReloadThreadIsRunning)
                {
                    ReloadBackup = new Thread(PBCL_ParamBackup_1.ReloadBackupThread);
                    ReloadBackup.Priority = ThreadPriority.Lowest;
                    // Set here by the caller before Start, not inside the thread, which clears it
                    // when done, possibly before Start returns. This block's own flag is set too,
                    // so a reload that ends within this cycle still reports xDoneRecover.
                    PBCL_ParamBackup_1.ReloadThreadIsRunning = true;
                    ReloadThreadIsRunning = true;
                    ReloadBackup.Start();
                }
                reloadExecuteReq = false;
            }

            if (this.xActive && this.xActivateBackupOnChange)
            {
                PBCL_ParamBackup_1.activateBackup = true;
            }
            else
            {
                PBCL_ParamBackup_1.activateBackup = false;
            }

            // xDoneRecover is a one-cycle pulse: it is cleared on the cycle after it was set.
            if (xDoneRecover)
            {
                xDoneRecover = false;
            }

            #region error
            // The error is taken once and cleared at its source; xError stays set until the block
            // is deactivated.
            if (PBCL_ParamBackup_1.ReloadThreadError)
            {
                PBCL_ParamBackup_1.ReloadThreadError = false;
                xError = true;
                enStatus = PBCL_enParamBackupDiag_1.ErrorLoadValue;
            }
            #endregion

            #region status

            if (PBCL_ParamBackup_1.ReloadThreadIsRunning)
            {
                this.enStatus = PBCL_enParamBackupDiag_1.Busy;
            }
            else if (ReloadThreadIsRunning & !PBCL_ParamBackup_1.ReloadThreadIsRunning)
            {
                // A recovery that ended in error keeps the error status and gives no done pulse.
                this.enStatus = xError ? PBCL_enParamBackupDiag_1.ErrorLoadValue : PBCL_enParamBackupDiag_1.Active;
                xDoneRecover = !xError;
            }
            ReloadThreadIsRunning = PBCL_ParamBackup_1.ReloadThreadIsRunning;
            #endregion

            // Clears xDoneBackup on the second cycle it is seen true, so the output stays high for
            // one full cycle.
            if (xDoneBackup & DoneBackupLo)
            { xDoneBackup = false; }
            DoneBackupLo = xDoneBackup;
        }

        unsafe void init()
        {
            PBCL_ParamBackupMngt_1.Path = new string((sbyte*)this.strPath.s.GetIecString());
            this.xActive = true;

            // An empty strPath falls back to a default file name.
            if (PBCL_ParamBackupMngt_1.Path != "")
            {
                PBCL_ParamBackup_1.SetFileName(PBCL_ParamBackupMngt_1.Path);
            }
            else
            {
                PBCL_ParamBackup_1.SetFileName("PBCL_ParamBackup_Backup.txt");
            }
            this.enStatus = PBCL_enParamBackupDiag_1.Active;

            // Cleared last, so a new setup thread cannot start before this one has set the file
            // and status.
            InitThreadIsRunning = false;
        }

       
    }

    #endregion
}
