using System.Globalization;

namespace System {

    public partial struct Double : IFormattable, IConvertible, IComparable, IComparable<double>, IEquatable<double> {

        private double m_value;

        // The value of the Double type defines a double-precision floating point
        // epsilon (least positive double value that is greater than zero).
        //
        public const double Epsilon = 5e-324;

        // Constant representing the largest possible value of a Double.  The
        // value of this constant is 1.7976931348623157e+308.
        //
        public const double MaxValue = 1.7976931348623157e+308;

        // Constant representing the smallest possible value of a Double.  The
        // value of this constant is -1.7976931348623157e+308.
        //
        public const double MinValue = -1.7976931348623157e+308;

        // Constant representing negative infinity (-1.0/0.0).
        //
        public const double NegativeInfinity = -1.0 / 0.0;

        // Constant representing positive infinity (1.0/0.0).
        //
        public const double PositiveInfinity = 1.0 / 0.0;

        // Constant representing not-a-number (0.0/0.0).
        //
        public const double NaN = 0.0 / 0.0;

        // Returns whether the provided double value represents a NaN value.
        public static bool IsNaN(double value) {
            return IsNanPattern(value) == 1;
        }

        // Returns whether the provided double value represents an infinite value.
        public static bool IsInfinity(double value) {
            return IsNanPattern(value) > 1;
        }

        // Returns whether the provided double value represents negative infinity.
        public static bool IsNegativeInfinity(double value) {
            return IsNanPattern(value) == 3;
        }

        // Returns whether the provided double value represents positive infinity.
        public static bool IsPositiveInfinity(double value) {
            return IsNanPattern(value) == 2;
        }

        /// <summary>
        /// Classifies the IEEE 754 bit pattern: an exponent field of all ones (0x7ff in the high
        /// word) means NaN or infinity, and a zero fraction (20 bits of hi plus all of lo)
        /// separates infinity from NaN. The sign bit then picks 2 or 3. Callers compare against
        /// these exact codes, so IsInfinity relies on "&gt; 1" covering both 2 and 3.
        /// </summary>
        internal static unsafe int IsNanPattern(double value) {
            //
            // Return values: 1 if value is NaN, 2 for plus infinity and 3 for minus infinity.  
            // 0 if value is a number.
            //
            int result = 0;
            // Reinterprets the bits through a pointer instead of converting, so the value is not
            // changed by a numeric cast.
            ulong val = (ulong)(*((long*)(&value)));
            uint lo = (uint)(val);
            uint hi = (uint)(val >> 32);

            if ((hi & 0x7ff00000) == 0x7ff00000)
            {
                if ((hi & 0x000FFFFF) == 0 && lo == 0)
                {
                    if ((hi & 0x80000000) == 0)
                        result = 2;
                    else
                        result = 3;
                }
                else
                    result = 1;
            }

            return result;
        }

        // Parses a double from a String.
        // 
        // The argument input is parsed using the 
        // NumberStyles.Float style together with thousands separators.  
        // The only format-related argument that may be specified is input, 
        // which is the string to parse.  The format of input must be 
        // "[-]ddd.ddde[-]ddd", where each 'd' indicates a digit.  The optional 
        // '-' sign may appear in front of the input.  (This implementation 
        // currently also accepts '+' in place of '-', but ignores any '+' detected.)  
        // 
        // An ArgumentNullException is thrown if value is null.  A
        // FormatException is thrown if value is not in the correct 
        // format. An OverflowException is thrown if value 
        // represents a value less than Double.MinValue 
        // or greater than Double.MaxValue.
        // 
        public static double Parse(String input) {
            double d;
            bool ovfl;

            if (!TryParseDouble(input, NumberStyles.AllowLeadingWhite |
                                     NumberStyles.AllowTrailingWhite |
                                     NumberStyles.AllowLeadingSign |
                                     NumberStyles.AllowDecimalPoint |
                                     NumberStyles.AllowThousands |
                                     NumberStyles.AllowExponent,
                                     null, out d, out ovfl))
            {
                // The null check runs only after a failed parse, because TryParseDouble returns
                // false for null without setting ovfl.
                if (input == null) AppDomain.ThrowArgumentNullException();
                if (ovfl) AppDomain.ThrowOverflowException();
                else AppDomain.ThrowFormatException();
            }

            return d;
        } // Parse(String)

