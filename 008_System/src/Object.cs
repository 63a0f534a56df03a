/*
 * Defines the root object type, whose behaviour hangs off the runtime type handle m_rttHandle. It
 * provides the virtual slots for ToString, Equals, Finalize and GetHashCode, along with GetType
 * and static equality helpers. ToString and the name helpers turn a handle into text in two steps:
 * they first peel pointer and array wrappers into a suffix through CreatePtrArrayExt, then read
 * the namespace and name bytes and decode them as ASCII or UTF-8. UnboxValue and BoxValue move the
 * payload of a boxed primitive to and from an Int64, chosen by element type or by value size, so
 * callers can handle each small primitive through one width.
 */
using System;

using Eclr.Internal;

namespace System {
    public partial class Object 
    {
        /// <summary>
        /// Pointer to this object's runtime type information; type queries, naming and boxing all
        /// read it.
        /// </summary>
        internal unsafe void *m_rttHandle;
        //
        // Instance VSLOTS
        //

        [Export]
        [Vslot(0)] private void VslotUnused() { AppDomain.ThrowExecutionEngineException(); }

        /// <summary>
        /// The default text is the full type name plus any pointer or array suffix, so an int array
        /// gives the element's full name followed by "[]".
        /// </summary>
        [Vslot(1)] 
        public virtual unsafe String ToString() { return CreateFullNameExt(m_rttHandle); }

        [Vslot(2)]
        public virtual bool Equals(object other)
        {
            // With both operands typed as object, == compares references, so the base Equals is
            // identity.
            if (this == other)
                return true;
                
            return false;
        }
    
        [Vslot(3)] 
        [Export] 
        protected virtual void Finalize() 
        {
        }

        /// <summary>
        /// The hash is the address of the m_rttHandle field inside this object, taken while fixed
        /// pins it and truncated to int.
        /// </summary>
        [Vslot(4)]
        public virtual unsafe int GetHashCode()
        {
            // this does not provide any guarantees of uniqueness
            fixed (void **pThis = &m_rttHandle)
            {
                return (int)(pThis);
            }
        }

        [SkipLocalRoot]
        public unsafe Type GetType()
        {
            // A non-null result from GetNullableType replaces the object's own handle, and the
            // returned Type is built from that handle instead.
            void *type_nullable = TypeInternal.GetNullableType(m_rttHandle);
            if (type_nullable != null) 
            {
                return TypeInternal.GetTypeFromHandle(type_nullable);
            } 
            else 
            {
                return TypeInternal.GetTypeFromHandle(m_rttHandle);
            }           
        }

        //
        // Helper Static Methods
        //

        public static bool Equals(Object objA, Object objB)
        {
            // Covers both the same reference and two nulls, since two nulls compare equal.
            if (objA == objB)
            {
                return true;
            }

            // Exactly one null can never be equal; this test also keeps objA.Equals from being
            // called on null.
            if (objA == null || objB == null)
            {
                return false;
            }
            // Otherwise the result is whatever objA's virtual Equals decides, so the argument
            // order decides which override runs.
            return objA.Equals(objB);
        }

        public static bool ReferenceEquals(Object objA, Object objB) 
        {
            if (objA == objB) 
            {
                return true;
            } 
            return false;
        }


        //
        // Helper Methods
        //

        internal unsafe void* GetRttHandle()    
        {
            return m_rttHandle;
        }

        /// <summary>
        /// Returns the size of one pointer, 4 or 8 bytes.
        /// </summary>
        internal static unsafe int GetObjectSize()
        {
            return sizeof(void *);
        }

        // get the underlying value of this primitive, i.e. (int)value.UnboxValue()
        // works only for primitives that are 1, 2, 4 or 8 bytes in size
        internal unsafe Int64 UnboxValue()
        {
            // The pointer from Unbox is read as the payload; the element type chosen below decides
            // how many bytes are read from it.
            void *objectPtr = Unbox();
            int typeEnum = TypeInternal.GetTypeEnum(m_rttHandle);
            Int64 result = 0;

            // Signed kinds sign-extend and unsigned kinds zero-extend into the Int64: a boxed
            // short -1 gives -1, while a boxed ushort 65535 gives 65535. Boolean is read as a byte
            // and Char as a UInt16.
            switch (typeEnum) 
            {
                case TypeInternal.Enums.CorElementTypeBoolean:
                case TypeInternal.Enums.CorElementTypeU1: 
                    result = *(Byte*)objectPtr;
                    break;
                case TypeInternal.Enums.CorElementTypeI1:
                    result = *(sbyte*)objectPtr;
                    break;
                case TypeInternal.Enums.CorElementTypeI2:
                    result = *(Int16*)objectPtr;
                    break;
                case TypeInternal.Enums.CorElementTypeU2:
                case TypeInternal.Enums.CorElementTypeChar:
                    result =  *(UInt16*)objectPtr;
                    break;
                case TypeInternal.Enums.CorElementTypeI4:
                    result = *(Int32*)objectPtr;
                    break;
                case TypeInternal.Enums.CorElementTypeU4:
                // Floating-point kinds are read as raw bits, not converted: R4 gives its 32-bit
                // pattern zero-extended, and R8 gives its 64-bit pattern.
                case TypeInternal.Enums.CorElementTypeR4:
                    result = *(UInt32*)objectPtr;
                    break;
                case TypeInternal.Enums.CorElementTypeI8:
                case TypeInternal.Enums.CorElementTypeU8:
                case TypeInternal.Enums.CorElementTypeR8:
                    result = *(Int64*)objectPtr;
                    break;
            }
            // Any element type not listed above leaves the result at 0.
            return result;
        }

