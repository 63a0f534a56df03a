namespace System {
    // Class to provide access to global (PAL)
    // methods and properties and native method stubs

    public static class Environment
    {
        // Returns the system tick counter
        public static int TickCount {
            get { 
                // The unsigned tick count is cast to int, so values above Int32.MaxValue come out
                // negative.
                int tc = (int)EnvironmentInternal.GetTickCount();
                return tc;
            }
        }

        public static String NewLine {
            get {
                return AppDomain.newLine;
            }
        }

        public static unsafe string CurrentDirectory {
            get {
                int count = System.IO.FileStreamInternal.GetCurrentDirectoryLength();
                if (count <= 0)
                {
                    throw new NotSupportedException();
                }

                // Allocates a string of the exact length, which the native call then fills in
                // place. A length mismatch means the directory could not be read completely.
                string path = new string(' ', count);
                int r = System.IO.FileStreamInternal.GetCurrentDirectory(path);
                if (r != count)
                {
                    throw new System.IO.IOException();
                }
                return path;
            }
        }

        public static int ProcessorCount {
            get {
                return EnvironmentInternal.GetProcessorCount();
            }
        }
    }

    [Eclr.Internal.Native]
    internal static class EnvironmentInternal {
        //
        // GetTickCount: Returns the number of ticks that have elapsed since the last
        // system boot.
        //
        public static UInt32 GetTickCount() {
            return 0;
        }

        //
        // GetMicroTickCount: Returns the number of microseconds that have elapsed since the 
        // the start of the first call to this function.
        //
        internal static UInt32 GetMicroTickCount()
        {
            return 0;
        }

        //
        // GetCurrentCultureID - Get the callers current culture.
        //
        internal static int GetCurrentCultureID()
        {
            return 0;
        }

        //
        // ConsoleWrite - Write the string to the console.
        //
        internal static void ConsoleWrite(String str)
        {
        }

        internal static void ConsoleWriteLine(String str)
        {
        }

        internal static int GetProcessorCount()
        {
            return 1;
        }

        internal static UInt64 GetProcessAffinityMask() {
            return 1;
        }

        internal static void GetNewLine(String newLine) {
        }
    }
}