        // Parses a double from a String.
        // 
        // The argument input is parsed using the 
        // NumberStyles.Float style together with thousands separators and 
        // the rules of the IFormatProvider.
        // 
        // An ArgumentNullException is thrown if value is null.  A
        // FormatException is thrown if value is not in the correct 
        // format. An OverflowException is thrown if value 
        // represents a value less than Double.MinValue 
        // or greater than Double.MaxValue.
        // 
        [Eclr.Internal.SkipLocalRoot]
        public static double Parse(String input, IFormatProvider formatProvider)
        {
            double d;
            bool ovfl;

            if (!TryParseDouble(input, NumberStyles.AllowLeadingWhite |
                                     NumberStyles.AllowTrailingWhite |
                                     NumberStyles.AllowLeadingSign |
                                     NumberStyles.AllowDecimalPoint |
                                     NumberStyles.AllowThousands |
                                     NumberStyles.AllowExponent,
                                     NumberFormatInfo.GetInstance(formatProvider),
                                     out d, out ovfl))
            {
                if (input == null) AppDomain.ThrowArgumentNullException();
                if (ovfl) AppDomain.ThrowOverflowException();
                else AppDomain.ThrowFormatException();
            }

            return d;
        } // Parse(String, IFormatProvider)

        // Parses a double from a String.
        // 
        // The argument input is parsed using the 
        // NumberStyles argument and a NumberFormatInfo built 
        // for the current culture.
        // 
        // An ArgumentNullException is thrown if value is null.  A
        // FormatException is thrown if value is not in the correct 
        // format. An OverflowException is thrown if value 
        // represents a value less than Double.MinValue 
        // or greater than Double.MaxValue.
        // 
        public static double Parse(String input, NumberStyles numberStyle) {
            double d;
            bool ovfl;

            if (!TryParseDouble(input, numberStyle, null, out d, out ovfl))
            {
                if (input == null) AppDomain.ThrowArgumentNullException();
                if (ovfl) AppDomain.ThrowOverflowException();
                else AppDomain.ThrowFormatException();
            }

            return d;
        } // Parse(String, NumberStyles)

        // Parses a double from a String.
        // 
        // The argument input is parsed using the 
        // NumberStyles argument and the rules of the IFormatProvider
        // argument.
        // 
        // An ArgumentNullException is thrown if value is null.  A
        // FormatException is thrown if value is not in the correct 
        // format. An OverflowException is thrown if value 
        // represents a value less than Double.MinValue 
        // or greater than Double.MaxValue.
        // 
        [Eclr.Internal.SkipLocalRoot]
        public static double Parse(String input, NumberStyles numberStyle, IFormatProvider formatProvider)
        {
            double d;
            bool ovfl;

            if (!TryParseDouble(input, numberStyle,
                                     NumberFormatInfo.GetInstance(formatProvider),
                                     out d, out ovfl))
            {
                if (input == null) AppDomain.ThrowArgumentNullException();
                if (ovfl) AppDomain.ThrowOverflowException();
                else AppDomain.ThrowFormatException();
            }

            return d;
        } // Parse(String, NumberStyles, IFormatProvider)

        public static bool TryParse(String input, out double result) {
            bool ovfl;
            // Uses the same style set as Parse(String) and a null format info, so the current
            // culture is used; overflow is reported only as false.
            return TryParseDouble(input, NumberStyles.AllowLeadingWhite |
                                     NumberStyles.AllowTrailingWhite |
                                     NumberStyles.AllowLeadingSign |
                                     NumberStyles.AllowDecimalPoint |
                                     NumberStyles.AllowThousands |
                                     NumberStyles.AllowExponent,
                                     null, out result, out ovfl);
        }

        [Eclr.Internal.SkipLocalRoot]
        public static bool TryParse(String input, NumberStyles numberStyle, IFormatProvider provider, out double result)
        {
            bool ovfl;
            return TryParseDouble(input, numberStyle, NumberFormatInfo.GetInstance(provider), out result, out ovfl);
        }

