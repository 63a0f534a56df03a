using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

using GCHandlePool = Eclr.Internal.GCHandlePool;
using SkipBoundaryCheck = Eclr.Internal.SkipBoundaryCheckAttribute;

namespace System {

	/// <summary>
	/// Array is unique in that its object handle |is| an array of sorts. In other words, the
	/// CLR holds arrays in a contiguous array of their element types. 
	/// </summary>
	public abstract partial class Array : ICloneable, IList {

        /// <summary>
        /// This field holds the length of the array.
        /// </summary>
        internal unsafe void* m_length;

        #region Any helpers

		/// <summary>
		/// Returns a value indicating if this array type is object array.
		/// </summary>
		/// <returns>True if it is object arrays.</returns>
		unsafe bool IsObjectArray() {
			// Check using the internal type info.
			// Do it fast, the element type info should already be in cache.
			int typeInfoFlags = TypeInternal.GetTypeInfoFlags(TypeInternal.GetElementTypeInfo(m_rttHandle));
			// Bit 16 of the element type's flags marks a reference (object) element type; every
			// object-array test in this file uses it.
			if ((typeInfoFlags & 16) == 0) {
				return false;
			}
			return true;
		}

		private static unsafe bool IsObjectArray(void* elementType) {
			// Check using the internal type info.
			// Do it fast, the element type info should already be in cache.
			int typeInfoFlags = TypeInternal.GetTypeInfoFlags(elementType);
			if ((typeInfoFlags & 16) == 0) {
				return false;
			}

			return true;
		}

		#endregion

		#region Clone

		/// <summary>
		/// Clone the array using a simple memcpy call.
		/// </summary>
		/// <returns>The cloned array.</returns>
		public unsafe object Clone() {
			int length = (int) m_length;

			// The new array has the same runtime type and length, so a raw byte copy of length *
			// elementSize fills it exactly, e.g. 10 ints copy 40 bytes.
			Array result = GCInternal.Newarr(m_rttHandle, length);
			// Call the specialized get-element-size function, it will be faster than using Buffer.ElementSize(Array array).
			//
			// Note: We are calling specialized  helpers GetValueSize and GetElementTypeInfo here for 
			// the sake of performance. Other values should use the other methods of `TypeInternal'.
			int elementSize = TypeInternal.GetValueSize(TypeInternal.GetElementTypeInfo(m_rttHandle));
			byte *destBuffer = result.Begin();
			byte *sourceBuffer = Begin();
			// For object arrays this copies references, so the clone is shallow.
			GCInternal.memcpy(destBuffer, sourceBuffer, (uint)(length * elementSize));
			return result;
		}

		#endregion

		#region ICollection

		/// <summary>
		/// Gets the number of elements in the collection.
		/// </summary>
		/// <value>The count.</value>
		unsafe int ICollection.Count {
			get { 
				return (int) m_length;
			}
		}
		
		/// <summary>
		/// Gets a value indicating whether this instance is synchronized (thread-safe).
		/// </summary>
		/// <value>If synchronized, returns <c>true</c>; otherwise, <c>false</c>.</value>
		public bool IsSynchronized {
			get {
				return false;
			}
		}

		/// <summary>
		/// Gets the synchronization point of the collection.
		/// </summary>
		/// <value>The root of the synchronization.</value>
		public object SyncRoot {
			get {
				return this;
			}
		}

		/// <summary>
		/// Copies the collection to the array.
		/// </summary>
		/// <param name="array">The array.</param>
		/// <param name="index">The index.</param>
		public void CopyTo(Array array, int index) {
			// Copy performs all range and type checks, so an undersized target throws before
			// anything is written.
			Copy(this, 0, array, index, this.Length);
		}
		
		/// <summary>
		/// Gets the enumerator of the collection.
		/// </summary>
		/// <returns>IEnumerator.</returns>
		public IEnumerator GetEnumerator() {
			return new ArrayEnumerator(this);
		}

		#endregion


        #region IList Members

