// The socket natives and their types are in 003's namespace Eclr. A plain "using Eclr" would make
// [Native] ambiguous with Eclr.Internal.NativeAttribute, so they are named one by one.
global using SocketInternal = Eclr.SocketInternal;
global using SocketInfoInternal = Eclr.SocketInfoInternal;
global using EndPointInternal = Eclr.EndPointInternal;
global using SelectModeInternal = Eclr.SelectModeInternal;
global using SocketHelper = Eclr.SocketHelper;
global using static Eclr.IPAddressExtensions;