        [Eclr.Internal.SkipLocalRoot]
        internal static unsafe bool TryParseDouble(String input, NumberStyles style, NumberFormatInfo formatInfo,
                                  out double value, out bool ovfl)
        {
            ovfl = false;
            bool isNegative = false;
            value = 0D;
            if (input == null) return false;

            // Works on the raw character buffer. Every later scan stops at end, which is pulled in
            // past trailing blanks below.
            char* p = GCInternal.charbuffer(input);
            char* end = p + input.m_len;

            // Skip past leading blanks.
            if ((style & NumberStyles.AllowLeadingWhite) != 0) {
                while (*p==' ') p++;
            }

            // Do trailing blank processing, fail if nothing but blanks is left.
            {
                // If p reached end, the input was empty or only blanks, and parsing fails.
                if (p < end) {
                    if ((style & NumberStyles.AllowTrailingWhite) != 0) {
                        //Skip trailing blanks.
                        end--;
                        while (*end == ' ') end--;
                        // Steps back past the last nonblank character so that end is again
                        // exclusive. For "12  " end moves back by two.
                        end++;
                    }
                }else {
                    // Only white spaces were in the parse buffer.
                    return false;
                }
            }

            // Handle Global Flags, Decimal and Exponent
            bool HasExponent = false;
            bool HasDecimal = false;

            if ((style & NumberStyles.AllowExponent) != 0) HasExponent = true;
            if ((style & NumberStyles.AllowDecimalPoint) != 0) HasDecimal = true;

            // Get the formatInfo.
            if (formatInfo == null) formatInfo = CultureInfo.CurrentCulture.NumberFormat;

            // Process Leading Sign and Leading Symbols.
            bool HasDigits = false;
            bool parens = false;
            // When the first character is not a digit, the sign, decimal separator, special
            // symbols, parentheses and currency symbol are handled here. A sign or separator
            // directly followed by a digit takes the short path.
            if (!Char.IsDigit(*p))
            {
                int cmp = 0;
                bool leadDone = false;
                if (Char.IsDigit(p[1]))
                {
                    if ((style & NumberStyles.AllowLeadingSign) != 0)
                    {
                        if (*p == '-')
                        {
                            isNegative = true;
                            p++;
                            leadDone = true;
                        }
                        else if (*p == '+')
                        {
                            p++;
                            leadDone = true;
                        }
                    }
                    if (!leadDone && HasDecimal)
                    {
                        // String.Compare here returns a positive match length when the separator
                        // matches at p, and that length is used to advance p. Finding a separator
                        // sends parsing straight to the fraction loop, so ".5" parses as 0.5.
                        cmp = String.Compare( formatInfo.NumberDecimalSeparator, p);  
                        if (cmp > 0) {
                            HasDigits = true; // digits required more checking
                            p += cmp;
                            leadDone = true;
                        }
                    }
                 }

                if (!leadDone)
                {
                    // NaN and the infinity symbols are matched against the whole remaining text
                    // and end parsing right away. Trailing text after them is not checked.
                    if (String.Compare(formatInfo.NaNSymbol, p) > 0)
                    {
                        value = Double.NaN;
                        return true;
                    }
                    if (String.Compare(formatInfo.PositiveInfinitySymbol, p) > 0)
                    {
                        value = Double.PositiveInfinity;
                        return true;
                    }
                    if (String.Compare(formatInfo.NegativeInfinitySymbol, p) > 0)
                    {
                        value = Double.NegativeInfinity;
                        return true;
                    }
                    if ((style & NumberStyles.AllowLeadingSign) != 0)
                    {
                        if (*p == '-' || *p == '+')
                        {
                            if (*p == '-') isNegative = true;
                            p++;
                        }
                    }

                    // Process leading parens
                    if ((style & NumberStyles.AllowParentheses) != 0 && *p == '(') {
                        parens = true;
                        p++;
                    }

                    // The next character is not a digit, so check for leading symbols
                    if ((style & NumberStyles.AllowCurrencySymbol) != 0) {
                        cmp = String.Compare(formatInfo.CurrencySymbol, p);
                        if (cmp > 0) {
                            p+=cmp;
                            // Skip any whitespace directly following the currency symbol
                            while (*p == ' ') p++;
                        }
                    }
                }
            } // if (!Char.IsDigit(*p))

            bool HasMantDigits = false;
            int Exp = 0;
            double Mant = 0;

            // Integer part. Leading zeros are dropped, each digit is folded in as Mant*10+d, and
            // Exp counts the integer digits. For "123", Mant=123 and Exp=3.
            if (!HasDigits)
            {
                // Consume the leading zeros
                while (*p == '0') p++; 

                // Sequence 4. 1*9Digit[SpecChar]
                while (p < end)
                {
                    uint val = (uint)(*p - '0');
                    if (val > 9) 
                    {
                        // An 'e' or 'E' ends the mantissa and hands the rest to the exponent
                        // parser.
                        if (HasExponent)
                        {
                            if (*p == 'e' || *p == 'E')
                            {
                                HasMantDigits = true; 
                                p++;
                                break;
                            }
                        }
                       
                        //Check for decimal after exhausting digit seen before decimal
                        if (HasDecimal)
                        {
                            // Check for NumberDecimalSeparator
                            int cmp = String.Compare(formatInfo.NumberDecimalSeparator, p);
                            if (cmp > 0)
                            {
                                HasDigits = true; // digits required more checking
                                p+=cmp;  
                                break;
                            }
                        }
                        // Group separators are skipped wherever they occur in the integer part,
                        // and their positions are not checked.
                        if ((style & NumberStyles.AllowThousands) != 0)
                        {
                            // Check for NumberGroupSeparator
                            int cmp = String.Compare(formatInfo.NumberGroupSeparator, p);
                            if (cmp > 0)
                            {
                                p+=cmp;
                                continue;
                            }
                        }
                        // Any other non-digit character in the integer part is a format error.
                        return false; //Parsing error
                    }
                    else 
                    {
                        // Consume First Mantissa Digits
                        Mant = Math.Mul10(Mant);
                        if (val > 0)  Mant = Mant + (double)val;
                        p++;
                        Exp++;
                    }
                } // while (p < end)
            } // if (!HasDigits)

            // Sequence 6. [digits][DecSep][digits]
            if (HasDigits)
            {
                double d = 0;
               
                // find the last digit of the decimal portion
                char* s = p;
                char* temp = null;
                while (p < end)
                {
                    uint val = (uint)(*p - '0');
                    if (val > 9)
                    {
                        if (HasExponent &&
                            (*p == 'e' || *p == 'E'))
                        {
                            // Found valid exponent, going to state 8.
                            HasMantDigits = true;
                            p++;
                        }
                        break;
                    }
                    temp = p;
                    p++;
                }

                // Process decimal portion backward...
                while (temp >= s)
                {
                    int i = (int)(*temp - '0');
                    if (i > 0) d += i;
                    d = Math.Div10(d);
                    temp--;
                }
                Mant = Mant + d;
            } // if (HasDigits)


            // Sequence 8. 1*[Exponent]
            // Handle Exponent
            int output = 0;
            if (HasMantDigits)
            {
                //Parse the integer following the 'E'
                int count = Int32.TryParseInteger(p, end, NumberStyles.AllowLeadingSign, out output);
                if (count > 0)
                {
                    p += count;
                }else {
                    return false; //Parse error
                }
            }

            // Sequence escape 9. [WhiteChars][Suffix][ProcessParen][WhiteChars][EOS]
            // Handle other specs and end of stream.
            if (p != end)
            {
                if ((style & NumberStyles.AllowCurrencySymbol) != 0) {
                    // Skip any whitespace preceding the currency symbol
                    while (*p == ' ') p++;
                    int cmp = String.Compare(formatInfo.CurrencySymbol, p);
                    if (cmp > 0) p+=cmp;
                }
                // A closing parenthesis marks the value as negative only when the opening one was
                // seen earlier.
                if (parens && *p == ')') {
                    isNegative = true;
                    p++;
                }
                if (p != end) return false; // Parse error
            }

            // Set the final value
            if (output != 0)
            {
                // Applies the decimal exponent by multiplying with the result of Exponent(). Exp
                // also tracks the magnitude for the range check below.
                Mant = Mant * Exponent(output);
                Exp += output;
            }

            if (isNegative)
            {
                Mant = -Mant;
            }
 
            // Overflow is only looked for when the tracked magnitude goes past ±300, and only an
            // infinite result is treated as overflow. A value that comes out as zero is returned
            // as a success.
            if (Exp > 300 || Exp < -300)
            {
                // The exponent is too large to hold in the double - check and see if 
                // it an overflow or coming out to 0.
                if (Mant == Double.NaN) ovfl = true;
                else if (Mant == Double.PositiveInfinity) ovfl = true;
                else if (Mant == Double.NegativeInfinity) ovfl = true;

                if (ovfl == true) return false;
            }

            // Assign floating point representation of NumberStyles value.
            value = Mant;
            return true;
        } // TryParseDouble

