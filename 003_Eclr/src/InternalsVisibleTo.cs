using System.Runtime.CompilerServices;

// What only the runtime drives (raising ArpDomain events, running start events, declaring PLC
// variables) is open to the start, the runtime stand-ins and the tests.
[assembly: InternalsVisibleTo("host")]
[assembly: InternalsVisibleTo("Stubs.Runtime")]
[assembly: InternalsVisibleTo("Tests")]
