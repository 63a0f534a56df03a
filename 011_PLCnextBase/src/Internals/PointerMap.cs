using System;
using System.Threading;
using PLCnextBase.Commons.Util;
using Eclr.Pcos;

namespace PLCnextBase.Internals
{
	/// <summary>
	/// A memory representation of DataMap which uses direct memory manipulation.
	/// </summary>
	public class PointerMap
	{
		/// <summary>
		/// Rebuilt whenever the runtime's configuration counter changes, since stored raw pointers
		/// may no longer be valid.
		/// </summary>
		private DataMap dataMap;

		/// <summary>
		/// Optimised datamap for direct memory copy operation.
		/// </summary>
		PointerLink[] pointerMap;

		volatile int dcgCounter = 0;
		volatile bool updating;

		/// <summary>
		/// Initializes a new instance of the <see cref="PLCnextBase.Internals.PointerMap"/> class.
		/// </summary>
		/// <param name="datamap">Datamap.</param>
		public PointerMap(DataMap datamap)
		{
			dataMap = datamap;
			Update(this);
		}

		/// <summary>
		/// Updates the internal representation of PointerMap.
		/// </summary>
		/// <param name="sender">Sender.</param>
		protected virtual unsafe void Update(object sender)
		{
			// Rebuilds run one at a time, each into an array of its own that Copy sees only when
			// complete.
			lock (this)
			{
				// The flag makes Copy skip while the array is being rebuilt.
				updating = true;
				int builtFor = dcgCounter;

				PointerLink[] links = new PointerLink[dataMap.Count];
				int i = 0;
				foreach (DataMapEntry entry in dataMap)
				{
					// Each link points at the value start plus the view offset and copies the
					// smaller of the two lengths.
					links[i++] = new PointerLink((byte*)entry.Source.GetValueReference() + entry.Source.Offset,
					                             (byte*)entry.Destination.GetValueReference() + entry.Destination.Offset,
					                             (uint)Math.Min(entry.Source.DataLength, entry.Destination.DataLength));
				}
				pointerMap = links;

				// A change seen meanwhile has queued another rebuild, which clears the flag.
				updating = builtFor != dcgCounter;
			}
		}

		private void EnsureValidPointers()
		{
			// A different counter value means the configuration changed; the rebuild runs on the
			// thread pool so Copy does not block.
			int newDcg = Resource.GetDCGCounter();
			if (dcgCounter != newDcg)
			{
				dcgCounter = newDcg;
				// Set before queuing so the current Copy call already skips the old pointers.
				updating = true;
				ThreadPool.QueueUserWorkItem(Update, this);
			}
		}

		/// <summary>
		/// Copies the data from source to destination memory.
		/// </summary>
		public unsafe void Copy()
		{
			this.EnsureValidPointers();

			// Copies nothing until the rebuild has finished.
			if (updating)
				return;

			foreach (PointerLink entry in pointerMap)
			{
				MemoryUtils.Memcpy(entry.dst, entry.src, entry.size);
			}
		}

		struct PointerLink
		{
			public unsafe void *src;
			public unsafe void *dst;
			public uint size;

			public unsafe PointerLink(void *src, void *dst, uint size)
			{
				this.src   = src;
				this.dst   = dst;
				this.size  = size;
			}
		}

	} // end of PointerMap class
}
