namespace System.Globalization {
    /// <summary>
    /// The symbols used to parse and format numbers. A new instance holds the invariant symbols.
    /// </summary>
    public sealed class NumberFormatInfo : IFormatProvider {
        private string m_currencySymbol = "\u00A4";
        private string m_nanSymbol = "NaN";
        private string m_negativeInfinitySymbol = "-Infinity";
        private string m_positiveInfinitySymbol = "Infinity";
        private string m_numberDecimalSeparator = ".";
        private string m_numberGroupSeparator = ",";

        internal NumberFormatInfo() {
        }

        /// <summary>
        /// The provider itself when it is a NumberFormatInfo, a culture's NumberFormat, and the
        /// current culture's for anything else, null included.
        /// </summary>
        public static NumberFormatInfo GetInstance(IFormatProvider formatProvider) {
            NumberFormatInfo info = formatProvider as NumberFormatInfo;
            if (info != null) return info;
            CultureInfo culture = formatProvider as CultureInfo;
            if (culture != null) return culture.NumberFormat;
            return CultureInfo.CurrentCulture.NumberFormat;
        }

        public string CurrencySymbol {
            get { return m_currencySymbol; }
        }

        public string NaNSymbol {
            get { return m_nanSymbol; }
        }

        public string NegativeInfinitySymbol {
            get { return m_negativeInfinitySymbol; }
        }

        public string PositiveInfinitySymbol {
            get { return m_positiveInfinitySymbol; }
        }

        public string NumberDecimalSeparator {
            get { return m_numberDecimalSeparator; }
        }

        public string NumberGroupSeparator {
            get { return m_numberGroupSeparator; }
        }

        /// <summary>
        /// The first character of NumberDecimalSeparator.
        /// </summary>
        internal char GetNumberDecimalSeparator() {
            return m_numberDecimalSeparator[0];
        }
    }
}
