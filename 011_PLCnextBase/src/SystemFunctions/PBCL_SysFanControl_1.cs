/*
 * Reports the state of a fan module and can trigger its calibration. A fan counts as present when
 * one of several hwmon input files exists and does not read "0". Its defect, maintenance,
 * temperature, speed level and calibration timestamp are then read from the device status service
 * into the udtFanState output. GetInfo runs one read, and GetCyclicInfo makes __Process queue a
 * new read on the thread pool whenever the previous one has finished. CalibrateFan writes a
 * calibration setting and polls for a newer timestamp. The cyclicExecution flag, shared between
 * the cycle and worker threads, keeps a read from being queued while one is flagged as running.
 */
using System;

using PLCnextBase.Internals;
using PLCnextBase.Commons;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Methods;
using Iec61131.Engineering.Prototypes.Variables;

using System.Iec61131Lib;
using PLCnextBase.Commons.Types;
using PLCnextBase.Internals.Iec61131;
using PLCnextBase.Services.Iec;
using Iec61131.Engineering.Prototypes.Common;
using PLCnextBase.Commons.Signal;

namespace PLCnextBase.SystemFunctions
{
    [Structure]
    public struct PBCL_udtFanState_1
    {
        /// <summary>
        /// The module indicates that the fan is plugged into the module.
        /// </summary>
        [DataType("BOOL")]
        public bool xFanConnected;

        /// <summary>
        /// The module indicates that the fan is defective.
        /// </summary>
        [DataType("BOOL")]
        public bool xDefect;

        /// <summary>
        /// The module indicates that the fan needs maintenance.
        /// </summary>
        [DataType("BOOL")]
        public bool xMaintance;

        /// <summary>
        /// The module indicates the fan speed. It gets its value from PBCL_enSpeedLevel.
        /// This variable should only be used if xFanConnected delivers value True.
        /// </summary>
        [DataType("PBCL_enSpeedLevel")]
        public PBCL_enSpeedLevel enSpeedLevel;


        /// <summary>
        /// The module indicates the temperature in °C.
        /// </summary>
        [DataType("INT")]
        public short iTemperature;

        /// <summary>
        /// The module indicates the time of the last fan calibration.
        /// </summary>
        [DataType("STRING")]
        public IecString80 strLastCalibration;

        /// <summary>
        /// Gives strLastCalibration a fresh value before Reset or UpdateCalibrationTimestamp write
        /// into it with Init.
        /// </summary>
        public void Init()
        {
            // Strings has to be initialized
            this.strLastCalibration = new IecString80();
        }
    };

    [FunctionBlock]
    public class PBCL_SysFanControl_1 : Internals.Iec61131.AbstractServicePou
    {

        #region Variables
        [Input]
        [DataType("PBCL_enGetFanState")]
        public PBCL_enGetFanState enOperationMode;


        [Output]
        [DataType("PBCL_udtFanState_1")]
        public PBCL_udtFanState_1 udtFanState;
        #endregion Variables


        #region Constants
        /// <summary>
        /// Timestamps from the status service are accepted only in these exact layouts, parsed with
        /// the invariant culture.
        /// </summary>
        private static string[] possibleTimestampFormats = { "dd.MM.yyyy HH:mm", "yyyy-MM-dd HH:mm", "MM/dd/yyyy HH:mm" };
        /// <summary>
        /// This is the number of one-second polls in CalibrateFan, so a calibration is waited for
        /// at most about 62 seconds plus the time of the status reads.
        /// </summary>
        private const int calibrationTimeout = 62; // Max Value
        /// <summary>
        /// FanExists probes each candidate path in this order, and the first one present with a
        /// value other than "0" confirms the fan.
        /// </summary>
        private static string[] fanInputFiles = { "/sys/class/hwmon/hwmon1/fan1_input", "/sys/class/hwmon/hwmon2/fan1_input", "/sys/class/hwmon/hwmon3/fan1_input", "/sys/class/hwmon/hwmon4/fan1_input" };
        #endregion Constants


        #region Variables
        private EdgeTrigger fanConnection = new EdgeTrigger();
        /// <summary>
        /// Writing this item to the device setting service is how CalibrateFan starts a
        /// calibration. The same item is reused for every request.
        /// </summary>
        private Arp.Device.Interface.Services.DeviceSettingItem fanCalibrationSettingItem = new Arp.Device.Interface.Services.DeviceSettingItem() { Setting = "FanCalibrate", Value = 0 };
        /// <summary>
        /// This starts at the default DateTime, so the first timestamp that parses is always seen
        /// as newer.
        /// </summary>
        private DateTime lastCalibrationTimestamp;
        /// <summary>
        /// True while a fan read is running. It is set before the work starts and cleared at the
        /// end of AsyncCyclicExecute, also after a caught exception.
        /// </summary>
        private bool cyclicExecution = false;
        #endregion Variables


