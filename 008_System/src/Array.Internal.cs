/*
 * Extends Array with a raw pointer to its element storage and with in-place ascending quicksorts
 * for each primitive numeric element type. Each sort works on the inclusive index range
 * low0..high0, takes the middle element as pivot, partitions with two scans that swap out-of-place
 * pairs, and then recurses into both parts. The float and double entry points first gather NaN
 * values at the front and pass the rest of the range to the plain sort.
 */
namespace System {

	public abstract partial class Array {

		/// <summary>
		/// The address of the first element; the elements follow the length field.
		/// </summary>
		internal unsafe byte* Begin() {
			// The address of m_length is taken as a pointer-to-pointer, so adding one moves
			// forward by one pointer width.
			fixed (void** p = &m_length) {
				// The elements therefore start one pointer width past the address of the length
				// field.
				return (byte*)(p + 1);
			}
		}

		// Quicksorts of the primitive element types, ascending, over keys[low0..high0]. Single and
		// Double put NaN values first.

		private static void qsortSByteValues(sbyte[] keys, int low0, int high0) {
			// An empty or one-element range is already sorted, and this check ends the recursion.
			if (low0 >= high0) return;
			int lo = low0, hi = high0;
			// Computing the middle as lo + (hi - lo) / 2 keeps the index sum from overflowing int.
			sbyte midval = keys[lo + (hi - lo) / 2];
			// The pivot value lies inside the range, so neither inner scan can run past it on the
			// first round, and the pairs swapped later bound the scans that follow.
			while (lo <= hi) {
				while (keys[lo] < midval) ++lo;
				while (keys[hi] > midval) --hi;
				// Swapping also advances both cursors, so the loop ends when they cross.
				if (lo <= hi) { sbyte tmp = keys[lo]; keys[lo++] = keys[hi]; keys[hi--] = tmp; }
			}
			// Example with {3,1,2} over 0..2: the pivot is 1, one swap gives {1,3,2} with lo=1 and
			// hi=0, so the calls cover 0..0 and 1..2, and 1..2 swaps into {1,2,3}.
			qsortSByteValues(keys, low0, hi);
			qsortSByteValues(keys, lo, high0);
		}

		/// <summary>
		/// This has the same scheme as the sbyte sort.
		/// </summary>
		private static void qsortByteValues(byte[] keys, int low0, int high0) {
			if (low0 >= high0) return;
			int lo = low0, hi = high0;
			byte midval = keys[lo + (hi - lo) / 2];
			while (lo <= hi) {
				while (keys[lo] < midval) ++lo;
				while (keys[hi] > midval) --hi;
				if (lo <= hi) { byte tmp = keys[lo]; keys[lo++] = keys[hi]; keys[hi--] = tmp; }
			}
			qsortByteValues(keys, low0, hi);
			qsortByteValues(keys, lo, high0);
		}

		private static void qsortShortValues(short[] keys, int low0, int high0) {
			if (low0 >= high0) return;
			int lo = low0, hi = high0;
			short midval = keys[lo + (hi - lo) / 2];
			while (lo <= hi) {
				while (keys[lo] < midval) ++lo;
				while (keys[hi] > midval) --hi;
				if (lo <= hi) { short tmp = keys[lo]; keys[lo++] = keys[hi]; keys[hi--] = tmp; }
			}
			qsortShortValues(keys, low0, hi);
			qsortShortValues(keys, lo, high0);
		}

		private static void qsortUShortValues(ushort[] keys, int low0, int high0) {
			if (low0 >= high0) return;
			int lo = low0, hi = high0;
			ushort midval = keys[lo + (hi - lo) / 2];
			while (lo <= hi) {
				while (keys[lo] < midval) ++lo;
				while (keys[hi] > midval) --hi;
				if (lo <= hi) { ushort tmp = keys[lo]; keys[lo++] = keys[hi]; keys[hi--] = tmp; }
			}
			qsortUShortValues(keys, low0, hi);
			qsortUShortValues(keys, lo, high0);
		}

		/// <summary>
		/// The same scheme on int keys; equal keys stop both scans and are swapped, which keeps the
		/// two parts balanced.
		/// </summary>
		private static void qsortIntValues(int[] keys, int low0, int high0) {
			if (low0 >= high0) return;
			int lo = low0, hi = high0;
			int midval = keys[lo + (hi - lo) / 2];
			while (lo <= hi) {
				while (keys[lo] < midval) ++lo;
				while (keys[hi] > midval) --hi;
				if (lo <= hi) { int tmp = keys[lo]; keys[lo++] = keys[hi]; keys[hi--] = tmp; }
			}
			qsortIntValues(keys, low0, hi);
			qsortIntValues(keys, lo, high0);
		}

