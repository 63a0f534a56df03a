// Stand-in for the embedded CLR SDK's EclrHelper.any.IecStringUtil: text in and out of the IEC
// STRING (or the byte array) behind an ANY.
using System;
using System.Iec61131Lib;
using System.Text;

namespace EclrHelper.any
{
    /// <summary>
    /// Text of the variable behind an ANY
    /// </summary>
    public static class IecStringUtil
    {
        /// <summary>
        /// The text of an IEC STRING; of any other variable (an ARRAY OF BYTE), its bytes up to the
        /// first zero byte, as UTF-8
        /// </summary>
        public static unsafe string GetStringFromAny(ref Any source)
        {
            if (IecType.IsString(IecType.FromHandle(source.pRuntimeTypeHandle)))
            {
                return ((IecStringEx*)source.pValue)->ToString();
            }
            byte* bytes = (byte*)source.pValue;
            int length = 0;
            while (length < source.nLength && bytes[length] != 0)
            {
                length++;
            }
            return Encoding.UTF8.GetString(bytes, length);
        }

        /// <summary>
        /// Writes the text into the IEC STRING, or as UTF-8 into any other variable (an ARRAY OF
        /// BYTE), zero-terminated when there is room; length is set to the bytes written. Throws
        /// a CodeBasedException (259) when the text does not fit.
        /// </summary>
        public static unsafe void WriteStringToAny(ref Any target, string text, ref int length)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            if (IecType.IsString(IecType.FromHandle(target.pRuntimeTypeHandle)))
            {
                IecStringEx* iecString = (IecStringEx*)target.pValue;
                if (bytes.Length > iecString->maximumLength)
                {
                    throw new CodeBasedException("The text does not fit into the result variable", json.EclrJsonException.ParameterTooSmall);
                }
                iecString->Init(text);
            }
            else
            {
                if (bytes.Length > target.nLength)
                {
                    throw new CodeBasedException("The text does not fit into the result variable", json.EclrJsonException.ParameterTooSmall);
                }
                byte* data = (byte*)target.pValue;
                for (int i = 0; i < bytes.Length; i++)
                {
                    data[i] = bytes[i];
                }
                if (bytes.Length < target.nLength)
                {
                    data[bytes.Length] = 0;
                }
            }
            length = bytes.Length;
        }
    }
}