		/// <summary>
		/// Gets a value indicating whether the IList has a fixed size.
		/// In Silverlight, all arrays have a fixed size.
		/// Always returns true.
		/// </summary>
		public bool IsFixedSize {
			get {
				return true;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the IList is read-only.
		/// Always returns false.
		/// </summary>
		public bool IsReadOnly {
			get {
				return false;
			}
		}

		/// <summary>
		/// Gets or sets the object handle at the specified index.
		/// </summary>
		object IList.this[int index] {
			get {
				return GetValue(index);
			}
			
			set {
				SetValue(value, index);
			}
		}
		
		/// <summary>
		/// Simply calls new not supported exceptions.
		/// </summary>
		int IList.Add(object value) {
			throw new NotSupportedException();
		}

		/// <summary>
		/// Resets the collection to all-0.
		/// </summary>
		void IList.Clear() {
			// Clearing zeroes every element: null for references, all-zero bits for value types.
			Clear(this, 0, this.Length);
		}
		
		/// <summary>
		/// Checks if the array contains the given object handle.
		/// </summary>
		/// <param name="value">The object to find.</param>
		/// <returns>True if it contains this object.</returns>
		bool IList.Contains(object value) {
			return Array.IndexOf(this, value) >= 0;
		}

		/// <summary>
		/// Gets the first index of the given object handle.
		/// </summary>
		/// <param name="value">The object to find.</param>
		/// <returns>The index.</returns>
		int IList.IndexOf(object value) {
			return Array.IndexOf(this, value);
		}

		/// <summary>
		/// Simply calls new not supported exceptions.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <param name="value">The value.</param>
		void IList.Insert (int index, object value) {
			throw new NotSupportedException();
		}

		/// <summary>
		/// Simply calls new not supported exceptions.
		/// </summary>
		/// <param name="value">The value.</param>
		void IList.Remove(object value) {
			throw new NotSupportedException();
		}

		/// <summary>
		/// Simply calls new not supported exceptions.
		/// </summary>
		/// <param name="index">The index.</param>
		void IList.RemoveAt(int index) {
			throw new NotSupportedException();
		}

        #endregion

		#region Public properties.

		/// <summary>
		/// Gets the total number of elements in all the dimensions of the Array.
		/// For one dimension, simply returns the length.
		/// </summary>
		/// <value>The length.</value>
		public unsafe int Length {
			get {
				return (int) m_length;
			}
		}

		/// <summary>
		/// Gets the total number of elements in all the dimensions of the Array.
		/// For one dimension, simply returns the length.
		/// </summary>
		/// <value>The length.</value>
		public long LongLength {
			get {
				return Length;
			}
		}

		/// <summary>
		/// Gets the rank (number of dimensions) of the Array.
		/// Our Array will always return 1 as the rank.
		/// </summary>
		/// <value>The rank.</value>
		public int Rank {
			get {
				return 1;
			}
		}

		#endregion

		#region Public methods.

		/// <summary>
		/// Searches a 1-D sorted array for a value, using a binary search algorithm.
		/// </summary>
		/// <param name="array">The array to search.</param>
		/// <param name="value">The value to search for.</param>
		/// <returns>
		/// The index of the specified <i>value</i> in the specified array, 
		/// if <i>value</i> is found. If an exact match is not found,
		/// the method returns a negative number; you can apply the bitwise
		/// complement operation (~) to this negative number to get the index
		/// of the element that is larger than the search value. When this method
		/// returns, the index is always non-negative. If <i>value</i> is not
		/// found and <i>value</i> is less than one or more elements in <i>array</i>,
		/// this method returns the  the bitwise complement of the index of the
		/// first element that is larger than <i>value</i>. If <i>value</i> is not found
		/// and <i>value</i> is greater than all elements in <i>array</i>, this method
		/// returns the bitwise complement of (the index of the last element plus 1).
		/// </returns>
		public static int BinarySearch(Array array, object value) {
			return BinarySearch(array, value, Comparer.Default);
		}

		/// <summary>
		/// Searches a 1-D sorted array for a value, using a binary search algorithm.
		/// </summary>
		/// <param name="array">The array to search.</param>
		/// <param name="value">The value to search for.</param>
		/// <param name="comparer">The comparer to be used.</param>
		/// <returns>
		/// The index of the specified <i>value</i> in the specified array, 
		/// if <i>value</i> is found. If an exact match is not found,
		/// the method returns a negative number; you can apply the bitwise
		/// complement operation (~) to this negative number to get the index
		/// of the element that is larger than the search value. When this method
		/// returns, the index is always non-negative. If <i>value</i> is not
		/// found and <i>value</i> is less than one or more elements in <i>array</i>,
		/// this method returns the  the bitwise complement of the index of the
		/// first element that is larger than <i>value</i>. If <i>value</i> is not found
		/// and <i>value</i> is greater than all elements in <i>array</i>, this method
		/// returns the <b>bitwise complement</b> of the size of the <i>array</i>.
		/// </returns>
		public static int BinarySearch(Array array, object value, IComparer comparer) {
			// If the comparer is not specified use default comparer.
			// 
			if (comparer == null) {
				comparer = Comparer.Default;
			}
			return BinarySearch(array, 0, array.Length, value, comparer);
		}

		/// <summary>
		/// Searches a range of elements in a 1-D sorted array for a value, using a binary search algorithm.
		/// </summary>
		/// <param name="array">The array to search.</param>
		/// <param name="index">The starting index of the range to search.</param>
		/// <param name="length">The length of the range to search.</param>
		/// <param name="value">The value to search for.</param>
		/// <returns>
		/// The index of the specified <i>value</i> in the specified array, 
		/// if <i>value</i> is found. If an exact match is not found,
		/// the method returns a negative number; you can apply the bitwise
		/// complement operation (~) to this negative number to get the index
		/// of the element that is larger than the search value. When this method
		/// returns, the index is always non-negative. If <i>value</i> is not
		/// found and <i>value</i> is less than one or more elements in <i>array</i>,
		/// this method returns the  the bitwise complement of the index of the
		/// first element that is larger than <i>value</i>. If <i>value</i> is not found
		/// and <i>value</i> is greater than all elements in <i>array</i>, this method
		/// returns the bitwise complement of (the index of the last element plus 1).
		/// </returns>
		public static int BinarySearch(Array array, int index, int length, object value) {
			return BinarySearch(array, index, length, value, Comparer.Default);
		}

		/// <summary>
		/// Searches a range of elements in a 1-D sorted array for a value, using a binary search algorithm.
		/// </summary>
		/// <param name="array">The array to search.</param>
		/// <param name="index">The starting index of the range to search.</param>
		/// <param name="length">The length of the range to search.</param>
		/// <param name="value">The value to search for.</param>
		/// <param name="comparer">The comparer to be used.</param>
		/// <returns>
		/// The index of the specified <i>value</i> in the specified array, 
		/// if <i>value</i> is found. If an exact match is not found,
		/// the method returns a negative number; you can apply the bitwise
		/// complement operation (~) to this negative number to get the index
		/// of the element that is larger than the search value. When this method
		/// returns, the index is always non-negative. If <i>value</i> is not
		/// found and <i>value</i> is less than one or more elements in <i>array</i>,
		/// this method returns the  the bitwise complement of the index of the
		/// first element that is larger than <i>value</i>. If <i>value</i> is not found
		/// and <i>value</i> is greater than all elements in <i>array</i>, this method
		/// returns the <b>bitwise complement</b> of the size of the <i>array</i>.
		/// </returns>
		public static int BinarySearch(Array array, int index, int length, object value, IComparer comparer) {
			// If the comparer is not specified use default comparer.
			// 
			if (comparer == null) {
				comparer = Comparer.Default;
			}
			// Check the range.
			//
			if (index + length > array.Length) {
				throw new ArgumentOutOfRangeException();
			}
			// Check arguments.
			//
			if (comparer == null || array == null) {
				throw new ArgumentNullException();
			}

			int lo = index;
			int hi= index + length - 1;
            while (lo <= hi) {
				// Shift by one halves the sum; lo + hi stays within int because both are valid
				// indices of the array.
				int i = (lo + hi) >> 1;

                int c = comparer.Compare(array.GetValue(i), value);

                if (c == 0)
                    return i;
                if (c < 0) 
                    lo = i + 1;
                else 
                    hi = i - 1;
            }
            // The complement of the insertion point; e.g. searching 5 in {1,3,7} ends with lo = 2
            // and returns -3.
            return ~lo;
		}

		/// <summary>
		/// Gets the value located at the index.
		/// See overloaded GetValue(int index).
		/// </summary>
		/// <param name="index">The index.</param>
		/// <returns>The value.</returns>
		public object GetValue(long index) {
			// Convert.ToInt32 throws OverflowException for indices outside the int range instead
			// of truncating them.
			return GetValue(Convert.ToInt32(index));
		}

		/// <summary>
		/// Gets the value located at the specified index.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <returns>The value.</returns>
		public unsafe object GetValue(int index) {
			if (index >= (int)m_length || index < 0) {
				AppDomain.ThrowIndexOutOfRangeException();
			}

			// GetElementTypeInfo is a internal built-in function.
			// compile them in function intrinsic processing.
			// If you change this line, do change the compile code
			// in function intrinsics.
			//
			void *elementType = TypeInternal.GetElementTypeInfo(m_rttHandle);
			if (IsObjectArray(elementType)) {
				object[] objectArray = (object[]) (object) this;
				return objectArray[index];
			}
			else {
				// Value-type elements are returned boxed: a fresh object is allocated and the
				// element's bytes copied into it, so changing the box does not touch the array.
				object result = GCInternal.Newobj(elementType);
				int size = TypeInternal.GetSize(elementType);
				// Element offset is size * index, e.g. index 3 of an 8-byte type starts 24 bytes
				// in.
				byte* sourceBuffer = Begin() + size * index;
				GCInternal.memcpy(result.Unbox(), sourceBuffer, (uint)size);
				return result;
			}
		}

		/// <summary>
		/// Gets the value at the specific index without bounds checking, into the passed-in result.
		/// </summary>
		/// <param name="result">The result.</param>
		/// <param name="index">The index.</param>
		/// <returns>System.Object.</returns>
		private unsafe object GetValueUnchecked(object result, int index) {
			// No bounds check and no allocation; the caller supplies a box of the element type and
			// must pass a valid index.
			int size = TypeInternal.GetSize(result.m_rttHandle);
			byte* sourceBuffer = Begin() + size * index;
			GCInternal.memcpy(result.Unbox(), sourceBuffer, (uint) size);
			return result;
		}

		/// <summary>
		/// Sets the element at the specified index.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="index">The index.</param>
		public unsafe void SetValue(object value, int index) {
			if (index >= (int) m_length || index < 0) {
				AppDomain.ThrowIndexOutOfRangeException();
			}

			// We have to get the pointer to the runtime type handle in the array object.
			// We are avoiding any additional function calls in this method.
			void *elementType = TypeInternal.GetElementTypeInfo(m_rttHandle);

			if (IsObjectArray()) {
				// This is the normal object array.
				// Using RTI to do type checks.
				// Object should be null or typeof(value) is its sub classes.
				if (value != null) {
					Type type = TypeInternal.GetTypeFromHandle(elementType);

					// A reference store must be assignable to the element type, otherwise
					// InvalidCastException is thrown and the array is unchanged.
					if (!TypeInternal.IsCastClass(AppDomain.GCHeapHandle, value.GetType(), type)) {
						AppDomain.ThrowInvalidCastException();
					}
				}
				object[] objectArray = (object[]) (object) this;
				objectArray[index] = value;
			}
			else {
				// Value type arrays do not accept null values.
				//
				if (value != null) {
					void *typeInfo = value.m_rttHandle;
					// Normal value types copying.
					//
					// Note: Currently the ECLR compiler is assuming ValueTypes are packed-boxed.
					//
					if (typeInfo == elementType) {
						int size = TypeInternal.GetSize(typeInfo);
						byte *destBuffer = Begin() + size * index;
						void *sourceBuffer = value.Unbox();
						GCInternal.memcpy(destBuffer, sourceBuffer, (uint) size);
					}
					else {
						AppDomain.ThrowArgumentException();
					}
				}
				else {
					// Null cannot be stored into a value-type array.
					AppDomain.ThrowArgumentException();
				}
			}
		}

		/// <summary>
		/// No bounds or type checks; value must already be a box of exactly the element type.
		/// </summary>
		private unsafe void SetValueUnchecked(object value, int index) {
			int size = TypeInternal.GetSize(value.m_rttHandle);
			byte *destBuffer = Begin() + size * index;
			GCInternal.memcpy(destBuffer, value.Unbox(), (uint) size);
		}

		/// <summary>
		/// Clears the the array.
		/// Sets all elements to 0.
		/// </summary>
		/// <param name="array">The array.</param>
		/// <param name="index">The index.</param>
		/// <param name="length">The length.</param>
		public static unsafe void Clear(Array array, int index, int length) {
			if (array == null) {
				AppDomain.ThrowArgumentNullException();
			}

			if (index < 0 || length < 0) {
				AppDomain.ThrowArgumentOutOfRangeException();
			}

			// Index and length were checked non-negative above, so only the upper bound remains;
			// e.g. Length 5, index 3, length 3 throws.
			if (index + length > (int)array.m_length) {
				AppDomain.ThrowArgumentOutOfRangeException();
			}

			// Do not call GetValueSize(object) here. Our native optimizations cannot
			// enter the array directly when GetValueSize(object) is called.

			int size = TypeInternal.GetValueSize(TypeInternal.GetElementTypeInfo(array.m_rttHandle));
			byte *destBuffer = array.Begin() + size * index;
			// Byte count is size * length, e.g. clearing 4 doubles zeroes 32 bytes.
			GCInternal.memset(destBuffer, 0, (uint) (size * length));
		}

		/// <summary>
		/// Gets the number of elements in a specified dimension of the Array.
		/// In Silverlight arrays there is no chopping in the views. We simply
		/// return the length of the array.
		/// </summary>
		/// <param name="dimension">The dimension.</param>
		/// <returns>The length.</returns>
		public unsafe int GetLength(int dimension) {
			// Only dimension 0 exists; negative dimensions are not rejected and also return the
			// length.
			if (dimension > 0) {
				AppDomain.ThrowNotSupportedException();
			}
			return (int)m_length;
		}

		/// <summary>
		/// Gets the number of elements in a specified dimension of the Array.
		/// </summary>
		/// <param name="dimension">The dimension.</param>
		/// <returns>The length.</returns>
		public long GetLongLength(int dimension) {
			return GetLength(dimension);
		}

		/// <summary>
		/// Gets the lower bound of a specified dimension in the Array.
		/// In silverlight, we have only 1 dimension array. So lower bound
		/// is always 0.
		/// </summary>
		/// <param name="dimension">The dimension.</param>
		/// <returns>The lower bound.</returns>
		public int GetLowerBound(int dimension) {
			if (dimension != 0) {
				throw new IndexOutOfRangeException();
			}
			return 0;
		}

		/// <summary>
		/// Gets the upper bound of a specified dimension in the Array.
		/// </summary>
		/// <param name="dimension">The dimension.</param>
		/// <returns>The upper bound.</returns>
		public int GetUpperBound(int dimension) {
			if (dimension != 0) {
				throw new IndexOutOfRangeException();
			}
			// For an empty array the upper bound is -1.
			return Length - 1;
		} 

		/// <summary>
		/// Creates a one-dimensional Array of the specified Type and length.
		/// </summary>
		/// <param name="elementType">The element type.</param>
		/// <param name="length">The length.</param>
		/// <returns>The array.</returns>
		public static unsafe Array CreateInstance(Type elementType, int length) {
			if (elementType == null) {
				AppDomain.ThrowArgumentNullException();
			}
			if (length < 0) {
				AppDomain.ThrowArgumentOutOfRangeException();
			}
			// ECLR will create the array type automatically.
			// Use the current app domain here. Just extracting AppDomainHandle.
			//
			void *rtt = TypeInternal.GetArrayTypeInfoByElement2(AppDomain.CurrentDomain.appDomainHandle, TypeInternal.GetTypeInfoFromType(elementType));
			// A null type-info means the runtime could not build the array type for this element
			// type.
			if (rtt == null) {
				AppDomain.ThrowTypeLoadException();
			}
			return GCInternal.Newarr(rtt, length);
		}

		/// <summary>
		/// Copies a range of elements from an Array starting at the first element and pastes them into another Array starting at the first element.
		/// The length is specified as a 32-bit integer
		/// </summary>
		/// <param name="srcArray">The source array.</param>
		/// <param name="dstArray">The target array.</param>
		/// <param name="length">The length to be copied.</param>
		public static void Copy(Array srcArray, Array dstArray, int length) {
			Copy(srcArray, 0, dstArray, 0, length);
		}

		/// <summary>
		/// Copies a range of elements from an Array starting at the specified source index and pastes them to another Array
		/// starting at the specified destination index. Type checks are done before any element is copied.
		/// </summary>
		/// <param name="srcArray">The source array.</param>
		/// <param name="srcIndex">The source index.</param>
		/// <param name="dstArray">The target array.</param>
		/// <param name="dstIndex">The target index.</param>
		/// <param name="length">The length to be copied.</param>
		public static unsafe void Copy(Array srcArray, int srcIndex, Array dstArray, int dstIndex, int length) {
			if (dstArray == null || srcArray == null) {
				AppDomain.ThrowArgumentNullException();
			}

			if (length < 0 || srcIndex < 0 || dstIndex < 0) {
				AppDomain.ThrowArgumentOutOfRangeException();
			}

			// Written as length > Length - index so the check cannot overflow, e.g. source length
			// 10, srcIndex 8 allows at most 2 elements.
			if (length > (int)dstArray.m_length - dstIndex || length > (int)srcArray.m_length - srcIndex) {
				AppDomain.ThrowArgumentOutOfRangeException();
			}

			void *srcElementType = TypeInternal.GetElementTypeInfo(srcArray.m_rttHandle);
			void *dstElementType = TypeInternal.GetElementTypeInfo(dstArray.m_rttHandle);

			// The element types differ.
			//
			if (srcElementType != dstElementType) {
				// If they are reference typed arrays that don't match exactly,
				// we'll need to type-check every element individually.

				int srcTypeFlags = TypeInternal.GetTypeInfoFlags(srcElementType);
				int dstTypeFlags = TypeInternal.GetTypeInfoFlags(dstElementType);

				// Not both of them are object arrays.
				if (((srcTypeFlags & dstTypeFlags) & 16) == 0) {
					AppDomain.ThrowArrayTypeMismatchException();
				} else {
					// All type checks finish before any byte moves, so a failing copy leaves the
					// destination unchanged.
					CheckArrayTypes(srcArray, srcIndex, length, dstElementType);
				}
			}

			// Copy as usual
			int size = TypeInternal.GetValueSize(dstElementType);
			byte* destBuffer = dstArray.Begin() + size * dstIndex;
			byte* sourceBuffer = srcArray.Begin() + size * srcIndex;
			// memmove is used because source and destination may be the same array with
			// overlapping ranges.
			GCInternal.memmove(destBuffer, sourceBuffer, (uint) (length * size));
		}

		/// <summary>
		/// Checks the array types.
		/// </summary>
		/// <param name="srcArray">The source array.</param>
		/// <param name="srcIndex">The source index.</param>
		/// <param name="length">The length.</param>
		/// <param name="dstElementHandle">The destination element handle.</param>
		private static unsafe void CheckArrayTypes(Array srcArray, int srcIndex, int length, void *dstElementHandle) {
            // If either one of them was not a subset of each other, throw an exception.
			void *srcElementType = TypeInternal.GetElementTypeInfo(srcArray.m_rttHandle);
            Type srcType = TypeInternal.GetTypeFromHandle(srcElementType);
			Type dstType = TypeInternal.GetTypeFromHandle(dstElementHandle);
 
            // If source elements are always assignable to the destination type no per-element
            // check is needed.
            if (!TypeInternal.IsCastClass(AppDomain.GCHeapHandle, srcType, dstType)) {
                // Unrelated types can never be copied; only a downcast (destination derives from
                // source) falls through to checking each element.
                if (!TypeInternal.IsCastClass(AppDomain.GCHeapHandle, dstType, srcType)) {
					AppDomain.ThrowArrayTypeMismatchException();
				}

				// Run-time checking all the elements
				object[] objectArray = (object[]) (object) srcArray;
				for(int i = 0; i < length; i++) {
					object element = objectArray[srcIndex + i];
					// Null elements are always allowed in a reference array.
					if (element != null) {
						if (!TypeInternal.IsCastClass(AppDomain.GCHeapHandle, element.GetType(), dstType)) {
							AppDomain.ThrowInvalidCastException();
						}
					}
				}
            }
		}

		/// <summary>
		/// Gets the first index of the given object in the array.
		/// </summary>
		/// <param name="ary">The ary.</param>
		/// <param name="obj">The object.</param>
		/// <returns>The index value, -1 if not found.</returns>
		public static int IndexOf(Array ary, object obj) {
			// A null ary throws NullReferenceException here when Length is read, before the
			// argument check in the callee.
			return IndexOf(ary, obj, 0, ary.Length);
		}

		/// <summary>
		/// Gets the first index of the given object in the array.
		/// </summary>
		/// <param name="ary">The ary.</param>
		/// <param name="obj">The object.</param>
		/// <param name="startIndex">The start index.</param>
		/// <returns>The index value, -1 if not found.</returns>
		public static int IndexOf(Array ary, object obj, int startIndex) {
			return IndexOf(ary, obj, startIndex, ary.Length - startIndex);
		}
		
		/// <summary>
		/// Gets the first index of the given object in the array.
		/// </summary>
		/// <param name="ary">The ary.</param>
		/// <param name="obj">The object.</param>
		/// <param name="startIndex">The start index.</param>
		/// <param name="count">The count.</param>
		/// <returns>The index value, -1 if not found.</returns>
		public static unsafe int IndexOf(Array ary, object obj, int startIndex, int count) {
			// Check arguments. A reference array is searched for null like any other value.
			//
			if (ary == null || (obj == null && !ary.IsObjectArray())) {
				AppDomain.ThrowArgumentNullException();
			}
			if (startIndex < 0 || count < 0) {
				AppDomain.ThrowArgumentOutOfRangeException();
			}
			if (startIndex + count > (int) ary.m_length) {
				AppDomain.ThrowArgumentOutOfRangeException();
			}

			int endIndex = startIndex + count;

			if (ary.IsObjectArray()) {
				return IndexOfObjectArray(ary, obj, startIndex, endIndex);
			}

			void *elementType = TypeInternal.GetElementTypeInfo(ary.m_rttHandle);
			// Element types at this point should be valuetypes.
			int size = TypeInternal.GetSize(elementType);
			byte *buf1 = ary.Begin();
			// Value types are compared byte for byte against the boxed value; Equals overrides are
			// not used. A box of another type equals no element.
			if (obj.m_rttHandle != elementType) {
				return -1;
			}
			void *boxed = obj.Unbox();
			for (int c = startIndex; c < endIndex; c++) {
				byte *buf2 = buf1 + size * c;
				if (GCInternal.memcmp(buf2, boxed, (uint) size) == 0) {
					return c;
				}
			}

			// Index not matched!
			return -1;
		}
		
		/// <summary>
		/// Indexes the of object array.
		/// </summary>
		/// <param name="ary">The ary.</param>
		/// <param name="obj">The OBJ.</param>
		/// <param name="startIndex">The start index.</param>
		/// <param name="endIndex">The end index.</param>
		/// <returns>System.Int32.</returns>
		[SkipBoundaryCheck]
		static int IndexOfObjectArray(Array ary, object obj, int startIndex, int endIndex) {
			object[] array = (object[]) (object) ary;
			for(int i = startIndex; i < endIndex; i++) {
				// Object.Equals honours overridden Equals for reference elements.
				if(Object.Equals(array[i], obj)) {
					return i;
				}
			}
			return -1;
		}
		
		/// <summary>
		/// Gets the last index of the given object in the array.
		/// </summary>
		/// <param name="ary">The ary.</param>
		/// <param name="obj">The object.</param>
		/// <returns>The index.</returns>
		public static int LastIndexOf(Array ary, object obj) {
			if (ary == null) {
				throw new ArgumentNullException();
			}
			int endIndex = ary.Length;
			// Searches backwards over the whole array from the last element; for an empty array
			// startIndex is -1 and the range check throws.
			return LastIndexOf(ary, obj, endIndex - 1, endIndex);
		}

		/// <summary>
		/// Gets the last index of the given object in the array.
		/// </summary>
		/// <param name="ary">The ary.</param>
		/// <param name="obj">The object.</param>
		/// <param name="startIndex">The start index.</param>
		/// <returns>The index.</returns>
		public static int LastIndexOf(Array ary, object obj, int startIndex) {
			return LastIndexOf(ary, obj, startIndex, startIndex + 1);
		}
		
		/// <summary>
		/// Gets the last index of the given object in the array.
		/// </summary>
		/// <param name="ary">The ary.</param>
		/// <param name="obj">The object.</param>
		/// <param name="startIndex">The start index.</param>
		/// <param name="count">The count.</param>
		/// <returns>The index.</returns>
		public static unsafe int LastIndexOf(Array ary, object obj, int startIndex, int count) {
			// Check arguments. A reference array is searched for null like any other value.
			//
			if (ary == null || (obj == null && !ary.IsObjectArray())) {
				throw new ArgumentNullException();
			}
			// startIndex must lie inside a non-empty array, since the value branch reads memory
			// directly.
			if (startIndex < 0 || count < 0 || (ary.Length != 0 && startIndex >= ary.Length)) {
				throw new ArgumentOutOfRangeException();
			}
			// The searched range is startIndex - count + 1 through startIndex, so count cannot
			// exceed startIndex + 1.
			if (count > startIndex + 1) {
				throw new ArgumentOutOfRangeException();
			}
			// Skip these calculations.
			//
			if (ary.Length == 0 || count == 0) {
				return -1;
			}

			// Calculate ending index
			int endIndex = startIndex - count;

			// Using the same method name as IndexOf()
			if (ary.IsObjectArray()) {
				// Need boundary check
				object[] array = (object[]) (object) ary;
				object element = null;
				for (int i = startIndex; i > endIndex; i--) {
					// Store a copy here to benefit from memory cache.
					element = array[i];
					if (Object.Equals(element, obj)) {
						return i;
					}
				}
			}
			else {
				void *elementType = TypeInternal.GetElementTypeInfo(ary.m_rttHandle);
				int size = TypeInternal.GetSize(elementType);
				// A box of another type equals no element.
				if (obj.m_rttHandle != elementType) {
					return -1;
				}
				for (int i = startIndex; i > endIndex; i--)
				{
					byte *buf2 = ary.Begin() + size * i;
					// Unbox doesn't cause any exception.
					void *boxed = obj.Unbox();
					if (GCInternal.memcmp(buf2, boxed, (uint) size) == 0)
					{
						return i;
					}
				}
			}
			return -1;
		}
        
		/// <summary>
		/// Sorts the given array.
		/// </summary>
		/// <param name="items">The items to sort.</param>
		public static void Sort(Array items) {
			Sort(items, 0, items.Length, null);
		}

		/// <summary>
		/// Sorts the array.
		/// </summary>
		/// <param name="items">The items to sort.</param>
		/// <param name="comparer">The comparer.</param>
		public static void Sort(Array items, IComparer comparer) {
			Sort(items, 0, items.Length, comparer);
		}

		/// <summary>
		/// Sorts the given array.
		/// </summary>
		/// <param name="items">The items to sort.</param>
		/// <param name="index">The index.</param>
		/// <param name="length">The length.</param>
		public static void Sort(Array items, int index, int length) {
			Sort(items, index, length, null);
		}

		/// <summary>
		/// Sorts the given array.
		/// </summary>
		/// <param name="items">The items to sort.</param>
		/// <param name="index">The index.</param>
		/// <param name="length">The length.</param>
		/// <param name="comparer">The comparer.</param>
		public static unsafe void Sort(Array items, int index, int length, IComparer comparer) {
			// Check arguments.
			//
			if (items == null) {
				throw new ArgumentNullException();
			}
			if (index < 0 || length < 0) {
				throw new ArgumentOutOfRangeException();
			}
			if (index + length > items.Length) {
				throw new ArgumentException();
			}

			// Ranges of 0 or 1 elements are already sorted.
			if (length > 1) {
				// Using integers as our offset parameters.
				int low = index;
				// Inclusive upper index; a length of 0 makes high less than low.
				int high = index + length - 1;
				// Any failure while sorting is wrapped into an InvalidOperationException.
				try {
					void *elementType = TypeInternal.GetElementTypeInfo(items.m_rttHandle);
					if (IsObjectArray(elementType)) {
						qsortObjects((object[]) (object) items, low, high, comparer);
					}
					else {
						bool didCast = true;
						if (comparer == null) {
							didCast = false;
							// Primitive types with no comparer use specialised sorts; other value
							// types, or any comparer, fall back to the boxed path.
							switch (TypeInternal.GetTypeEnum(elementType)) {
							case TypeInternal.TypeEnum.Int8:	// (typeof(sbyte))
								qsortSByteValues((sbyte[]) (object) items, low, high);
								break;
							case TypeInternal.TypeEnum.Byte:		// (typeof(byte))
								qsortByteValues((byte[]) (object) items, low, high);
								break;
							case TypeInternal.TypeEnum.Int16:	// (typeof(short))
								qsortShortValues((short[]) (object) items, low, high);
								break;
							case TypeInternal.TypeEnum.UInt16:	// (typeof(ushort))
								qsortUShortValues((ushort[]) (object) items, low, high);
								break;
							case TypeInternal.TypeEnum.Int32:	// (typeof(int))
								qsortIntValues((int[]) (object) items, low, high);
								break;
							case TypeInternal.TypeEnum.UInt32:	// (typeof(uint))
								qsortUIntValues((uint[]) (object) items, low, high);
								break;
							case TypeInternal.TypeEnum.Int64:	// (typeof(long))
								qsortLongValues((long[]) (object) items, low, high);
								break;
							case TypeInternal.TypeEnum.UInt64:	// (typeof(ulong))
								qsortULongValues((ulong[]) (object) items, low, high);
								break;
							case TypeInternal.TypeEnum.Single:	// (typeof(float))
								qsortSingleValues((float[]) (object) items, low, high);
								break;
							case TypeInternal.TypeEnum.Double:	// (typeof(double))
								qsortDoubleValues((double[]) (object) items, low, high);
								break;
							default:
								didCast = true;
								break;
							}
						}
                        
						if (didCast) {
							// Three reusable boxes are allocated once for the whole sort so
							// comparisons and swaps do no further allocation.
							object tmp1 = GCInternal.Newobj(elementType);
							object tmp2 = GCInternal.Newobj(elementType);
							object tmp3 = GCInternal.Newobj(elementType);
							qsortAnyValues(items, low, high, comparer, tmp1, tmp2, tmp3);
						}
					}
				}
				catch (Exception ex) {
					// Any exception from comparing or swapping, including the ArgumentException
					// for non-comparable values, reaches the caller wrapped as
					// InvalidOperationException with an empty message.
					throw new InvalidOperationException("", ex);
				}
			}
		}

        /// <summary>
		/// Reverses the given array.
		/// </summary>
		/// <param name="ary">The ary.</param>
		public static void Reverse(Array ary) {
			if (ary == null) {
				throw new ArgumentNullException();
			}
			Reverse(ary, 0, ary.Length);
		}

		/// <summary>
		/// Reverses the given array.
		/// </summary>
		/// <param name="ary">The ary.</param>
		/// <param name="index">The index.</param>
		/// <param name="count">The count.</param>
		public static void Reverse(Array ary, int index, int count) {
			// Check arguments.
			// 
			if (ary == null) {
				throw new ArgumentNullException();
			}
			if (index < 0 || count < 0) {
				throw new ArgumentOutOfRangeException();
			}
			if (index + count > ary.Length) {
				throw new ArgumentOutOfRangeException();
			}
			if (ary.Length == 0 || count == 1) {
				// Do nothing to the array!
				return;
			}
            // Swaps run for the first half of the range; e.g. index 2, count 5 swaps 2 with 6 and
            // 3 with 5, leaving 4 in place.
            int i = index + count / 2;
            int j = index + count - 1;
            int k = 0;
            int l = index;
            while (l < i) {
                swap(ary, l, j - k);
                l++;
                k++;
            }
		}

		/// <summary>
		/// Helper method for JavaScript compiler to set array length.
		/// </summary>
		/// <param name="newLength">The new length.</param>
		internal unsafe void SetLengthInternal(int newLength) {
			// Only shrinking is allowed; the stored length becomes smaller while the allocation
			// stays the same.
			if (newLength > (int)m_length) {
				AppDomain.ThrowArgumentOutOfRangeException();
			}
			m_length = (void*) newLength;
		}
		
		#endregion

		#region Sorting helper methods.

		private static void qsort(Array keys, int low0, int high0,
			IComparer comparer) {
				// Use integers.
				//
				int lo = low0;
				int hi = high0;
				// The middle element is the pivot; its value is read once so later swaps do not
				// change it.
				int mid = lo + (hi - lo) / 2;

				object midval = keys.GetValue(mid);
				// Evaluate whether or not 'keys' are comparable
				IComparable keysi = (midval as IComparable);

				// A do-while cannot be used, due to every path needing a duplicate test
				while (true) {
					if (comparer != null) {
						// Use a custom comparer
						while (lo < high0 && comparer.Compare(midval, keys.GetValue(lo)) > 0)
							++lo;
						while (hi > low0 && comparer.Compare(midval, keys.GetValue(hi)) < 0)
							--hi;
					}
					else if (keysi != null) {
						// Use the IComparable method, which will cause the same object to be cast many times.
						while (lo < high0 && keysi.CompareTo(keys.GetValue(lo)) > 0)
							++lo;
						while (hi > low0 && keysi.CompareTo(keys.GetValue(hi)) < 0)
							--hi;
					}
					else if (midval == null) {
						// With a null pivot, the scans leave nulls grouped toward the low end.
						while (hi > low0 && keys.GetValue(hi) != null)
							--hi;
						while (lo < high0 && keys.GetValue(lo) == null)
							++lo;
					}
					else
						throw new ArgumentException(); // Whatever value is at mid is not a valid IComparable

					// lo and hi should now point at the values to switch
					if (lo > hi)
						break;

					swap(keys, lo, hi);
					++lo;
					--hi;
				}

				// Each side is sorted recursively, so recursion depth grows with unbalanced
				// partitions.
				if (low0 < hi)
					qsort(keys, low0, hi, comparer);
				if (lo < high0)
					qsort(keys, lo, high0, comparer);
		}
        
		/// <summary>
		/// Skipping bounds checks relies on low0 and high0 lying inside the array, which Sort
		/// validated.
		/// </summary>
		[SkipBoundaryCheck]
        private static void qsortObjects(object[] keys, int low0, int high0, IComparer comparer) {
            int lo = low0;
            int hi = high0;
	        int mid = lo + (hi - lo) / 2;
	        object midval = keys[mid];
	        // Evaluate whether or not 'keys' are comparable
	        IComparable keysi = (midval as IComparable);
            while (true) {
				if (comparer != null) {
					// Use a custom comparer
					while (lo < high0 && comparer.Compare(midval, keys[lo]) > 0)
						++lo;
					while (hi > low0 && comparer.Compare(midval, keys[hi]) < 0)
						--hi;
				}
				else if (keysi != null) {
					// Use the IComparable method, which will cause the same object to be cast many times.
					while (lo < high0 && keysi.CompareTo(keys[lo]) > 0)
						++lo;
					while (hi > low0 && keysi.CompareTo(keys[hi]) < 0)
						--hi;
				}
				else if (midval == null) {
					while (hi > low0 && keys[hi] != null)
						--hi;
					while (lo < high0 && keys[lo] == null)
						++lo;
				}
				else
					throw new ArgumentException(); // Whatever value is at mid is not a valid IComparable

				// lo and hi should now point at the values to switch
				if (lo > hi)
					break;

				// Swapping references directly avoids the type checks SetValue would repeat.
				object tmp = keys[lo];
				keys[lo] = keys[hi];
				keys[hi] = tmp;
				++lo;
				--hi;
			}

			if (low0 < hi)
				qsortObjects(keys, low0, hi, comparer);
			if (lo < high0)
				qsortObjects(keys, lo, high0, comparer);
		}

		/// <summary>
		/// Qsorts the any values.
		/// </summary>
		/// <param name="keys">The keys.</param>
		/// <param name="low0">The low0.</param>
		/// <param name="high0">The high0.</param>
		/// <param name="comparator">The comparator.</param>
		/// <param name="tmp1">The TMP1.</param>
		/// <param name="tmp2">The TMP2.</param>
		/// <param name="tmp3">The TMP3.</param>
		/// <exception cref="System.ArgumentException">Thrown if given arguments (all keys) are not comparable and no comparator was given.</exception>
		private static void qsortAnyValues(Array keys, int low0, int high0, IComparer comparator,
			object tmp1, object tmp2, object tmp3) {
				// Use integers.
				// 
				int lo = low0;
				int hi = high0;
				int mid = lo + (hi - lo) / 2;

				// It is incredibly wasteful to create hundreds of objects in a loop. This method will allocate three for the entire loop,
				// and no more allocations should occur.
				object midval = keys.GetValueUnchecked(tmp1, mid);
				// Evaluate whether or not 'keys' are comparable
				IComparable keysi = (midval as IComparable);

				// A do-while cannot be used, due to every path needing a duplicate test
				while (true) {
					if (comparator != null) {
						// Use a custom comparer
						while (lo < high0 && comparator.Compare(midval, keys.GetValueUnchecked(tmp2, lo)) > 0)
							++lo;
						while (hi > low0 && comparator.Compare(midval, keys.GetValueUnchecked(tmp2, hi)) < 0)
							--hi;
					} else if (keysi != null) {
						// Use the IComparable method, which will cause the same object to be cast many times.
						while (lo < high0 && keysi.CompareTo(keys.GetValueUnchecked(tmp2, lo)) > 0)
							++lo;
						while (hi > low0 && keysi.CompareTo(keys.GetValueUnchecked(tmp2, hi)) < 0)
							--hi;
					}
					else if (midval == null) {
						while (hi > low0 && keys.GetValueUnchecked(tmp2, hi) != null)
							--hi;
						while (lo < high0 && keys.GetValueUnchecked(tmp2, lo) == null)
							++lo;
					}
					else
						throw new ArgumentException(); // Whatever value is at mid is not a valid IComparable

					// lo and hi should now point at the values to switch
					if (lo > hi)
						break;
					
					// tmp2 receives the lo element first because tmp3 is then loaded with hi and
					// written over lo; tmp1 holds the pivot and must not be reused.
					keys.GetValueUnchecked(tmp2, lo);
					keys.SetValueUnchecked(keys.GetValueUnchecked(tmp3, hi), lo);
					keys.SetValueUnchecked(tmp2, hi);
					++lo;
					--hi;
				}

				if (low0 < hi)
					qsortAnyValues(keys, low0, hi, comparator, tmp1, tmp2, tmp3);
				if (lo < high0)
					qsortAnyValues(keys, lo, high0, comparator, tmp1, tmp2, tmp3);
		}

		private static void swap(Array keys, int i, int j) {
			// Goes through GetValue/SetValue, so each swap boxes value-type elements and re-runs
			// type checks.
			object tmp = keys.GetValue(i);
			keys.SetValue(keys.GetValue(j), i);
			keys.SetValue(tmp, j);
		}

		#endregion

		#region IEnumerable implementation
		
		/// <summary>
		/// Internal class that implements IEnumerator for arrays.
		/// </summary>
		internal class ArrayEnumerator : IEnumerator {
			private Array _array;

			internal int _index;

			private int _endIndex; 

			private int _startIndex; 

			private int _arrayLength;

			/// <summary>
			/// Initializes a new instance of the <see cref="ArrayEnumerator"/> class.
			/// </summary>
			/// <param name="array">The array.</param>
			internal ArrayEnumerator(Array array) {
				_array = array;
				_arrayLength = _array.Length;
				_endIndex = _arrayLength;
				_startIndex = 0; 
				_index = -1;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="ArrayEnumerator"/> class.
			/// </summary>
			/// <param name="array">The array.</param>
			/// <param name="startIndex">The start index.</param>
			/// <param name="endIndex">The end index.</param>
			internal ArrayEnumerator(Array array, int startIndex, int endIndex) {
				_array = array;
				_arrayLength = _array.Length;
				_endIndex = endIndex;
				_startIndex = startIndex; 
				_index = _startIndex - 1;
			}

			/// <summary>
			/// Moves the next item.
			/// </summary>
			/// <returns><c>true</c> if the position is still in the array
			/// (before the end index), <c>false</c> otherwise.</returns>
			public virtual bool MoveNext() {
				// Once past the end, the index stops advancing, so repeated MoveNext calls keep
				// returning false.
				if (_index < _endIndex) {
					_index++;
					return _index < _endIndex;
				}
				return false;
			}
		
			/// <summary>
			/// Gets the current item in the array.
			/// </summary>
			/// <value>The item.</value>
			public object Current {
				get { 
					// The modulo keeps the read in range after a range-limited start; reading
					// Current before MoveNext gives index -1, which GetValue rejects. An empty
					// array divides by zero.
					return _array.GetValue(_index % _arrayLength);
				}
			}

			/// <summary>
			/// Resets the enumerator...
			/// </summary>
			public virtual void Reset() {
				// Returns to one before the start index so the next MoveNext lands on the first
				// element.
				_index = _startIndex - 1;
			}
		}
		#endregion

    }

	/// <summary>
	/// This is an adapter for arrays (simple wrapper), implementing
	/// the IEnumerable&lt;T&gt; methods, assuming the elements are
	/// contigously allocated and doesn't need to be locked.
	/// 
	/// We can see this as "Silverlight arrays only", so we are
	/// keeping the same way of calling functions as often as
	/// possible.
	/// 
	/// Note: This is only for high-level code, and need not to be
	/// specialized in ECLR.
	/// </summary>
	internal class ArrayAdapter<T> : IEnumerable<T> {
		T[] array;

		/// <summary>
		/// Initializes this instance.
		/// </summary>
		/// <param name="array">The array.</param>
		internal ArrayAdapter(T[] array) {
			// Skip the null value check in the internal methods.
			// No reasons to do them.

			if (array == null) {
				throw new ArgumentNullException();
			}

			this.array = array;
		}

		/// <summary>
		/// Gets a enumerator for this array.
		/// </summary>
		/// <returns>The enumerator.</returns>
		public IEnumerator<T> GetEnumerator() {
			return new Enumerator(this);
		}
		
		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		internal class Enumerator : IEnumerator<T> {
			T[] array;
			int position;

			internal Enumerator(ArrayAdapter<T> array) {
				this.array = array.array;
				position = -1;
			}

			public T Current {
				get {
					// Current shall throw exceptions when there are out-of-range
					// index values and the collection is not properly initialized.

					if (position < 0 || position >= array.Length) {
						throw new InvalidOperationException();
					}
					return array[position];
				}
			}

			public void Dispose() {
				// Do nothing.
			}

			public bool MoveNext() {
				// We are assuming the array is not going to be modified in the first place.
				//
				if (position < array.Length - 1) {
					position++;
					return true;
				}

				return false;
			}

			object IEnumerator.Current {
				get {
					return Current;
				}
			}

			public void Reset() {
				position = -1;
			}
		}
	}
}