        /// <summary>
        /// Exact literals are used for exponents from -15 to 15. Anything outside that range falls
        /// back to Math.Pow.
        /// </summary>
        private static double Exponent(int iexp)
        {
            double result = 0;
            switch (iexp)
            {
                case -15:
                    result = 1e-15;
                    break;
                case -14:
                    result = 1e-14;
                    break;
                case -13:
                    result = 1e-13;
                    break;
                case -12:
                    result = 1e-12;
                    break;
                case -11:
                    result = 1e-11;
                    break;
                case -10:
                    result = 1e-10;
                    break;
                case -9:
                    result = 1e-9;
                    break;
                case -8:
                    result = 1e-8;
                    break;
                case -7:
                    result = 1e-7;
                    break;
                case -6:
                    result = 1e-6;
                    break;
                case -5:
                    result = 1e-5;
                    break;
                case -4:
                    result = 1e-4;
                    break;
                case -3:
                    result = 1e-3;
                    break;
                case -2:
                    result = 1e-2;
                    break;
                case -1:
                    result = 1e-1;
                    break;
                case 0:
                    result = 1;
                    break;
                case 1:
                    result = 1e1;
                    break;
                case 2:
                    result = 1e2;
                    break;
                case 3:
                    result = 1e3;
                    break;
                case 4:
                    result = 1e4;
                    break;
                case 5:
                    result = 1e5;
                    break;
                case 6:
                    result = 1e6;
                    break;
                case 7:
                    result = 1e7;
                    break;
                case 8:
                    result = 1e8;
                    break;
                case 9:
                    result = 1e9;
                    break;
                case 10:
                    result = 1e10;
                    break;
                case 11:
                    result = 1e11;
                    break;
                case 12:
                    result = 1e12;
                    break;
                case 13:
                    result = 1e13;
                    break;
                case 14:
                    result = 1e14;
                    break;
                case 15:
                    result = 1e15;
                    break;
                default:
                    result = Math.Pow(10, iexp);
                    break;
            }
            return result;
        }

