using System;

namespace Arp.Io.Profibus.Services
{
	/// <summary>
	/// Diagnosis of one slave station. Each status bit reported by the master maps to one bool.
	/// Read each bool by its field name. ExtendedDiagnosisData has variable length and may be empty
	/// when no extended diagnosis is present. StationAddress identifies the slave and MasterAddress
	/// identifies the master that read it. Id names the daughter module used.
	/// </summary>
	public struct StationDiagnosisItem
	{
		/// <summary>
		/// Station address of the slave station from which the diagnosis is read
		/// </summary>
		public byte StationAddress;
		/// <summary>
		/// station address of the master station from which the diagnosis is read
		/// </summary>
		public byte MasterAddress;
		/// <summary>
		/// Id of the profibus daughter module
		/// </summary>
		public ushort Id;
		/// <summary>
		/// Station_Non_Existent. The slave is not present. After determining an error situation, this bit is set for approximately 10 seconds.
		/// </summary>
		public bool StationExists;
		/// <summary>
		/// Station_Not_Ready. The slave is not ready for data exchange
		/// </summary>
    public bool IsStationReady;
		/// <summary>
		/// Cfg_Fault. Last configuration data or address bus configuration data from the master are not consistent with the data of the slave
		/// </summary>
    public bool HasConfigurationError;
		/// <summary>
		/// Ext_Diag. Extended diagnosis information is available
		/// </summary>
    public bool HasExtendedDiagnosis;
		/// <summary>
		/// Not_Supported. Function not supported
		/// </summary>
    public bool NotSupported;
		/// <summary>
		/// Invalid_Slave_Response. The response from the slave station is invalid
		/// </summary>
    public bool IsValidResponse;
		/// <summary>
		/// Prm_Fault. Last parameter data are not consistent with the data stored in the slave
		/// </summary>
    public bool HasParameterError;
		/// <summary>
		/// Master_Lock. The slave is in the Freeze or Sync mode as a result of other DP masters.
		/// If acyclic access to a Sync slave is required, you must first perform ?Release_Sync?; otherwise the requests time out (coded in 32-bit as +8)
		/// </summary>
    public bool HasMasterLock;
		/// <summary>
		/// Prm_Req. The slave requires parameterization
		/// </summary>
    public bool RequiresParameterization;
		/// <summary>
		/// Stat_Diag. Static diagnosis is set (cannot be overwritten by the user)
		/// </summary>
    public bool HasStaticDiagnosis;
		/// <summary>
		/// Watchdog_Is_Active
		/// </summary>
    public bool WatchdogEnabled;
		/// <summary>
		/// Freeze_Mode. The slave has received the Freeze command
		/// </summary>
    public bool IsFreezed;
		/// <summary>
		/// Sync_Mode. The slave has received the Sync command
		/// </summary>
    public bool IsSynced;
		/// <summary>
		/// Station_Is_Enabled. The slave station is enabled in an active configuration
		/// </summary>
    public bool IsSlaveEnabled;
		/// <summary>
		/// The extended diagnosis data of the slave station
		/// </summary>
    public Byte[] ExtendedDiagnosisData;
	}
}
