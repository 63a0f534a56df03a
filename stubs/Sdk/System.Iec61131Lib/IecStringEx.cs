// Stand-in for the embedded CLR SDK's System.Iec61131Lib.IecStringEx: an IEC STRING header
// {maximumLength, currentLength} whose characters (single bytes, zero-terminated) follow it in
// place, inside the storage of the string type that holds it (e.g. a STRING[80] of 86 bytes).
using System.Runtime.CompilerServices;
using System.Text;

namespace System.Iec61131Lib
{
    /// <summary>
    /// IEC STRING header with its text in place right after it
    /// </summary>
    public unsafe struct IecStringEx
    {
        /// <summary>
        /// Capacity in characters; zero until the owning string type sets it
        /// </summary>
        public short maximumLength;

        /// <summary>
        /// Current length in characters
        /// </summary>
        public short currentLength;

        /// <summary>
        /// True when the string holds no characters
        /// </summary>
        public bool IsEmpty
        {
            get { return currentLength == 0; }
        }

        /// <summary>
        /// Address of the characters, right after the header
        /// </summary>
        public byte* GetIecString()
        {
            return (byte*)Unsafe.AsPointer(ref this) + sizeof(IecStringEx);
        }

        /// <summary>
        /// Makes the string empty
        /// </summary>
        public void Empty()
        {
            currentLength = 0;
            if (maximumLength > 0)
            {
                GetIecString()[0] = 0;
            }
        }

        /// <summary>
        /// Sets the text, cut to the capacity
        /// </summary>
        public void Init(string value)
        {
            Init(value, true);
        }

        /// <summary>
        /// Sets the text; a text longer than the capacity is cut when truncate is true, and leaves
        /// the string unchanged otherwise
        /// </summary>
        public void Init(string value, bool truncate)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? "");
            if (bytes.Length > maximumLength && !truncate)
            {
                return;
            }
            int length = Math.Min(bytes.Length, (int)maximumLength);
            Set(bytes, length);
        }

        /// <summary>
        /// Copies a zero-terminated text into dst, cut to dst's capacity
        /// </summary>
        public static void Copy(byte* src, ref IecStringEx dst)
        {
            int length = 0;
            while (src[length] != 0 && length < dst.maximumLength)
            {
                length++;
            }
            dst.Set(new ReadOnlySpan<byte>(src, length).ToArray(), length);
        }

        public override string ToString()
        {
            return Encoding.UTF8.GetString(GetIecString(), currentLength);
        }

        private void Set(byte[] bytes, int length)
        {
            if (maximumLength <= 0)
            {
                currentLength = 0;
                return;
            }
            byte* chars = GetIecString();
            for (int i = 0; i < length; i++)
            {
                chars[i] = bytes[i];
            }
            chars[length] = 0;
            currentLength = (short)length;
        }
    }
}
