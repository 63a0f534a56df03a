namespace Arp.Io.Profibus.Services
{
	/// <summary>
	/// Return value of an read record request.
	/// </summary>
	public struct RecordResult
	{
		/// <summary>
		/// Profibus error information, see user manual of the IL PN/PB MASTER PLUS, service ReadRecord or service WriteRecord.
		/// <br/>
		/// <br/>Error decode field
		/// <br/>0: positive response
		/// <br/>1: negative response
		/// <br/>2: response from remote station|reserved
		/// <br/>3: response from local device|reserved
		/// <br/>4: negative response. Response contains diagnosis information.
		/// <br/>128: read record timeout occurred, request timeout was + 1 
		/// </summary>
		public byte ErrorDecode;
		/// <summary>
		/// Profibus error information, see user manual of the IL PN/PB MASTER PLUS, service ReadRecord or service WriteRecord
		/// </summary>
		public byte ErrorCode1;
		/// <summary>
		/// Additional error information, see user manual of the IL PN/PB MASTER PLUS, service ReadRecord or service WriteRecord
		/// </summary>
		public byte ErrorCode2;
	}
}
