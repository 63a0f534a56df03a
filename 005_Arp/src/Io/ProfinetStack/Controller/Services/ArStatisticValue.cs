using System;

using Ade.CommonRemoting;

namespace Arp.Io.ProfinetStack.Controller.Services
{
	///<summary>
	///AR statistic values of a station.
	///</summary>
	public struct ArStatisticValue
	{
		///<summary>
		///Name of the station.
		///</summary>
		[AdeMarshalAs(AdeMarshalType.ByFixedLengthValue, 256)]
		public String StationName;

		///<summary>
		///Total number of missed frames.
		///</summary>
		public UInt32 MissedFramesTotal;

		///<summary>
		///Current number of missed frames.
		///</summary>
		public UInt32 MissedFramesActual;

		///<summary>
		///Number of connections.
		///</summary>
		public UInt32 ConnectionCount;

		///<summary>
		///Global number of missed frames.
		///</summary>
		public UInt32 MissedFramesGlobal;
	}
}
