using System;

namespace PLCnextBase.Internals.PLCnext
{
    public struct VersionInformationPayload
    {
        public ushort Major { get; private set; }
        public ushort Minor { get; private set; }
        public ushort Patch { get; private set; }
        public ushort Build { get; private set; }

        public string State { get; private set; }

        public VersionInformationPayload(ushort major, ushort minor, ushort patch, ushort build, string state = "")
            : this()
        {
            Major = major;
            Minor = minor;
            Patch = patch;
            Build = build;
            State = state.Trim();
        }

        public VersionInformationPayload(string version)
            : this()
        {
            // Splits at the first '-' only, so "1.2.3-rc-1" gives "1.2.3" and the state "rc-1".
            var v = version.Split(new char[] { '-' }, 2);
            if (v.Length >= 1)
            {
                // Missing Build or Revision parts are -1 and are clamped to 0, so "1.2" gives
                // 1.2.0.0. Fewer than two numeric parts makes the Version constructor throw.
                Version semVer = new Version(v[0]);
                Major = (ushort)Math.Max(0, semVer.Major);
                Minor = (ushort)Math.Max(0, semVer.Minor);
                Patch = (ushort)Math.Max(0, semVer.Build);
                Build = (ushort)Math.Max(0, semVer.Revision);
                if (v.Length >= 2)
                {
                    State = v[1];
                }
                else
                {
                    State = "";
                }
            }
            else
            {
                throw new ArgumentException("Not a valid version number");
            }
        }

        public override string ToString()
        {
            // An empty state, the default of both constructors when no suffix is given, leaves out
            // the trailing dash.
            if(State == "")
            {
                return String.Format("Version: {0}.{1}.{2}.{3}", Major, Minor, Patch, Build);

            } else
            {
                return String.Format("Version: {0}.{1}.{2}.{3}-{4}", Major, Minor, Patch, Build, State);
            }
        }
    }
}
