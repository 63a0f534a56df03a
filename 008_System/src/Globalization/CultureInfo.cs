namespace System.Globalization {
    /// <summary>
    /// Only the invariant culture exists; it is also the current culture until one is set.
    /// </summary>
    public class CultureInfo : IFormatProvider {
        private static readonly CultureInfo s_invariantCulture = new CultureInfo();
        private static CultureInfo s_currentCulture;
        private NumberFormatInfo m_numberFormat = new NumberFormatInfo();

        private CultureInfo() {
        }

        public static CultureInfo CurrentCulture {
            get { return s_currentCulture != null ? s_currentCulture : s_invariantCulture; }
            set { s_currentCulture = value; }
        }

        public static CultureInfo InvariantCulture {
            get { return s_invariantCulture; }
        }

        public NumberFormatInfo NumberFormat {
            get { return m_numberFormat; }
        }
    }
}
