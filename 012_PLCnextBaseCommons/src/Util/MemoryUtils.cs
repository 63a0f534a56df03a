using System;

namespace PLCnextBase.Commons.Util
{
    /// <summary>
    /// Byte-by-byte helpers for raw memory; callers must make sure both regions hold at least size
    /// bytes.
    /// </summary>
    public class MemoryUtils
    {
        #region public methods
        /// <summary>
        /// Copies a given amount of bytes from one memory location to another.
        /// </summary>
        /// <param name="dst">Target memory buffer.</param>
        /// <param name="src">Source memory buffer.</param>
        /// <param name="size">Size of the memory buffer in byte.</param>
        public unsafe static void Memcpy(void* dst, void* src, uint size)
        {
            byte* d = (byte*)dst;
            byte* s = (byte*)src;

            // Copies forward, so overlapping regions where dst is after src get overwritten source
            // bytes.
            for (int i = 0; i < size; i++)
            {
                *d = *s;
                s++;
                d++;
            }
        }

        /// <summary> 
        /// Compares two memory buffers of a given size.
        /// </summary>
        /// <param name="p1">First memory buffer.</param>
        /// <param name="p2">Second memory buffer.</param>
        /// <param name="size">Size of the memory buffers in byte.</param>
        /// <returns>-1: lowerThan, 0: equal, 1: greaterThan</returns>
        public unsafe static int Memcmp(void* p1, void* p2, uint size)
        {
            byte* b1 = (byte*)p1;
            byte* b2 = (byte*)p2;

            // Bytes are compared as unsigned; size 0 returns 0.
            for (int i = 0; i < size; i++)
            {
                if (*b1 < *b2)
                    return -1;

                if (*b1 > *b2)
                    return 1;

                b2++;
                b1++;
            }

            return 0;
        }

        /// <summary>
        /// Initializes a given memory region with a given byte value.
        /// </summary>
        /// <param name="dst">Memory region.</param>
        /// <param name="val">Byte value to initialize with.</param>
        /// <param name="size">Number of initialized bytes.</param>
        public unsafe static void Memset(void* dst, int val, uint size)
        {
            byte* d = (byte*)dst;
            for (int i = 0; i < size; i++)
            {
                *d = (byte)val;
                d++;
            }
        }
        #endregion
    }
}