        public TypeCode GetTypeCode () {
            return TypeCode.Double;
        }


        /*
           IConvertible
        */


        char IConvertible.ToChar(IFormatProvider provider) {
            throw new InvalidCastException();
        }

        DateTime IConvertible.ToDateTime(IFormatProvider provider) {
            throw new InvalidCastException();
        }

        string IConvertible.ToString(IFormatProvider provider) {
            return ToString("G", provider);
        }
    }
    // This abstract class is the base class for enumerations.
    //
    //
    public abstract class Enum : ValueType {

        /// <summary>
        /// Folds the 64-bit unboxed value into 32 bits by XORing its high and low halves. For
        /// example, 0x1_00000002 hashes to 1^2=3.
        /// </summary>
        public override int GetHashCode()
        {
            long l = UnboxValue();
            int i = (int)l ^ (int)(l >> 32);
            return i;
        } //GetHashCode

        // Must be of the same Type
        public override unsafe bool Equals (Object other) {
            if (other != null) {
                if (m_rttHandle == other.m_rttHandle) {
                    long l = UnboxValue();
                    long otherl = other.UnboxValue();

                    if (l == otherl) {
                        return true;
                    }
                }
            }

            return false;
        } //Equals

        // Gets the underlying type code of this enum
        public static unsafe Type GetUnderlyingType (Type enumType) {
            if (enumType == null) {
                AppDomain.ThrowArgumentNullException();
            }
            
            Type baseType = typeof(ValueType);

            void* pMDClass = TypeInternal.GetTypeInfoFromType(enumType);
            int etype = TypeInternal.GetTypeEnum(pMDClass);
            switch(etype){
                case 4: // sbyte
                    baseType = typeof(SByte);
                    break;
                case 5: // byte
                    baseType = typeof(Byte);
                    break;
                case 6: // short
                    baseType = typeof(Int16);
                    break;
                case 7: // ushort
                    baseType = typeof(UInt16);
                    break;
                case 8: // int
                    baseType = typeof(Int32);
                    break;
                case 9: // uint
                    baseType = typeof(UInt32);
                    break;
                case 10: // long
                    baseType = typeof(Int64);
                    break;
                case 11: // ulong
                    baseType = typeof(UInt64);
                    break;
                default:
                    AppDomain.ThrowNotSupportedException();
                    break;
            }           
            
            return baseType;
        } //GetUnderlyingType

