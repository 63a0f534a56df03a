/*
 * Wraps the runtime's garbage-collected heap. The managed helpers forward to the private native
 * declarations further down, passing AppDomain.GCHeapHandle as the heap and null as the method
 * frame. The boxing helpers allocate an object for a type handle and copy raw value bytes into the
 * memory just past the object's m_rttHandle field. This assumes that the payload begins one
 * pointer after the handle, or two pointers for BoxStruct64. BoxNullable and UnboxNullable convert
 * between a Nullable buffer, whose HasValue flag byte sits right after the value, and a box. One
 * lazily created nullBox40 object is shared by the null results of small nullable types.
 */
namespace System {
    using Eclr.Internal;

    [Native]
    internal static partial class GCInternal {
        [Managed]
        static object nullBox40;

        [Managed]
        public static unsafe void Collect() {
            collect(AppDomain.GCHeapHandle);
        }

        [Managed]
        public static unsafe int GetTotalMemory() {
            return totalMemory(AppDomain.GCHeapHandle);
        }

        // Convenience methods to simplify common object allocation tasks.
        [Managed][SkipLocalRoot]
        public static unsafe Object Newobj(void* rtthandle) {
            return newobj3(AppDomain.GCHeapHandle, rtthandle, null);
        }

        [Managed][SkipLocalRoot]
        public static unsafe Object Newclass(void* rtthandle) {
            return newclass(AppDomain.GCHeapHandle, rtthandle, null);
        }

        [Managed][SkipLocalRoot]
        public static unsafe Array Newarr(void* rttArrayHandle, int elements) {
            return newarr4(AppDomain.GCHeapHandle, rttArrayHandle, (uint)elements, null);
        }

        [Managed][SkipLocalRoot]
        public static unsafe String Newstr(UInt32 count) {
            return newstr4(AppDomain.GCHeapHandle, count, null);
        }

        [Managed][SkipLocalRoot]
        internal static unsafe String Newstr(Char* pChars, UInt32 count) {
            // The count becomes an end pointer for the range overload of newstr4, so Newstr(p, 3)
            // covers p[0] through p[2].
            return newstr4(AppDomain.GCHeapHandle, pChars, pChars + count, null);
        }

        [Managed][SkipLocalRoot]
        internal static unsafe String Newstr(Char* pChars, Char* pEnd) {
            return newstr4(AppDomain.GCHeapHandle, pChars, pEnd, null);
        }
        
        [Managed][SkipLocalRoot]
        internal static unsafe string NewAnsi(sbyte* pValue, uint length) {
            // Allocates a string of length characters before strinit fills it from the byte
            // buffer; if allocation yields null, strinit is skipped and null is returned.
            string str = newstr4(AppDomain.GCHeapHandle, length, null);
            if (str != null) {
                strinit(str, pValue);
            }
            return str;
        }

        [Managed][SkipLocalRoot]
        internal static unsafe Object BoxNullable(void* rtthandle, Byte* pNullable, int valueSize, int valueAlign) {
            // The HasValue flag is the byte right after valueSize bytes of value, so for a 4-byte
            // value it sits at offset 4; a zero flag means the nullable boxes to null.
            Byte *pFlag = pNullable + valueSize;
            if (*pFlag != 0)
            {
                Object ret = newobj3(AppDomain.GCHeapHandle, rtthandle, null);
                fixed (void **o = &ret.m_rttHandle)
                {
                    // The payload starts one pointer past m_rttHandle. When the value's alignment
                    // exceeds the pointer size, 4 more bytes are skipped, e.g. an 8-aligned value
                    // with 4-byte pointers.
                    byte *p = (byte *)(o + 1);
                    if (valueAlign > sizeof(void *)) p += 4;

                    // A size that differs from the alignment, such as a 12-byte struct aligned to
                    // 4, is copied in bulk; otherwise the value is treated as one primitive of 1,
                    // 2, 4 or 8 bytes and moved with a single typed store.
                    if (valueSize != valueAlign) {
                        memcpy(p, pNullable, (uint)valueSize);
                    } else if (valueSize == sizeof(Byte)) {
                        *(Byte*)p = *pNullable;
                    } else if (valueSize == sizeof(Int16)) {
                        *(Int16*)p = *(Int16*)pNullable;
                    } else if (valueSize == sizeof(Int32)) {
                        *(Int32*)p = *(Int32*)pNullable;
                    } else if (valueSize == sizeof(Int64)) {
                        *(Int64*)p = *(Int64*)pNullable;
                    }
                    // A 1 is written right after the copied value, so the box carries the same
                    // value-plus-flag layout as the Nullable.
                    p += valueSize;
                    *p = 1;  // Nullable<T>.HasValue = true
                }
                return ret;
            }
            else
            {
                return null;
            }
        }

        [Managed][SkipLocalRoot]
        internal static unsafe Object UnboxNullable(Object box, void* nullableType) {
            if (box != null)
            {
                // A box already typed as the nullable type is returned unchanged; any other box
                // must hold the nullable's underlying type.
                if (box.m_rttHandle != nullableType)
                {
                    // A mismatch with GetNullableType throws InvalidCastException. On a match, the
                    // byte after the value inside the caller's own box is set to 1, so the same
                    // object can then be read as a Nullable with HasValue true.
                    if (TypeInternal.GetNullableType(nullableType) != box.m_rttHandle) AppDomain.ThrowInvalidCastException();
                    int size = TypeInternal.GetValueSize(box.m_rttHandle);
                    byte *p = (byte *)box.Unbox();
                    p += size;
                    *p = 1;  // Nullable<T>.HasValue = true
                }
                return box;
            }
            else
            {
                // For a null box, nullable types no larger than NullBuffer minus 4 bytes share
                // nullBox40, while larger ones get a new object of the nullable type.
                if (TypeInternal.GetSize(nullableType) <= sizeof(NullBuffer) - 4)
                {
                    if (nullBox40 == null)
                    {
                        // nullBox40 is allocated as a NullBuffer through its type info, so its
                        // size is NullBuffer's size whichever nullable type first requested it.
                        void *ptiNullBox = TypeInternal.GetTypeInfoFromType(typeof(NullBuffer));
                        nullBox40 = newobj3(AppDomain.GCHeapHandle, ptiNullBox, null);
                    }
                    // This is a local static shared amongst all types, but if we return bytes, the user can
                    // actually WRITE to the local static buffer by accidentally using a ref to the box.Unbox pointer.
                    return nullBox40;
                }
                return newobj3(AppDomain.GCHeapHandle, nullableType, null);
            }
        }

