/*
 * Exceptions carrying the status and additional code that AbstractServicePou applies when they
 * escape AsyncExecute; the argument variant always uses status 0xC110, an error status, with the
 * port as additional code.
 */
#region Using Directives

using PLCnextBase.Commons.Types;
using PLCnextBase.Services.CommandLine;
using System;

#endregion

namespace PLCnextBase.Internals.Iec61131
{
	public class PouArgumentException : PouException
	{
		public PouArgumentException(string message, ushort port) : base(message, 0xC110, port) { }
	}

	public class PouException : Exception
	{
		public ushort DiagCode
		{
			get;
			private set;
		}

		public ushort AddDiagCode
		{
			get;
			private set;
		}

		public PouException(string message, ushort diagCode, ushort addDiagCode)
			: base(message)
		{
			this.DiagCode = diagCode;
			this.AddDiagCode = addDiagCode;
		}
	}
}
