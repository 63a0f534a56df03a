namespace System {
    /// <summary>
    /// A UTF-16 code unit. The case mapping covers Latin-1, Latin Extended-A, Greek and Cyrillic;
    /// every other character maps to itself.
    /// </summary>
    public struct Char {
        private char m_value;

        public const char MinValue = (char)0x0000;
        public const char MaxValue = (char)0xFFFF;

        /// <summary>
        /// True only for the ASCII digits '0' to '9'.
        /// </summary>
        public static bool IsDigit(char c) {
            return (uint)(c - '0') <= 9;
        }

        public static char ToUpper(char c) {
            if (c < 0x80) {
                return (c >= 'a' && c <= 'z') ? (char)(c - 0x20) : c;
            }
            if (c < 0x100) {
                // U+00F7 is the division sign; U+00FF (y diaeresis) maps up into Latin Extended-A.
                if (c >= 0xE0 && c <= 0xFE && c != 0xF7) return (char)(c - 0x20);
                if (c == 0xFF) return (char)0x178;
                return c;
            }
            if (c < 0x180) {
                // Upper and lower letters alternate in pairs: even/odd from U+0100 to U+0137 and
                // from U+014A to U+0177, odd/even from U+0139 to U+0148 and from U+0179 to U+017E.
                if ((c <= 0x137 && c != 0x131) || (c >= 0x14A && c <= 0x177)) return (char)(c & ~1);
                if ((c >= 0x139 && c <= 0x148) || (c >= 0x179 && c <= 0x17E)) return (c & 1) == 0 ? (char)(c - 1) : c;
                return c;
            }
            if (c >= 0x3B1 && c <= 0x3C9 && c != 0x3C2) return (char)(c - 0x20);
            if (c >= 0x430 && c <= 0x44F) return (char)(c - 0x20);
            if (c >= 0x450 && c <= 0x45F) return (char)(c - 0x50);
            return c;
        }

        public static char ToLower(char c) {
            if (c < 0x80) {
                return (c >= 'A' && c <= 'Z') ? (char)(c + 0x20) : c;
            }
            if (c < 0x100) {
                // U+00D7 is the multiplication sign.
                if (c >= 0xC0 && c <= 0xDE && c != 0xD7) return (char)(c + 0x20);
                return c;
            }
            if (c < 0x180) {
                if ((c <= 0x137 && c != 0x130) || (c >= 0x14A && c <= 0x177)) return (char)(c | 1);
                if ((c >= 0x139 && c <= 0x148) || (c >= 0x179 && c <= 0x17E)) return (c & 1) != 0 ? (char)(c + 1) : c;
                if (c == 0x178) return (char)0xFF;
                return c;
            }
            if (c >= 0x391 && c <= 0x3A9 && c != 0x3A2) return (char)(c + 0x20);
            if (c >= 0x410 && c <= 0x42F) return (char)(c + 0x20);
            if (c >= 0x400 && c <= 0x40F) return (char)(c + 0x50);
            return c;
        }
    }
}
