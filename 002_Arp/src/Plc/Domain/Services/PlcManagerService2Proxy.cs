namespace Arp.Plc.Domain.Services {
    #region Using Directives

    using global::System;
    using global::System.Runtime.CompilerServices;

    using Ade.CommonRemoting.Internal;
    using Ade.CommonRemoting.Services;

    #endregion Using Directives

    /// <summary>
    /// Client stub for the PLC manager. The contract declares no operation, so the stub has none.
    /// </summary>
    public class PlcManagerService2Proxy : RemotingProxyBase, IPlcManagerService2 {
    }
}