        #region Methods
        /// <summary>
        /// Constructor of POU PBCL_SysFanControl_1
        /// </summary>
        public PBCL_SysFanControl_1()
        {
            fanConnection.Rising += FanConnection_Rising;
            fanConnection.Falling += FanConnection_Falling;
        }

        public override void __Init()
        {
            udtFanState.Init();
        }

        public override void __Process()
        {
            base.__Process();

            // A new read is queued only when the block is enabled, not in error, in cyclic mode
            // and no read is flagged as running. As a result, reads repeat back to back while
            // xExecute stays true.
            if (!IsErrorState && xExecute && enOperationMode == PBCL_enGetFanState.GetCyclicInfo && !cyclicExecution)
            {
                cyclicExecution = true;
                System.Threading.ThreadPool.QueueUserWorkItem(AsyncCyclicExecute);
            }
        }
        #endregion Methods



        #region Helpers

        protected override void AsyncExecute(object threadInfo)
        {

            if (FanExists())
            {
                switch (enOperationMode)
                {
                    // Read: Calibration timestamp and states like defective, maintenance, temperature and speed
                    // Calibration: Calibrate fan, read calibration timestamp and states 
                    case PBCL_enGetFanState.GetInfo:
                        {
                            // The flag is set here too, so __Process does not queue a second read
                            // while this one runs on the current thread.
                            cyclicExecution = true;
                            AsyncCyclicExecute(threadInfo);
                            return;
                        }
                    case PBCL_enGetFanState.CalibrateFan:
                        {
                            // Records the current timestamp as a baseline before triggering, so
                            // CalibrateFan only returns true for a timestamp newer than the one
                            // present before the request.
                            UpdateCalibrationTimestamp();
                            CalibrateFan();
                            return;
                        }
                }
            }
            else
            {
                SetState(PBCL_enDiagPou.FanNotConnected, 0);
            }
        }

        private void AsyncCyclicExecute(object threadInfo)
        {
            try
            {
                if (FanExists())
                {
                    this.udtFanState.xFanConnected = true;

                    UpdateCalibrationTimestamp();
                    UpdateFanInfo();
                }
                else
                {
                    this.udtFanState.xFanConnected = false;
                }

                // Done is reached only when no exception occurs; a failed read ends without it.
                Done();
            }
            catch (NullReferenceException ex)
            {
                // Unboxing a null status item into bool, sbyte or byte throws
                // NullReferenceException, so a missing status item ends up here with detail 16.
                Eclr.Log.Error("PBCL_SysFanControl: Cyclic execution {0}", new object[] { ex.Message });
                SetState(PBCL_enDiagPou.ClassNotFound, 16); // Missing Backlane Module or too old firmware       
            }
            catch (Exception ex)
            {
                // Any other exception is only logged, and no state is set.
                Eclr.Log.Error("PBCL_SysFanControl: Exception in CyclicExecute: {0}", new object[] { ex.Message });
            }
            cyclicExecution = false;
        }

        /// <summary>
        /// Reset own state values
        /// </summary>
        protected override void Reset()
        {
            base.Reset();
            // Clears every output field to its idle value, including speed level NoInformation and
            // an empty calibration string.
            this.udtFanState.enSpeedLevel = PBCL_enSpeedLevel.NoInformation;
            this.udtFanState.iTemperature = 0;
            this.udtFanState.strLastCalibration.Init("");
            this.udtFanState.xDefect = false;
            this.udtFanState.xFanConnected = false;
            this.udtFanState.xMaintance = false;
        }

        /// <summary>
        /// Checks if fan module is connected
        /// </summary>
        /// <returns></returns>
        private bool FanExists()
        {
            bool fileExists = false;

            foreach (string file in fanInputFiles)
            {
                // A file that exists but reads "0" is skipped, and the next path is tried.
                if (System.IO.File.Exists(file))
                {
                    // File exists, but is fan module really connected?
                    if (System.IO.File.ReadAllText(file).Trim() != "0")
                    {
                        fileExists = true;
                        break;
                    }
                }
            }

            return fileExists;
        }

