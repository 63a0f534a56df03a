namespace PLCnextBase.Commons.Types
{
	using global::Iec61131.Engineering.Prototypes.Types;
	
	
	/// <summary>
	/// The categories occupy the high bits of a 16 bit code: Error 49152 is 0xC000 and Status is
	/// 0x8000.
	/// </summary>
	[Enumeration()]
	public enum PBCL_enDiagCategory
	{
		
		None = 0,
		
		License = 4096,
		
		Status = 32768,
		
		Error = 49152,
	}
	
	[Enumeration()]
	public enum PBCL_enDiagFirmware
	{
		
		/// <summary>
		/// Firmware codes fall in the Error range; each group of sixteen shares one high nibble,
		/// e.g. Pcp 0xC310.
		/// </summary>
		PcpConnect = 49936,
		
		PcpReceive = 49937,
		
		PcpSend = 49938,
		
		PdiControl = 49952,
		
		PdiReceive = 49953,
		
		PdiSend = 49954,
		
		IpConnect = 49968,
		
		IpReceive = 49969,
		
		IpSend = 49970,
		
		FileOpen = 49984,
		
		FileClose = 49985,
		
		FileRead = 49986,
		
		FileWrite = 49987,
		
		FileSeek = 49988,
		
		FileTell = 49989,
		
		FileRemove = 49990,
		
		AsyncPnReceive = 50000,
		
		AsyncPnSend = 50001,
		
		CpuControl = 50016,
		
		BufToString = 50017,
		
		Tcpdump = 50018,
	}
	
	[Enumeration()]
	public enum PBCL_enDiagHardware
	{
		
		/// <summary>
		/// Hardware codes start at 0xC210 and lie inside the Error category.
		/// </summary>
		ModuleDefect = 49680,
		
		InvalidParameter = 49681,
		
		Overrange = 49682,
		
		Underrange = 49683,
		
		WireBreak = 49684,
		
		PowerSupply = 49685,
		
		InvalidCommand = 49686,
		
		BatteryFault = 49687,
	}
	
	/// <summary>
	/// The ushort base lets these values fit into the ushort diagnostic code arrays.
	/// </summary>
	[Enumeration()]
	public enum PBCL_enDiagPou : ushort
	{
		
		InvalidParameter = 49424,
		
		TimeoutInitialization = 50192,
		
		TimeoutRead = 50193,
		
		TimeoutWrite = 50194,
		
		TimeoutLicense = 50195,
		
		TimeoutSend = 50196,
		
		TimeoutReceive = 50197,
		
		TimeoutInternal = 50198,
		
		BufferOverflow = 50208,
		
		ReferencedPou = 50448,
		
		InternalPou = 50464,
		/// <summary>
		/// The codes below have both top bits set, so AbstractDiagnosticPou reads them as errors.
		/// Invalid symbol, type, length and value of a data access: 0xC101 to 0xC104, as in
		/// PBCL_enDataAccessErrors.
		/// </summary>
		DataAccessSymbolUnknown = 49409,
		
		DataAccessDataTypeError = 49410,
		
		DataAccesDataLengthError = 49411,
		
		DataAccessicValue = 49412,
		
		/// <summary>
		/// Faulty inputs, outputs and arguments of a block: 0xC120 to 0xC122.
		/// </summary>
		InputError = 49440,
		
		OutputError = 49441,
		
		BadArgument = 49442,
		
		/// <summary>
		/// Device settings and device status: 0xC130 to 0xC132 and 0xC140 to 0xC142.
		/// </summary>
		DevSettingNoIdentifier = 49456,
		
		DevSettingSettingNotAvailable = 49457,
		
		DevSettingSettingConvertError = 49458,
		
		DevStatusNoIdentifier = 49472,
		
		DevStatusStatusNotAvailable = 49473,
		
		DevStatusStatusConvertError = 49474,
		
		/// <summary>
		/// Failures while the block runs its job: 0xC530 to 0xC533.
		/// </summary>
		Exception = 50480,
		
		ProcessExecution = 50481,
		
		ProcessNotExecuted = 50482,
		
		InternalError = 50483,
		
		/// <summary>
		/// Missing device parts and failed device requests: 0xC540 to 0xC542.
		/// </summary>
		ClassNotFound = 50496,
		
		FanNotConnected = 50497,
		
		UpdateStartError = 50498,
	}
	
	/// <summary>
	/// Despite the Flags attribute these states are full codes in the Status range starting at
	/// 0x8000.
	/// </summary>
	[Enumeration()]
	[System.FlagsAttribute()]
	public enum PBCL_enDiagStatus
	{
		
		Inactive = 0,
		
		Active = 32768,
		
		Initializing = 33024,
		
		ReadConfig = 33280,
		
		WriteConfig = 33536,
		
		Terminating = 35072,
	}
}
