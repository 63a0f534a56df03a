// Several files use [ComVisible]/[StructLayout] and MonitorInternal without the matching using.
global using System.Runtime.InteropServices;
global using System.Threading;