		private static void qsortUIntValues(uint[] keys, int low0, int high0) {
			if (low0 >= high0) return;
			int lo = low0, hi = high0;
			uint midval = keys[lo + (hi - lo) / 2];
			while (lo <= hi) {
				while (keys[lo] < midval) ++lo;
				while (keys[hi] > midval) --hi;
				if (lo <= hi) { uint tmp = keys[lo]; keys[lo++] = keys[hi]; keys[hi--] = tmp; }
			}
			qsortUIntValues(keys, low0, hi);
			qsortUIntValues(keys, lo, high0);
		}

		/// <summary>
		/// The same scheme on long keys; only the element and pivot types change.
		/// </summary>
		private static void qsortLongValues(long[] keys, int low0, int high0) {
			if (low0 >= high0) return;
			int lo = low0, hi = high0;
			long midval = keys[lo + (hi - lo) / 2];
			while (lo <= hi) {
				while (keys[lo] < midval) ++lo;
				while (keys[hi] > midval) --hi;
				if (lo <= hi) { long tmp = keys[lo]; keys[lo++] = keys[hi]; keys[hi--] = tmp; }
			}
			qsortLongValues(keys, low0, hi);
			qsortLongValues(keys, lo, high0);
		}

		private static void qsortULongValues(ulong[] keys, int low0, int high0) {
			if (low0 >= high0) return;
			int lo = low0, hi = high0;
			ulong midval = keys[lo + (hi - lo) / 2];
			while (lo <= hi) {
				while (keys[lo] < midval) ++lo;
				while (keys[hi] > midval) --hi;
				if (lo <= hi) { ulong tmp = keys[lo]; keys[lo++] = keys[hi]; keys[hi--] = tmp; }
			}
			qsortULongValues(keys, low0, hi);
			qsortULongValues(keys, lo, high0);
		}

		private static void qsortSingleValues(float[] keys, int low0, int high0) {
			// NaN compares neither less nor greater, so the NaN values are moved to the front
			// first and the rest is sorted.
			for (int i = low0; i <= high0; i++) {
				// x != x holds only for NaN. Each NaN is swapped to low0, and low0 then advances.
				// Example: {NaN,2,NaN,1} becomes {NaN,NaN,2,1} with low0=2.
				if (keys[i] != keys[i]) { float tmp = keys[i]; keys[i] = keys[low0]; keys[low0++] = tmp; }
			}
			// Only the range after the last NaN is sorted, so {NaN,NaN,2,1} ends as {NaN,NaN,1,2}.
			qsortSingles(keys, low0, high0);
		}

		private static void qsortSingles(float[] keys, int low0, int high0) {
			if (low0 >= high0) return;
			int lo = low0, hi = high0;
			float midval = keys[lo + (hi - lo) / 2];
			while (lo <= hi) {
				while (keys[lo] < midval) ++lo;
				while (keys[hi] > midval) --hi;
				if (lo <= hi) { float tmp = keys[lo]; keys[lo++] = keys[hi]; keys[hi--] = tmp; }
			}
			qsortSingles(keys, low0, hi);
			qsortSingles(keys, lo, high0);
		}

		/// <summary>
		/// This follows the float version: NaN values go first and the remaining range is sorted.
		/// </summary>
		private static void qsortDoubleValues(double[] keys, int low0, int high0) {
			for (int i = low0; i <= high0; i++) {
				// low0 grows while high0 stays fixed, so later indices are still all visited.
				if (keys[i] != keys[i]) { double tmp = keys[i]; keys[i] = keys[low0]; keys[low0++] = tmp; }
			}
			qsortDoubles(keys, low0, high0);
		}

		/// <summary>
		/// This is the same partition scheme as the integer sorts, and it is reached only with
		/// ranges free of NaN.
		/// </summary>
		private static void qsortDoubles(double[] keys, int low0, int high0) {
			if (low0 >= high0) return;
			int lo = low0, hi = high0;
			double midval = keys[lo + (hi - lo) / 2];
			while (lo <= hi) {
				while (keys[lo] < midval) ++lo;
				while (keys[hi] > midval) --hi;
				if (lo <= hi) { double tmp = keys[lo]; keys[lo++] = keys[hi]; keys[hi--] = tmp; }
			}
			qsortDoubles(keys, low0, hi);
			qsortDoubles(keys, lo, high0);
		}
	}
}