        /// <summary>
        /// Writes the low bytes of value into the boxed payload, choosing the width from the value
        /// size of this object's type. It reverses UnboxValue for kinds of the same size, and a
        /// size other than 1, 2, 4 or 8 leaves the payload untouched.
        /// </summary>
        internal unsafe void BoxValue(Int64 value)
        {
            void *objectPtr = Unbox();

            switch (TypeInternal.GetValueSize(m_rttHandle)) 
            {
                case 1:
                    *(Byte*)objectPtr = (Byte)value;
                    break;
                case 2:
                    *(UInt16*)objectPtr =  (UInt16)value;
                    break;
                case 4: 
                    *(UInt32*)objectPtr =  (UInt32)value;
                    break;
                case 8:
                    *(Int64*)objectPtr = value;
                    break;
            }
        }

        internal unsafe string ObjectFullName
        {
            get
            {
                return CreateFullName(m_rttHandle);
            }
        }

        internal unsafe static String CreateFullName(void *rttHandle)
        {
            bool isLowNameSpaceHighNameLatin = false;
            int nameSpaceLength = 0;
            byte *nameSpaceBytes = TypeInternal.GetNameSpace(rttHandle, ref nameSpaceLength,
                ref isLowNameSpaceHighNameLatin);

            bool isHighName = false;
            int nameLength = 0;
            byte *nameBytes = TypeInternal.GetName(rttHandle, ref nameLength, ref isHighName);

            //  fast path when both namespace and name are Latin
            if (isLowNameSpaceHighNameLatin && isHighName)
            {
                return String.ConcatDottedAscii(nameSpaceBytes, nameSpaceLength, nameBytes, nameLength);
            }

            // Otherwise both byte runs are decoded as UTF-8 and joined with a dot.
            return String.ConcatDotted(nameSpaceBytes, nameSpaceLength, nameBytes, nameLength,
                System.Text.Encoding.UTF8);
        }

        internal unsafe static String CreateFullNameExt(void *rttHandle)
        {
            String extPtrOrArray;
            // The handle is replaced by the innermost element type, so the name comes from the
            // element and the wrapper suffix is appended after it.
            rttHandle = CreatePtrArrayExt(rttHandle, out extPtrOrArray);

            String full = CreateFullName(rttHandle);
            if (extPtrOrArray != null)
            {
                full = full + extPtrOrArray;
            }
            return full;
        }

        /// <summary>
        /// Builds only the short type name, without the namespace, from the name bytes of the
        /// handle.
        /// </summary>
        internal unsafe static String CreateName(void *rttHandle)
        {
            bool isLatin = false;
            int nameLength = 0;
            sbyte *nameBytesPtr = (sbyte *)TypeInternal.GetName(rttHandle, ref nameLength, ref isLatin);


            // for generic instances we want only the canonical name
            sbyte *nameBytesPtrTrunc = (sbyte *)GCInternal.strrchr((byte *)nameBytesPtr, (int)'+');
            // Example: for the name bytes "A+B" of length 3, the pointer moves past the last '+'
            // by 2 bytes and the length drops to 1, leaving "B".
            if (nameBytesPtrTrunc != null)
            {
                nameBytesPtrTrunc++;
                nameLength -= (int)(nameBytesPtrTrunc - nameBytesPtr);
                nameBytesPtr = nameBytesPtrTrunc;
            }

            // When isLatin is set, the bytes become a single-byte string; otherwise they are
            // decoded as UTF-8.
            if (isLatin)
            {
                return GCInternal.NewAnsi(nameBytesPtr, (UInt32)nameLength);
            }
            else
            {
                return String.CreateUtf8(nameBytesPtr, nameLength);
            }
        }

        internal unsafe static String CreateNameExt(void *rttHandle)
        {
            String extPtrOrArray;
            rttHandle = CreatePtrArrayExt(rttHandle, out extPtrOrArray);

            String full = CreateName(rttHandle);
            if (extPtrOrArray != null)
            {
                full = full + extPtrOrArray;
            }
            return full;
        }

        /// <summary>
        /// Walks from the outer wrapper inward through pointer and array types, prepending "*" or
        /// "[]" at each level, and returns the first handle that is not a wrapper. Prepending puts
        /// the innermost wrapper first: an array of int pointers yields "*[]", so the name reads
        /// Int32*[].
        /// </summary>
        private unsafe static void *CreatePtrArrayExt(void *rttHandle, out String extPtrOrArray)
        {
            // Stays null when the handle is not a wrapper; callers test for null before appending.
            extPtrOrArray = null;

            while ((TypeInternal.GetTypeInfoFlags(rttHandle) & TypeInternal.Flags.WrapperTypeMask) == TypeInternal.Flags.WrapperTypePtrArray)
            {
                int typeEnum = TypeInternal.GetTypeEnum(rttHandle);
                switch (typeEnum)
                {
                    case TypeInternal.Enums.CorElementTypeSzPtr:   // pointer
                        extPtrOrArray = "*" + extPtrOrArray;
                        break;

                    default:   // szarray, mdarray, multiarray: "[]"
                        extPtrOrArray = "[]" + extPtrOrArray;
                        break;
                }
                rttHandle = TypeInternal.GetElementTypeInfo(rttHandle);
            }

            return rttHandle;
        }

        //
        // C++ friends
        //

        [Export]
        internal static void EmptyCall()
        {
        }

    }
}
