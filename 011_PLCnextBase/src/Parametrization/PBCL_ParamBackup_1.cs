/*
 * Keeps a file backup of one PLC variable per block instance and can reload values from that file.
 * On its first cycle each instance registers an entry, keyed by the variable's symbol path, in the
 * static list arrData. On later cycles it compares the variable with its own snapshot, and while
 * activateBackup is set any change starts a background thread that rewrites the whole file as
 * "name=value" lines. A separate reload thread, started on a rising edge of ExecuteReadBackup,
 * parses that file into matching entries and sets NewValue. The owning instance then copies the
 * value into its variable on its next cycle. Both threads use the static Path, so SetFileName must
 * run first, and only instances that have already run a cycle have entries the reload can fill.
 */
namespace PLCnextBase.Parametrization
{
   using System;
   using System.Collections.Generic;
   using System.Iec61131Lib;
   using System.Threading;
   using Eclr;
   using Eclr.Pcos;
   using Iec61131.Engineering.Prototypes.Common;
   using Iec61131.Engineering.Prototypes.Methods;
   using Iec61131.Engineering.Prototypes.Types;
   using Iec61131.Engineering.Prototypes.Variables;
   using TypeCode = Eclr.TypeCode;

    // Each instance serves the one ANY variable bound to anyVar, and its instance fields hold that
    // variable's snapshot. The static fields are shared by every instance and by both background
    // threads.
    [FunctionBlock]
#pragma warning disable RCS1175 // Unused this parameter
#pragma warning disable RCS1163 // Unused parameter
    public class PBCL_ParamBackup_1
#pragma warning restore RCS1163 // Unused parameter
#pragma warning restore RCS1175 // Unused this parameter
    {
        /// <summary>
        /// Variable / File in to backup
        /// </summary>
       [DataType("ANY")]
        [InOut]
        public Any anyVar;

        /// <summary>
        /// Error Code
        /// </summary>
        [DataType("PBCL_enParamBackupDiag_1")]
        [Output]
        public PBCL_enParamBackupDiag_1 enDiag;

        /// <summary>
        /// Read again on every cycle from the ANY's runtime type handle; it picks the switch branch
        /// in __Process and is stored as the entry's typeCode on registration.
        /// </summary>
        private TypeCode eClrType;
        /// <summary>
        /// backup data is saved in here
        /// </summary>
        internal static List<PBCL_PbBackupData> arrData;
        /// <summary>
        /// This instance's own copy of its list entry. Because it is a struct, the list holds a
        /// separate copy, and each step that changes one assigns it to the other to keep them in
        /// step.
        /// </summary>
        internal PBCL_PbBackupData myDataSet;
        private Thread Backup;
        private Thread ReloadBackup;
        /// <summary>
        /// Static, so one write thread covers all instances. While it runs, ExecuteWriteBackup
        /// starts no further thread but sets WritePending, and the thread writes once more.
        /// </summary>
        internal static bool ThreadIsRunning = false;
        /// <summary>
        /// Set under WriteLock while a write thread runs. BackupThread reads and clears it under
        /// the same lock, and when it was set, starts one more write.
        /// </summary>
        internal static bool WritePending = false;
        /// <summary>
        /// Guards ThreadIsRunning and WritePending together, so the check-and-start in
        /// ExecuteWriteBackup cannot interleave with the check-and-clear at the end of
        /// BackupThread.
        /// </summary>
        private static readonly object WriteLock = new object();
        /// <summary>
        /// Set by ExecuteReadBackup before it starts the reload thread, and cleared by that thread
        /// when it finishes or cannot open the file; no lock is used for it.
        /// </summary>
        internal static bool ReloadThreadIsRunning = false;
        /// <summary>
        /// Set by the reload thread when a value fails to parse. ExecuteReadBackup reports it once
        /// as ErrorLoadValue and then clears it.
        /// </summary>
        internal static bool ReloadThreadError = false;
        /// <summary>
        /// Text of the most recent reload parse failure, handed out by GetErrorMessage; it stays
        /// null until the first failure and is not cleared with the flag.
        /// </summary>
        internal static string ReloadThreadErrorMessage;
        /// <summary>
        /// One static switch for all instances. While it is false, __Process still applies reloaded
        /// values but never compares the variable or writes the file.
        /// </summary>
        internal static bool activateBackup = false; // is fb instance is using autostore
        /// <summary>
        /// IecString80 is a struct. The constructor assigns it and sets its capacity, so the
        /// symbol name fits into it when the first cycle takes its address.
        /// </summary>
        internal IecString80 InstancePath;// this is a struct, need to init in constructor, unless you want cils to crash
        /// <summary>
        /// False until the first cycle has looked up the symbol and added this instance's entry to
        /// arrData.
        /// </summary>
        private bool init = false;
        /// <summary>
        /// The xExecute value from the previous ExecuteReadBackup call, so a reload starts only on
        /// a false-to-true edge.
        /// </summary>
        private bool reloadExecute = false;
        /// <summary>
        /// Index of this instance's entry in arrData; it stays -1 until the first cycle registers
        /// the entry.
        /// </summary>
        internal int myPos = -1;
        /// <summary>
        /// Used only for STRING variables: a buffer of nLength bytes that is also the array stored
        /// in varValue, so writing into it changes the snapshot directly.
        /// </summary>
        private byte[]? myByteArr;
        /// <summary>
        /// File read and written by both background threads; it stays empty until SetFileName is
        /// called.
        /// </summary>
        internal static string Path = "";
        /// <summary>
        /// Managed copy of the symbol text, used as ObjectName and so as the key in the file.
        /// </summary>
        private string instancePath = "";
		/// <summary>
		/// One backup record; the file line for it is ObjectName followed by '=' and the value.
		/// </summary>
		internal struct PBCL_PbBackupData
      {
         /// <summary>
         /// A boxed value of the type given by typeCode, or a byte[] for strings. Null means no
         /// snapshot has been taken yet; the write thread skips such entries and __Process tries to
         /// create the snapshot again.
         /// </summary>
         public object? varValue;
         public bool isUsed;
         public string? ObjectName; // will save instance part
         public TypeCode typeCode; // tyepcode
         /// <summary>
         /// Set by the reload thread when it stores a parsed file value; cleared once the owning
         /// instance has copied that value into its variable.
         /// </summary>
         public bool NewValue;
      };



      public PBCL_ParamBackup_1()
      {
         InstancePath = new IecString80();
         InstancePath.ctor();
      }

        /// <summary>
        /// Does nothing; all setup happens on the first __Process call, once anyVar is bound.
        /// </summary>
        [Initialization]
        public void __Init()
        {

        }
        /// <summary>
        /// Runs once per cycle. On the first call it registers the entry. On every call it takes a
        /// snapshot if there is none, applies a pending reloaded value, and, while activateBackup
        /// is set, compares the variable with the snapshot and starts or queues a file write on a
        /// change. Types other than the listed scalars and STRING do nothing and leave enDiag
        /// unchanged.
        /// </summary>
        [Execution]
        public unsafe void __Process()
        {
            // Read before the init block so that registration and the switch below use the same
            // type code.
            this.eClrType = (TypeCode)Eclr.TypeInfo.GetType(this.anyVar.pRuntimeTypeHandle);// get type from any poitner
            if (this.init == false)
            {
                // Set first, so that registration runs only once even if the symbol lookup below
                // gives no name.
                this.init = true;// only init pointer onec
                // Pins the InstancePath struct so the address of its string field can be passed as
                // an IecStringHead pointer.
                fixed (IecStringEx* ps_str = &this.InstancePath.s)
                {
                    // With no value pointer the lookup is skipped, but the entry is still
                    // registered with whatever InstancePath holds.
                    if (anyVar.pValue != null)
                    {
                        PcosDomain.PddGetSym(anyVar.pValue, anyVar.pRuntimeTypeHandle, (IecStringHead*)ps_str);
                    }
                }
                // new string(sbyte*) reads the buffer up to its terminating zero byte.
                this.instancePath = new string((sbyte*)this.InstancePath.s.GetIecString());
                // The reload thread fills only entries marked as used.
                this.myDataSet.isUsed = true; // is used with item
                this.myDataSet.ObjectName = this.instancePath;
                this.myDataSet.typeCode = this.eClrType;
                Log.Info(this.myDataSet.ObjectName);
                // The first instance to run creates the shared list, and all later instances
                // append to it.
                if (arrData == null)
                {
                    arrData = new List<PBCL_PbBackupData>();
                }
                // Add stores a copy of the struct; the index is then found by value.
                arrData.Add(this.myDataSet);
                // LastIndexOf compares struct fields and returns the last equal entry, which is
                // the one just added; with three entries already present, myPos becomes 3.
                this.myPos = arrData.LastIndexOf(this.myDataSet);
            }
            // All scalar types share one path that works through boxed values; STRING uses a raw
            // byte copy of nLength bytes.
            switch (this.eClrType)
            {
                case TypeCode.Boolean:
                case TypeCode.UInt8:
                case TypeCode.Int8:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                    // The first snapshot is taken once. If the value pointer is null it stays
                    // null, enDiag shows the error, and the attempt repeats on the next cycle.
                    if (this.myDataSet.varValue == null)
                    {
                        if (this.CreateLocalDataSet(this.anyVar, myPos, ref this.myDataSet, eClrType))
                        {
                            this.enDiag = PBCL_enParamBackupDiag_1.Active;
                        }
                        else
                        {
                            //// couldt not create copy // build fault on error
                            this.enDiag = PBCL_enParamBackupDiag_1.ErrorCreateLocalDataSet;
                        }
                    }
                   
                    // NewValue is read from the list entry, because the reload thread sets it
                    // there and not in myDataSet.
                    if (arrData[myPos].NewValue && this.myDataSet.varValue != null)
                    {
                        // Writes the reloaded value into the variable and takes the entry as the
                        // new snapshot, so the compare below finds no change and no write follows
                        // from the reload itself.
                        this.CopyBackupToVariable(this.anyVar, this.myPos, ref this.myDataSet,eClrType);
                    }
                    // Without autostore the block only applies reloads; changes are not tracked.
                    if (activateBackup == false)
                    {
                        break;
                    }
                    // Returns true only when the variable differs from the snapshot, and then it
                    // has already stored the new value in both copies.
                    if (this.CopyDataToBackup(this.anyVar, this.myPos, ref this.myDataSet, eClrType))
                    {
                        this.ExecuteWriteBackup(true);
                    }
                    break;
                case TypeCode.String:
                    
                    // First cycle for a string: the variable's bytes, nLength of them, are copied
                    // raw into a new array that becomes the snapshot.
                    if (this.myDataSet.varValue == null)
                    {
                        myByteArr = new byte[this.anyVar.nLength];// cresate new array with size if variable
                        // Needs a bound value and a valid index; otherwise no array is stored, and
                        // the error is reported again on each cycle.
                        if(this.anyVar.pValue != null && arrData.Count  > myPos)
                        {
                            // copy value from Any to byte[] to backup
                            byte* pnt = (byte*)(this.anyVar.pValue);
                            for (int i = 0; i < this.anyVar.nLength; i++)// copy value from Any to Internatl var
                            {

                                this.myByteArr[i] = *pnt; // store last value
                                pnt++;
                            }
                            // Stores the array reference, so myByteArr and varValue remain the
                            // same object afterwards.
                            this.myDataSet.varValue = this.myByteArr;
                            arrData[myPos] = this.myDataSet;
                            this.enDiag = PBCL_enParamBackupDiag_1.Active;
                        }
                        else
                        {
                            //// couldt not create copy // build fault on error
                            this.enDiag = PBCL_enParamBackupDiag_1.ErrorCreateLocalDataSet;
                        }
                    }
                    // The reload thread has replaced varValue in the list with a new array parsed
                    // from hex text.
                    if (arrData[myPos].NewValue && this.myDataSet.varValue != null)
                    {
                        // copy value from Any to byte[] to backup
                        byte* pnt = (byte*)(this.anyVar.pValue);
                        // Takes the entry from the list once, because the reload thread replaced
                        // varValue with a new array.
                        PBCL_PbBackupData reloaded = arrData[this.myPos];
                        // If the reloaded byte count differs from the variable length, nothing is
                        // copied: the entry goes back to this instance's own snapshot, which
                        // clears NewValue.
                        if(((byte[])reloaded.varValue).Length != this.anyVar.nLength)
                        {
                            // The reloaded array is dropped, and the variable keeps its current
                            // bytes.
                            arrData[this.myPos] = this.myDataSet;
                            break;
                        }
                        // The reloaded array becomes both the snapshot and myByteArr, then its
                        // bytes are written into the variable.
                        this.myDataSet = reloaded;
                        this.myByteArr = (byte[])this.myDataSet.varValue;
                        for (int i = 0; i < this.anyVar.nLength; i++)// copy value from Any to Internatl var
                        {

                            *pnt = this.myByteArr[i] ; // poitner out of range crashes plc!
                            pnt++;
                        }
                        // Cleared in both copies so the value is applied only once.
                        this.myDataSet.NewValue = false;
                        arrData[this.myPos] = this.myDataSet;
                    }
                    // Without autostore no comparison or write takes place for strings either.
                    if (activateBackup == false)
                    {
                        break;
                    }
                   // Write chagned value to Backu
                    if((this.myDataSet.varValue != null )
                        && (this.anyVar.pValue != null && arrData.Count  > myPos))
                    {
                      // Compares byte by byte and stops at the first difference. For example, with
                      // the snapshot holding bytes 0x41 0x42 and the variable holding 0x41 0x43,
                      // it stops at index 1, copies all bytes from the start again, and requests a
                      // write.
                      byte* pntr = (byte*)(this.anyVar.pValue);
                        for (int i = 0; i < this.anyVar.nLength; i++)// copy value from Any to Internatl var
                        {
                            if (this.myByteArr[i] != *pntr)
                            {
                                // Starts the copy again from the first byte, because the bytes
                                // before the difference were only compared, not copied.
                                pntr = (byte*)(this.anyVar.pValue);
                                for (int j = 0; j < this.anyVar.nLength; j++)// copy value from Any to Internatl var
                                {

                                    this.myByteArr[j] = *pntr; // store last value
                                    pntr++;
                                }
                                this.myDataSet.varValue = this.myByteArr;
                                arrData[this.myPos] = this.myDataSet;
                                //// start write backup
                                this.ExecuteWriteBackup(true);
                                // Leaves the byte loop once the write has been requested; the
                                // switch then ends at the break below.
                                break;
                            }
                            pntr++;
                        }
                        
                    }
                    break;
                // Unsupported types are neither snapshotted nor written, and enDiag keeps its
                // previous value.
                default:
                    break;
            }
        }




        // wrapper for exec write backup
        internal PBCL_enParamBackupDiag_1 ExecuteWriteBackup(bool xExecute)
        {
            //// write data into file
            lock (WriteLock)
            {
                // A false xExecute starts nothing and only reports the status.
                if (xExecute && ThreadIsRunning)
                {
                    // The running write may have passed this change: it writes again when done.
                    WritePending = true;
                }
                else if (xExecute)
                {
                    // Set before Start, so another instance in the same cycle starts no second writer.
                    ThreadIsRunning = true;
                    // The handle is kept on this instance, but the thread writes the entries of
                    // all instances.
                    this.Backup = new Thread(new ThreadStart(BackupThread));
                    // Lowest priority, so the file write competes as little as possible with other
                    // threads.
                    this.Backup.Priority = ThreadPriority.Lowest;
                    this.Backup.Start();
                }
            }
            // Read outside the lock. It reports Busy while any write from any instance is running
            // or chained to run again.
            if (ThreadIsRunning == true)
            {
                return PBCL_enParamBackupDiag_1.Busy;
            }
            return PBCL_enParamBackupDiag_1.Active;
        }
        /// <summary>
        /// Static, so one file serves all instances and both threads. A running thread keeps the
        /// path it has already opened, and the value always returns true.
        /// </summary>
        public static bool SetFileName(string FileName)
        {

            Path = FileName;
            return true;
        }

        /// <summary>
        /// Rewrites the whole file from a copy of the list, one "name=value" line per used entry
        /// that has a value. Integers are written as decimal, floats in "E" format with the
        /// invariant culture, and strings as hex bytes.
        /// </summary>
        internal static void BackupThread()
        {
            // Already set under the lock by the starter; a chained run starts with it still true.
            ThreadIsRunning = true;
            string str_2;
            str_2 = "";
            System.IO.StreamWriter sw;
            try
            {
                // open streamwriter at the beginig
                sw = new System.IO.StreamWriter(Path, false);
            }
            catch (System.Exception ex)
            {
                // A file that cannot be created, e.g. in a missing folder, ends this write with an
                // error logged; the next change starts a new one.
                ErrorLog.SetError("Open backup file error: " + ex.Message);
                // Cleared so that the next change can start a new write thread.
                ThreadIsRunning = false;
                return;
            }
            // write data to files, from a copy, since the cycles change the list meanwhile
            foreach (PBCL_PbBackupData d in arrData.ToArray())
            {
                // An entry whose instance has no bound variable holds no value yet and is skipped.
                if (d.isUsed == true && d.varValue != null)
                {// starts writing with objectname
                    // Each line starts with the key that the reload thread matches against
                    // ObjectName followed by '='.
                    str_2 += d.ObjectName + "=";
                    TypeCode type = d.typeCode;
                    // put value tio string
                    switch (type)
                    {
                        // bool.ToString gives "True" or "False", which bool.Parse accepts on
                        // reload.
                        case TypeCode.Boolean:
                            str_2 += ((bool)d.varValue).ToString();
                            break;
                        case TypeCode.UInt8:
                            str_2 += ((byte)d.varValue).ToString();
                            break;
                        case TypeCode.Int8:
                            str_2 += ((sbyte)d.varValue).ToString();
                            break;
                        case TypeCode.Int16:
                            str_2 += ((Int16)d.varValue).ToString("G");
                            break;
                        case TypeCode.Int32:
                            str_2 += ((Int32)d.varValue).ToString("G");
                            break;
                        case TypeCode.Int64:
                            str_2 += ((Int64)d.varValue).ToString("G");
                            break;
                        case TypeCode.UInt16:
                            str_2 += ((UInt16)d.varValue).ToString("G");
                            break;
                        case TypeCode.UInt32:
                            str_2 += ((UInt32)d.varValue).ToString("G");
                            break;
                        case TypeCode.UInt64:
                            str_2 += ((UInt64)d.varValue).ToString("G");
                            break;
                        case TypeCode.Single:
                            // The "E" format keeps six decimals in the mantissa and at least three
                            // exponent digits; for example 2.5 becomes "2.500000E+000". The reload
                            // parses it with NumberStyles.Any and the invariant culture.
                            str_2 += ((Single)d.varValue).ToString("E", System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case TypeCode.Double:
                            str_2 += ((Double)d.varValue).ToString("E", System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        // The prefix is written straight away, then each byte as hex, and str_2 is
                        // emptied so that WriteLine below adds only the line end. For example,
                        // bytes 65 and 66 give "4142".
                        case TypeCode.String:
                            sw.Write(str_2);
                            foreach (byte byteVal in (Byte[])d.varValue)
                            {
                                try
                                {
                                    // "X2" gives exactly two uppercase hex digits per byte; for
                                    // example 10 becomes "0A". The reload reads the value back in
                                    // pairs.
                                    sw.Write(byteVal.ToString("X2"));// X2 means 2 bytes HEX values  
                                }
                                catch (System.Exception bex)
                                {
                                    ErrorLog.SetError("Concat string error:" + bex.Message);
                                }

                            }
                            str_2 = "";
                            break;
                        // Any other type code leaves a line with the name and '=' but no value.
                        default:
                            break;
                    }
                    try
                    {// write line
                        // Each entry ends up on its own line, and a failure here is logged and the
                        // loop goes on.
                        sw.WriteLine(str_2);
                    }
                    catch (System.Exception ex)
                    {
                        ErrorLog.SetError("Write line to file error: " + ex.Message);
                    }
                    str_2 = "";

                }
            }
            // Closing flushes the buffered text to the file.
            sw.Close();//close stream
            sw.Dispose();
            bool again;
            // Reads and clears the pending flag under the lock. ThreadIsRunning stays true when
            // another run follows, so no starter can add a second writer in between.
            lock (WriteLock)
            {
                again = WritePending;
                WritePending = false;
                ThreadIsRunning = again;
            }
            // Set after every finished run, including one that is followed by another chained
            // write.
            PBCL_ParamBackupMngt_1.GetInstance().xDoneBackup = true;
            // Only one extra write is made, however many changes arrived during this run, and it
            // reads the list as it is at that moment.
            if (again)
            {
                // A change came in while this write ran: write the file once more.
                Thread next = new Thread(new ThreadStart(BackupThread));
                next.Priority = ThreadPriority.Lowest;
                next.Start();
            }
        }

        /// <summary>
        /// Starts the reload thread only on a rising edge of xExecute and only when no reload is
        /// running. It then reports ErrorLoadValue once after a parse failure, Busy while the
        /// reload runs, and Active otherwise.
        /// </summary>
        internal PBCL_enParamBackupDiag_1 ExecuteReadBackup(bool xExecute)
        {
            // reload data from file
            if (xExecute == true && this.reloadExecute == false && ReloadThreadIsRunning == false)
            {
                // Set before Start: the thread clears it when done, possibly before Start returns.
                ReloadThreadIsRunning = true;
                this.ReloadBackup = new Thread(new ThreadStart(ReloadBackupThread));
                this.ReloadBackup.Priority = ThreadPriority.Lowest;
                this.ReloadBackup.Start();
            }
            // Stored on every call, so holding xExecute true does not start the reload again.
            this.reloadExecute = xExecute;
            // A pending error is reported before Busy and is cleared on reading, so one call sees
            // it.
            if (ReloadThreadError == true)
            {
                ReloadThreadError = false;
                return PBCL_enParamBackupDiag_1.ErrorLoadValue;
            }
            if (ReloadThreadIsRunning == true)
            {
                return PBCL_enParamBackupDiag_1.Busy;
            }
            return PBCL_enParamBackupDiag_1.Active;
        }
        /// <summary>
        /// Reads the file into memory, then for each used entry takes the first line that starts
        /// with its name and '='. It parses the value according to the entry's own typeCode and, on
        /// success, replaces the entry with NewValue set.
        /// </summary>
        internal static void ReloadBackupThread()
        {

            System.IO.StreamReader sr;
            try
            {
                // If the file cannot be opened, for example because none exists yet, the thread
                // ends without setting an error.
                sr = new System.IO.StreamReader(Path);// open stream
            }
            catch (System.Exception)
            {
                // no backup file avaialable stop thread
                ReloadThreadIsRunning = false;
                return;
            }
          // One record is reused for every match. NewValue is reset before each parse, so a value
          // left over from an earlier line is never stored.
          PBCL_PbBackupData bufData = new PBCL_PbBackupData();// create backup data object
            List<string> myStringArr = new List<string>();
            // Copy backup file into memory
            while (!sr.EndOfStream)
            {
                // The whole file is read first, so it is closed before any entries are matched.
                myStringArr.Add(sr.ReadLine()!);
            }
            sr.Close();// close stream
            sr.Dispose();
            //// arrData contains all data sets; it is null while no backup block has run
            // serach saved variable instance in data file, and match on instance
            // reload back up
            for (int i = 0; arrData != null && i < arrData.Count; i++)
            {
                // Only registered entries are filled; lines for names that no entry has are
                // ignored.
                if (arrData[i].isUsed)
                {
                    // Lines are scanned in file order, and the breaks below stop at the first line
                    // that matches.
                    foreach (string str in myStringArr)
                    {
                        // Includes '=' so that a name matches only itself; "Main.x" matches
                        // "Main.x=5" but not "Main.xy=5".
                        if (str.StartsWith(arrData[i].ObjectName + "="))
                        {
                            // A matching line that starts with '/' or ';' ends the search for this
                            // entry without storing anything.
                            if (str.StartsWith("/") || str.StartsWith(";"))
                            {// comments for data backup file just ignore and go on
                                break;
                            }
                            // split string into varibale and input values
                            string[] bufSTrings = str.Split('=');
                            // Split cuts at every '=', and only the text after the first one, up
                            // to any second one, is used; "a=1=2" gives "1".
                            if (bufSTrings.Length < 2)
                            {
                                Log.Error("PBCL_ParamBackupMngt Invalid data set: " + str + " data-set should look like 'variable name=value'");
                                break;
                            }
                            bufData.ObjectName = bufSTrings[0];
                            bufData.NewValue = false;
                            // The type comes from the registered entry, not from the file, so a
                            // line is parsed as the variable's current type.
                            TypeCode type = arrData[i].typeCode;
                            switch (type)
                            {
                                // bool.Parse accepts "True" or "False" in any letter case.
                                case TypeCode.Boolean:// convert bool
                                    try
                                    {
                                        // Bad text throws, so the entry is not stored and the
                                        // error is reported.
                                        bool res = bool.Parse(bufSTrings[1]);
                                        bufData.varValue = res;
                                        bufData.NewValue = true;
                                    }
                                    catch (System.Exception)
                                    {
                                        ReloadThreadError = true;
                                        ReloadThreadErrorMessage = "Error reload data to: " + bufSTrings[1];
                                        Log.Error("PBCL_ParamBackupMngt Error reload beck up:" + bufSTrings[1]);
                                    }
                                    break;
                                case TypeCode.UInt8:
                                    try
                                    {
                                        byte res = byte.Parse(bufSTrings[1]);
                                        bufData.varValue = res;
                                        bufData.NewValue = true;
                                    }
                                    catch (System.Exception)
                                    {
                                        ReloadThreadError = true;
                                        ReloadThreadErrorMessage = "Error reload data to: " + bufSTrings[1];
                                        Log.Error("PBCL_ParamBackupMngt Error reload beck up:" + bufSTrings[1]);
                                    }
                                    break;
                                case TypeCode.Int8:
                                    try
                                    {
                                        sbyte res = sbyte.Parse(bufSTrings[1]);
                                        bufData.varValue = res;
                                        bufData.NewValue = true;
                                    }
                                    catch (System.Exception)
                                    {
                                        ReloadThreadError = true;
                                        ReloadThreadErrorMessage = "Error reload data to: " + bufSTrings[1];
                                        Log.Error("PBCL_ParamBackupMngt Error reload beck up:" + bufSTrings[1]);
                                    }
                                    break;
                                case TypeCode.Int16:
                                    try
                                    {
                                        Int16 res = Int16.Parse(bufSTrings[1]);
                                        bufData.varValue = res;
                                        bufData.NewValue = true;
                                    }
                                    catch (System.Exception)
                                    {
                                        ReloadThreadError = true;
                                        ReloadThreadErrorMessage = "Error reload data to: " + bufSTrings[1];
                                        Log.Error("PBCL_ParamBackupMngt Error reload beck up:" + bufSTrings[1]);
                                    }
                                    break;
                                case TypeCode.Int32:
                                    try
                                    {
                                        Int32 res = Int32.Parse(bufSTrings[1]);
                                        bufData.varValue = res;
                                        bufData.NewValue = true;
                                    }
                                    catch (System.Exception)
                                    {
                                        ReloadThreadError = true;
                                        ReloadThreadErrorMessage = "Error reload data to: " + bufSTrings[1];
                                        Log.Error("PBCL_ParamBackupMngt Error reload beck up:" + bufSTrings[1]);
                                    }
                                    break;
                                case TypeCode.Int64:
                                    try
                                    {
                                        Int64 res = Int64.Parse(bufSTrings[1]);
                                        bufData.varValue = res;
                                        bufData.NewValue = true;
                                    }
                                    catch (System.Exception)
                                    {
                                        ReloadThreadError = true;
                                        ReloadThreadErrorMessage = "Error reload data to: " + bufSTrings[1];
                                        Log.Error("PBCL_ParamBackupMngt Error reload beck up:" + bufSTrings[1]);
                                    }
                                    break;
                                case TypeCode.UInt16:
                                    try
                                    {
                                        UInt16 res = UInt16.Parse(bufSTrings[1]);
                                        bufData.varValue = res;
                                        bufData.NewValue = true;
                                    }
                                    catch (System.Exception)
                                    {
                                        ReloadThreadError = true;
                                        ReloadThreadErrorMessage = "Error reload data to: " + bufSTrings[1];
                                        Log.Error("PBCL_ParamBackupMngt Error reload beck up:" + bufSTrings[1]);
                                    }
                                    break;
                                case TypeCode.UInt32:
                                    try
                                    {
                                        UInt32 res = UInt32.Parse(bufSTrings[1]);
                                        bufData.varValue = res;
                                        bufData.NewValue = true;
                                    }
                                    catch (System.Exception)
                                    {
                                        ReloadThreadError = true;
                                        ReloadThreadErrorMessage = "Error reload data to: " + bufSTrings[1];
                                        Log.Error("PBCL_ParamBackupMngt Error reload beck up:" + bufSTrings[1]);
                                    }
                                    break;
                                case TypeCode.UInt64:
                                    try
                                    {
                                        UInt64 res = UInt64.Parse(bufSTrings[1]);
                                        bufData.varValue = res;
                                        bufData.NewValue = true;
                                    }
                                    catch (System.Exception)
                                    {
                                        ReloadThreadError = true;
                                        ReloadThreadErrorMessage = "Error reload data to: " + bufSTrings[1];
                                        Log.Error("PBCL_ParamBackupMngt Error reload beck up:" + bufSTrings[1]);
                                    }
                                    break;
                                case TypeCode.Single:
                                    try
                                    {
                                        // NumberStyles.Any with the invariant culture accepts the
                                        // exponent form written by BackupThread.
                                        Single res = Single.Parse(bufSTrings[1], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
                                        bufData.varValue = res;
                                        bufData.NewValue = true;
                                    }
                                    catch (System.Exception)
                                    {
                                        ReloadThreadError = true;
                                        ReloadThreadErrorMessage = "Error reload data to: " + bufSTrings[1];
                                        Log.Error("PBCL_ParamBackupMngt Error reload beck up:" + bufSTrings[1]);
                                    }

                                    break;
                                case TypeCode.Double:

                                    try
                                    {
                                        Double res = Double.Parse(bufSTrings[1], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
                                        bufData.varValue = res;
                                        bufData.NewValue = true;
                                    }
                                    catch (System.Exception)
                                    {
                                        ReloadThreadError = true;
                                        ReloadThreadErrorMessage = "Error reload data to: " + bufSTrings[1];
                                        Log.Error("PBCL_ParamBackupMngt Error reload beck up:" + bufSTrings[1]);
                                    }
                                    break;
                                case TypeCode.String:
                                    // strings are stored as hex coded byte arrays
                                    byte[] myByteArray = new byte[bufSTrings[1].Length / 2];
                                    // A local offset into the hex text, separate from the instance
                                    // field of the same name.
                                    int myPos = 0;
                                    // Two hex digits make one byte, and an odd trailing digit is
                                    // ignored; "41424" gives two bytes.
                                    for (int j = 0; j < myByteArray.Length; j++)
                                    {
                                        // hex stings are made of 2 bytes
                                        string myBufStr = bufSTrings[1].Substring(myPos, 2);
                                        myPos += 2;
                                        try
                                        {
                                            byte bufByte = Byte.Parse(myBufStr, System.Globalization.NumberStyles.HexNumber);
                                            myByteArray[j] = bufByte;
                                        }
                                        catch (System.Exception)
                                        {
                                            // A pair that fails to parse leaves that byte as 0,
                                            // the remaining pairs go on, and the array is still
                                            // stored.
                                            ReloadThreadError = true;
                                            ReloadThreadErrorMessage = "Error reload data to: " + bufSTrings[1];
                                            Log.Error("PBCL_ParamBackupMngt Error reload beck up:" + bufSTrings[1]);
                                        }

                                    }
                                    bufData.varValue = myByteArray;
                                    bufData.NewValue = true;
                                    break;
                                default:
                                    // Types with no parse branch are never stored, so the variable
                                    // keeps its value.
                                    bufData.NewValue = false;
                                    Log.Info("Invlid data type:" + bufSTrings[1]);
                                    break;// wrong data type
                            }
                            // store data only if it correct and valid
                            if (bufData.NewValue == false)
                            {
                                // Leaves the line loop, so later lines with the same name are not
                                // tried.
                                break;
                            }
                            bufData.isUsed = true;
                            bufData.typeCode = arrData[i].typeCode;
                            // Replaces the whole entry, including varValue, and the owning
                            // instance applies it on its next cycle through NewValue.
                            arrData[i] = bufData;
                            break;// next item
                        }
                    }
                }
            }
            // Cleared without a lock; from the next call on, ExecuteReadBackup stops reporting
            // Busy.
            ReloadThreadIsRunning = false;
        }
        #region "Hepler functions"
        // Get varibale from passed any and store it into data set
        internal unsafe bool CreateLocalDataSet(Any data, int myPos, ref PBCL_PbBackupData myDataSet, TypeCode typeCode)
        {
            // check local variable
            if (data.pValue != null && arrData.Count > myPos)
            {
                // Reads the variable through a pointer of the type's size and boxes the result as
                // the first snapshot.
                switch (typeCode)
                {
                    case TypeCode.Boolean:
#pragma warning disable RCS1036 // Remove redundant empty line.

                        // The BOOL is read as a byte, and any nonzero byte counts as true.
                        myDataSet.varValue = *(byte*)(data.pValue) != 0;
#pragma warning restore RCS1036 // Remove redundant empty line.
                        break;
                    case TypeCode.UInt8:
                        myDataSet.varValue = *(byte*)(data.pValue);
                        break;
                    case TypeCode.Int8:
                        myDataSet.varValue = *(sbyte*)(data.pValue);
                        break;
                    case TypeCode.Int16:
                        myDataSet.varValue = *(Int16*)(data.pValue);
                        break;
                    case TypeCode.Int32:
                        myDataSet.varValue = *(Int32*)(data.pValue);
                        break;
                    case TypeCode.Int64:
                        myDataSet.varValue = *(Int64*)(data.pValue);
                        break;
                    case TypeCode.UInt16:
                        myDataSet.varValue = *(UInt16*)(data.pValue);
                        break;
                    case TypeCode.UInt32:
                        myDataSet.varValue = *(UInt32*)(data.pValue);
                        break;
                    case TypeCode.UInt64:
                        myDataSet.varValue = *(UInt64*)(data.pValue);
                        break;
                    case TypeCode.Single:
                        myDataSet.varValue = *(Single*)(data.pValue);
                        break;
                    case TypeCode.Double:
                        myDataSet.varValue = *(Double*)(data.pValue);
                        break;
                    default:
                        Log.Error("ParamBackup: Data type not supported. " + myDataSet.ObjectName + " " + myDataSet.typeCode.ToString());
                        return false;
                }
                // Writes the snapshot back into the list so that the write thread sees it.
                arrData[myPos] = myDataSet;
                return true;
            }
            // Reached when the value pointer is null or myPos is outside the list.
            Log.Error("ParamBackup: Invalid value or data pos");
            return false;
        }
        // opy data from back up to variable
        internal unsafe bool CopyBackupToVariable(Any obj, int myPos, ref PBCL_PbBackupData myDataSet,
                            TypeCode typeCode)
        {
            // On false nothing is written and NewValue stays set, so the copy is tried again on
            // the next cycle.
            if (obj.pValue != null)
            {
                if (arrData.Count > myPos)
                {
                    switch (typeCode)
                    {
                        case TypeCode.Boolean:
                            *(bool*)(obj.pValue) = (bool)arrData[myPos].varValue!;
                            break;
                        case TypeCode.UInt8:
                            *(byte*)(obj.pValue) = (byte)arrData[myPos].varValue!;
                            break;
                        case TypeCode.Int8:
                            *(sbyte*)(obj.pValue) = (sbyte)arrData[myPos].varValue!;
                            break;
                        case TypeCode.Int16:
                            *(Int16*)(obj.pValue) = (Int16)arrData[myPos].varValue!;
                            break;
                        case TypeCode.Int32:
                            *(Int32*)(obj.pValue) = (Int32)arrData[myPos].varValue!;
                            break;
                        case TypeCode.Int64:
                            *(Int64*)(obj.pValue) = (Int64)arrData[myPos].varValue!;
                            break;
                        case TypeCode.UInt16:
                            *(UInt16*)(obj.pValue) = (UInt16)arrData[myPos].varValue!;
                            break;
                        case TypeCode.UInt32:
                            *(Int32*)(obj.pValue) = (Int32)(UInt32)arrData[myPos].varValue!;
                            break;
                        case TypeCode.UInt64:
                            *(Int64*)(obj.pValue) = (Int64)(UInt64)arrData[myPos].varValue!;
                            break;
                        case TypeCode.Single:
                            *(Single*)(obj.pValue) = (Single)arrData[myPos].varValue!;
                            break;
                        case TypeCode.Double:
                            *(Double*)(obj.pValue) = (Double)arrData[myPos].varValue!;
                            break;
                        default:
                            Log.Error("ParamBackup: Data type not supported. " + myDataSet.ObjectName + " " + myDataSet.typeCode.ToString());
                            return false;
                    }
                    // Takes the list entry, with its reloaded value, as this instance's snapshot,
                    // then clears the flag in both copies.
                    myDataSet = arrData[myPos]; //clear flag
                    myDataSet.NewValue = false;
                    arrData[myPos] = myDataSet; // store my item
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        // hepler function, will copy data from variable to backp
        internal unsafe bool CopyDataToBackup(Any data, int myPos, ref PBCL_PbBackupData myDataSet,
                    TypeCode typeCode)
        {
            // Returns true only when the variable differs from the snapshot, and in that case
            // stores the new value in both myDataSet and the list.
            if (myDataSet.varValue != null && data.pValue != null && arrData.Count > myPos)
            {
                switch (typeCode)
                {
                    case TypeCode.Boolean:
                        // if value has changed store data into back up store
                        if (((bool)myDataSet.varValue ? 1 : 0) != (*(byte*)(data.pValue)))
                        {
                            myDataSet.varValue = (*(byte*)(data.pValue) != 0);
                            arrData[myPos] = myDataSet; // store my item
                            return true;
                        }
                        break;
                    case TypeCode.UInt8:
                        // if value has changed store data into back up store
                        if ((byte)myDataSet.varValue != (*(byte*)(data.pValue)))
                        {
                            myDataSet.varValue = (*(byte*)(data.pValue));
                            arrData[myPos] = myDataSet; // store my item
                            return true;
                        }
                        break;
                    case TypeCode.Int8:
                        // if value has changed store data into back up store
                        if ((SByte)myDataSet.varValue != (*(sbyte*)(data.pValue)))
                        {
                            myDataSet.varValue = (*(sbyte*)(data.pValue));
                            arrData[myPos] = myDataSet; // store my item
                            return true;
                        }
                        break;
                    case TypeCode.Int16:
                        // if value has changed store data into back up store
                        if ((Int16)myDataSet.varValue != (*(Int16*)(data.pValue)))
                        {
                            myDataSet.varValue = (*(Int16*)(data.pValue));
                            arrData[myPos] = myDataSet; // store my item
                            return true;
                        }
                        break;
                    case TypeCode.Int32:
                        // if value has changed store data into back up store
                        if ((Int32)myDataSet.varValue != (*(Int32*)(data.pValue)))
                        {
                            myDataSet.varValue = (*(Int32*)(data.pValue));
                            arrData[myPos] = myDataSet; // store my item
                            return true;
                        }
                        break;
                    case TypeCode.Int64:
                        // if value has changed store data into back up store
                        if ((Int64)myDataSet.varValue != (*(Int64*)(data.pValue)))
                        {
                            myDataSet.varValue = (*(Int64*)(data.pValue));
                            arrData[myPos] = myDataSet; // store my item
                            return true;
                        }
                        break;
                    case TypeCode.UInt16:
                        // if value has changed store data into back up store
                        if ((UInt16)myDataSet.varValue != (*(UInt16*)(data.pValue)))
                        {
                            myDataSet.varValue = (*(UInt16*)(data.pValue));
                            arrData[myPos] = myDataSet; // store my item
                            return true;
                        }
                        break;
                    case TypeCode.UInt32:
                        // if value has changed store data into back up store
                        if ((UInt32)myDataSet.varValue != (*(UInt32*)(data.pValue)))
                        {
                            myDataSet.varValue = (*(UInt32*)(data.pValue));
                            arrData[myPos] = myDataSet; // store my item

                            return true;
                        }
                        break;
                    case TypeCode.UInt64:
                        // if value has changed store data into back up store
                        if ((UInt64)myDataSet.varValue != (UInt64)(*(Int64*)(data.pValue)))
                        {
                            myDataSet.varValue = (UInt64)(*(Int64*)(data.pValue));
                            arrData[myPos] = myDataSet; // store my item
                            return true;
                        }
                        break;
                    case TypeCode.Single:
                        // if value has changed store data into back up store
                        if ((Single)myDataSet.varValue != (*(Single*)(data.pValue)))
                        {
                            myDataSet.varValue = (*(Single*)(data.pValue));
                            arrData[myPos] = myDataSet; // store my item

                            return true;
                        }
                        break;
                    case TypeCode.Double:
                        // if value has changed store data into back up store
                        if ((Double)myDataSet.varValue != (*(Double*)(data.pValue)))
                        {
                            myDataSet.varValue = (*(Double*)(data.pValue));
                            arrData[myPos] = myDataSet; // store my item

                            return true;
                        }
                        break;
                    // Other types never report a change.
                    default:
                        break;
                }
                return false;
            }
            return false;
        }
        // get reload data error from thread
        internal bool GetErrorMessage(ref IecStringEx strErrMessage)
        {
            // Copies the last reload error text into the caller's string and always returns true.
            // The text stays after ExecuteReadBackup has cleared the error flag.
            strErrMessage.Init(ReloadThreadErrorMessage);
            return true;
        }
        #endregion
    }
}