        // Gets the name of the constant represented by value in enumType.
        public static unsafe String GetName (Type enumType, Object value) {
            if (enumType == null || value == null) {
                AppDomain.ThrowArgumentNullException();
            }

            void* pMDClass = TypeInternal.GetTypeInfoFromType(enumType);
            int etype = TypeInternal.GetTypeEnum(pMDClass);
            void* pRTTHandle = value.m_rttHandle;
            int valueetype = TypeInternal.GetTypeEnum(pRTTHandle);

            // The value must have the same element type as enumType. If the value is itself an
            // enum (flag 4), it must also be exactly that enum type.
            if (etype != valueetype) {
                AppDomain.ThrowArgumentException();
            }
            if ((TypeInternal.GetTypeInfoFlags(pRTTHandle) & 4) == 4 && pMDClass != pRTTHandle) {
                AppDomain.ThrowArgumentException();
            }
          
            long lValue = value.UnboxValue();

            byte *utf8NameBytes = null;
            int   byteCount     = 0;
            bool  fIsAnsi       = false;

            // Linear search through the literal fields. The first field whose value matches wins,
            // so for duplicate values the earliest declared name is returned.
            int length = TypeInternal.GetFieldAmount(pMDClass);
            for (int i = 0; i < length; i ++) {
                void* fieldll = TypeInternal.GetFieldInfo(pMDClass, i);

                long lFieldValue = 0;
                if (FieldInfoInternal.GetLiteral(fieldll, ref lFieldValue)) {
                    if (lValue == lFieldValue) {
                        utf8NameBytes = FieldInfoInternal.GetName(fieldll, ref byteCount, ref fIsAnsi);
                        break;
                    }
                }
            }

            // Return an empty string if not found
            string result = "";
            // byteCount stays 0 when no field matches, so an unmatched value gives an empty string
            // rather than null.
            if (byteCount > 0) {
                if (fIsAnsi) {
                    result = GCInternal.NewAnsi((sbyte*)utf8NameBytes, (uint)byteCount);
                } else {
                    result = new String((sbyte*)utf8NameBytes, 0, byteCount, System.Text.Encoding.UTF8);
                }
            }
            return result;
        } //GetName

        // Returns a value indicating whether value is a valid member
        // of enumType.
        public static unsafe bool IsDefined(Type enumType, Object value) {
            if (enumType == null) {
                throw new ArgumentNullException();
            }

            if (enumType.IsEnum == false)
                throw new ArgumentException();

            // Checks membership against enumType. A value whose type does not match enumType
            // throws ArgumentException inside GetName.
            if (GetName(enumType, value).Length > 0)
                return true;
            else
                return false;
        }

        // Converts a given value to an enum of the specified type.
        public static unsafe Object ToObject(Type enumType, Object value) {
            if (value == null) {
                AppDomain.ThrowArgumentNullException();
            }
            
            void* pMDClass = TypeInternal.GetTypeInfoFromType(enumType);
            // Flag 4 on the type info marks an enum, and only enums can be targets here.
            if ((TypeInternal.GetTypeInfoFlags(pMDClass) & 4) == 0) {
                AppDomain.ThrowArgumentException();
            }
          
            // Allocates a box of the enum type and stores the value's 64-bit integral value in it.
            // No range check is done against the enum's underlying type.
            Object o = GCInternal.Newobj(pMDClass);

            long lValue = value.UnboxValue();
            o.BoxValue(lValue);

            return o;
        } //ToObject

        // A helper to return the field info & literal value of an element in the field considering the input
        // value to be a enum value.
        private static unsafe void* GetEnumFieldInfo(Object val, out long literalValue) {
            void* pRTTHandle = val.m_rttHandle;
            if ((TypeInternal.GetTypeInfoFlags(pRTTHandle) & 4) != 4) {
                AppDomain.ThrowArgumentException();
            }
          
            long lValue = val.UnboxValue();

            literalValue = lValue;

            int length = TypeInternal.GetFieldAmount(pRTTHandle);

            for (int i = 0; i < length; i ++) {
                void* fieldInfo = TypeInternal.GetFieldInfo(pRTTHandle, i);

                long lFieldValue = 0;
                if (FieldInfoInternal.GetLiteral(fieldInfo, ref lFieldValue)) {
                    if (lValue == lFieldValue) {
                        return fieldInfo;
                    }
                }
            }

            return null;
        } //GetEnumFieldInfo

    } //class Enum
}