        private void UpdateFanInfo()
        {
            // Each cast unboxes the status item, so its runtime type must be exactly bool, sbyte
            // or byte. The temperature arrives as sbyte and is widened to short.
            this.udtFanState.xDefect = (bool)(Internals.PLCnext.RscServiceProvider.DeviceStatus.GetItem("Status.Fan.Defect"));
            this.udtFanState.xMaintance = (bool)(Internals.PLCnext.RscServiceProvider.DeviceStatus.GetItem("Status.Fan.Maintenance"));
            this.udtFanState.iTemperature = (sbyte)(Internals.PLCnext.RscServiceProvider.DeviceStatus.GetItem("Status.Board.Temperature.Centigrade"));

            short iSpeedLevel = (byte)(Internals.PLCnext.RscServiceProvider.DeviceStatus.GetItem("Status.Fan.Speed.Level"));

            // A raw speed byte of 0 to 128 maps to Off, 129 to 231 to Low, 232 to 242 to Mid and
            // 243 to 255 to High; for example, 235 gives Mid.
            if (iSpeedLevel <= 128)
            {
                this.udtFanState.enSpeedLevel = PBCL_enSpeedLevel.Off;
            }
            else if (128 < iSpeedLevel && iSpeedLevel <= 231)
            {
                this.udtFanState.enSpeedLevel = PBCL_enSpeedLevel.Low;
            }
            else if (231 < iSpeedLevel && iSpeedLevel <= 242)
            {
                this.udtFanState.enSpeedLevel = PBCL_enSpeedLevel.Mid;
            }
            else
            {
                this.udtFanState.enSpeedLevel = PBCL_enSpeedLevel.High;
            }
        }

        private bool UpdateCalibrationTimestamp()
        {
            bool calibrationChanged = false;

            // When the string is null or matches none of the accepted formats, the method returns
            // false without touching any field.
            string calibrationTimestampStr = (string)(Internals.PLCnext.RscServiceProvider.DeviceStatus.GetItem("Status.Fan.Timestamp"));
            DateTime calibrationTimestamp;
            if (DateTime.TryParseExact(calibrationTimestampStr, possibleTimestampFormats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out calibrationTimestamp))
            {

                // check last calibration timestamp
                if (calibrationTimestamp.Ticks > this.lastCalibrationTimestamp.Ticks)
                {
                    Eclr.Log.Debug("PBCL_SysFanControl: Recalibration detected", new object[0]);

                    this.lastCalibrationTimestamp = calibrationTimestamp;
                    calibrationChanged = true;
                }

                // The raw string is copied into the output, not a reformatted DateTime.
                this.udtFanState.strLastCalibration.Init(calibrationTimestampStr);

            }

            return calibrationChanged;
        }

        /// <summary>
        /// Trigger a calibration and wait until fan provides a new calibration timestamp
        /// </summary>
        /// <returns></returns>
        private bool CalibrateFan()
        {
            bool isCalibrated = false;

            // The write result is not checked; success is judged only by a newer timestamp
            // appearing.
            Internals.PLCnext.RscServiceProvider.DeviceSetting.WriteValue(fanCalibrationSettingItem);

            // Each pass reads the timestamp once and then sleeps one second. Clearing xExecute
            // ends the wait early.
            for (int sec = 0; sec < calibrationTimeout; sec++)
            {
                if (UpdateCalibrationTimestamp())
                {
                    isCalibrated = true;
                    break;
                }
                else
                {
                    if (this.xExecute)
                    {
                        System.Threading.Thread.Sleep(1000);
                    }
                    else
                    {
                        // Function block execute changed to false
                        break;
                    }

                }
            }
            // The timeout message is logged only while the block is still enabled, so an early
            // stop by the caller is not reported.
            if (this.xExecute && !isCalibrated)
            {
                Eclr.Log.Info("PBCL_SysFanControl: Calibration timed out ({0} seconds)", new object[] { calibrationTimeout });
            }

            return isCalibrated;
        }

        /// <summary>
        /// Both edge handlers only write debug log lines.
        /// </summary>
        private void FanConnection_Falling(object sender, EventArgs e)
        {
            Eclr.Log.Debug("Fanmodule disconnected", new object[0]);
        }

        private void FanConnection_Rising(object sender, EventArgs e)
        {
            Eclr.Log.Debug("Fanmodule connected", new object[0]);
        }

        #endregion Helpers
    }
}
