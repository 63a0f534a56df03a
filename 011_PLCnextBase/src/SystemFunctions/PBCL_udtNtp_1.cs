/*
 * Holds the details of one NTP time-server association. Text fields such as state, remote host and
 * stratum sit alongside numeric poll, reach, delay, offset, jitter and threshold values.
 */
using Iec61131.Engineering.Prototypes.Common;
using Iec61131.Engineering.Prototypes.Types;
using Iec61131.Engineering.Prototypes.Variables;
using Iec61131.Engineering.Prototypes.Methods;
using System.Iec61131Lib;
using PLCnextBase.Services.CommandLine;
using PLCnextBase.Internals.Iec61131;


namespace PLCnextBase.SystemFunctions
{
    [Structure]
    public struct PBCL_udtNtp_1
    {
        public IecString80 strState;
        public IecString80 strRemoteTimeServerHost;
        public IecString80 strAssociationId;
        public IecString80 strStratum;
        public IecString80 strType;
        public IecString80 strWhen;
        [DataType(DataTypeType.UINT)]
        public ushort uiPoll;
        [DataType(DataTypeType.UINT)]
        public ushort uiReach;
        public float rDelay;
        public float rOffset;
        public float rJitter;
        [DataType(DataTypeType.UINT)]
        public ushort uiMinpoll;
        [DataType(DataTypeType.UINT)]
        public ushort uiMaxpoll;
        public float rStepThreshold;
        public float rPanicThreshold;
        public float rStepout;


        /// <summary>
        /// Calls ctor on each of the six IecString80 fields so they are set up before use. The
        /// numeric fields are not touched and keep whatever values they already hold.
        /// </summary>
        public void Init()
        {
            strState.ctor();
            strRemoteTimeServerHost.ctor();
            strAssociationId.ctor();
            strStratum.ctor();
            strType.ctor();
            strWhen.ctor();
        }
    }

}