        [Managed][SkipLocalRoot]
        internal static unsafe Object BoxStruct(void* rtthandle, Byte* pStruct, int valueSize) {
            Object ret = newobj3(AppDomain.GCHeapHandle, rtthandle, null);
            fixed (void** o = &ret.m_rttHandle)
            {
                // Copies valueSize bytes starting one pointer past the type handle, the same
                // payload offset BoxNullable uses before any alignment padding.
                memcpy(o + 1, pStruct, (uint)valueSize);
            }
            return ret;
        }

        [Managed][SkipLocalRoot]
        internal static unsafe Object BoxStruct64(void* rtthandle, Byte* pStruct, int valueSize) {
            Object ret = newobj3(AppDomain.GCHeapHandle, rtthandle, null);
            fixed (void** o = &ret.m_rttHandle)
            {
                // Copies starting two pointers past the handle, one pointer further than
                // BoxStruct, e.g. at byte offset 8 with 4-byte pointers.
                memcpy(((byte *)o)+2 * sizeof(void *), pStruct, (uint)valueSize);
            }
            return ret;
        }

        [Managed]
        internal static unsafe void LocRootEnter() {
            locRootEnter2(AppDomain.GCHeapHandle, null);
        }

        [Managed]
        internal static unsafe void LocRootLeave() {
            locRootLeave2(AppDomain.GCHeapHandle, null);
        }

        [Managed]
        internal static unsafe void LocRootLeaveO(Object obj) {
            // Unlike LocRootLeave, this leave variant also gives the native side the object obj
            // along with the heap.
            locRootLeave3(AppDomain.GCHeapHandle, obj, null);
        }

        [Managed]
        internal static unsafe void AssignRef() {
            assignRef(AppDomain.GCHeapHandle);
        }

        // Native method declarations

        private static unsafe Object newobj3(void* pGcHeap, void* rtthandle, void* pMethodFrame) {
            return null;
        }

        private static unsafe Object newclass(void* pGcHeap, void* rtthandle, void* pMethodFrame) {
            return null;
        }

        private static unsafe Array newarr4(void* pGcHeap, void* rttArrayHandle, UInt32 elements, void* pMethodFrame) {
            return null;
        }

        private static unsafe String newstr4(void* pGcHeap, UInt32 count, void* pMethodFrame) {
            return null;
        }

        private static unsafe String newstr4(void* pGcHeap, char* pStart, char* pEnd, void* pMethodFrame) {
            return null;
        }

        public static unsafe void memcpy(void* dst, void* src, uint size) {
        }

        public static unsafe void memmove(void* dst, void* src, uint size) {
        }

        public static unsafe void memset(void* dst, int c, uint size) {
        }

        public static unsafe int memcmp(void* buf1, void* buf2, uint size) {
            return 0;
        }

        internal static unsafe String GetLocalString(void *pObj, String obj, int length) {
            return null;
        }

        internal static unsafe byte[] GetLocalByteArray(void* pLocalData, byte[] obj, int length) {
            return null;
        }

        public static unsafe Object GetObjectByRef(void* pRef) {
            return null;
        }

        public static unsafe void SetObjectByRef(void* pRef, Object val) {
        }

        public static unsafe byte* strchr(byte* str, int c) {
            return null;
        }

        public static unsafe byte* strrchr(byte* str, int c) {
            return null;
        }

        public static unsafe byte* strstr(byte* str, byte* tstr) {
            return null;
        }

        public static unsafe void strinit(string str, sbyte *init) {
        }

        public static unsafe void charinit(char* pstr, sbyte* init, int count) {
        }

        /// <summary>
        /// Double.TryParseDouble reads a string's characters through this pointer, bounded by the
        /// string's m_len.
        /// </summary>
        public static unsafe char *charbuffer(string str) {
            return null;
        }

        internal static unsafe byte *arraybuffer(Array arr) {
            return null;
        }

        public static unsafe int IndexOf(char* pstr, int startIndex, int count, char c) {
            return -1;
        }

        public static unsafe void CharInit(char* pstr, int count, char c) {
        }

        private static unsafe void collect(void* pGcHeap) {
        }

        private static unsafe int totalMemory(void* pGcHeap) {
            return 0;
        }

        public static unsafe int collectionCount(void* pGcHeap) {
            return 0;
        }

        public static unsafe void suppressFinalize2(void* pGcHeap, object o) {
        }

        private static unsafe void locRootEnter2(void* pGcHeap, void* pMethodFrame) {
        }

        private static unsafe void locRootLeave2(void* pGcHeap, void* pMethodFrame) {
        }

        private static unsafe void locRootLeave3(void* pGcHeap, object resObj, void* pMethodFrame) {
        }

        internal static unsafe void assignRef(void* pGcHeap) {
        }

        internal static void assignRef2() {
        }

        internal static unsafe void setDump(void *pGcHeap, bool set) {
        }
    }
}
