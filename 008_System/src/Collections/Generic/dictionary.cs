/*
 * Maps keys to values with a separately chained hash table. Each buckets slot heads a singly
 * linked list of Entry nodes, and a key's slot is its hash code modulo the slot count. Add, the
 * indexer setter and IDictionary.Add all go through AddInternal, which pushes new nodes onto a
 * chain head and rebuilds the table once count passes 72 percent of the slot count. Lookups use
 * GetEntry and FindBucket, while Remove walks the chain itself. Mutations bump version, and the
 * struct enumerators, also wrapped by the live KeyCollection and ValueCollection views, throw once
 * it changes.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
namespace System.Collections.Generic
{
    public class Dictionary<TKey, TValue> :
        IDictionary ,
        IDictionary<TKey, TValue> ,
        ICollection,
        IEnumerable
    {
        /// <summary>
        /// Smallest slot count. Initialize raises any smaller requested capacity, including zero or
        /// a negative number, to this value.
        /// </summary>
        private const int defaultCapacity = 4;
        /// <summary>
        /// Growth threshold as a fraction of buckets.Length. With 4 slots the limit is (int)(0.72 *
        /// 4) = 2, so the third new key triggers Reorganize.
        /// </summary>
        private const float defaultLoadFactor = 0.72f;
        /// <summary>
        /// Multiplies count, not the slot count, when sizing a rebuilt table. At count 3 the
        /// requested size is 6, before HashUtil.GetNextPrime adjusts it.
        /// </summary>
        private const float growFactor = 2f;
        /// <summary>
        /// Each element is the head of a chain of Entry nodes, or null for an empty slot. Its
        /// length is the modulus in Hash, so swapping the array requires re-adding every entry.
        /// </summary>
        private Entry[] buckets;
        /// <summary>
        /// May be null, in which case EqualsKey and Hash fall back to the key's own Equals and
        /// GetHashCode.
        /// </summary>
        private IEqualityComparer<TKey> keyComparer;

        /// <summary>
        /// Never assigned, so it always holds default(TKey). Initialize boxes it only to learn
        /// whether TKey is a value type.
        /// </summary>
        private TKey tkey;

        /// <summary>
        /// Number of stored pairs, kept by AddInternal, Remove and Clear. Reorganize restores it
        /// after re-adding every pair.
        /// </summary>
        private int count;
        /// <summary>
        /// Bumped on each mutation. Enumerators capture it, and MoveNext throws when it no longer
        /// matches.
        /// </summary>
        private int version;
        /// <summary>
        /// Set only for value-type keys, which cannot be null; when it is set, the null-key checks
        /// are skipped.
        /// </summary>
        private bool isKeyValueType;
        /// <summary>
        /// Returned by SyncRoot here and by both the Keys and Values views, so all three report the
        /// same lock object.
        /// </summary>
        private object syncRoot = new object(); // IDictionary.SyncRoot

        // ******************* constructor ************
        public Dictionary() 
        {
            Initialize(0, null, null);
        }
        public Dictionary(IDictionary<TKey, TValue> dictionary) 
        {
            // The table starts with the source's Count slots (at least 4) and then receives every
            // source pair.
            Initialize(0, null, dictionary);
        }
        public Dictionary(int capacity) 
        {
            Initialize(capacity, null, null);
        }
        public Dictionary(IEqualityComparer<TKey> comparer) 
        {
            Initialize(0, comparer, null);
        }
        public Dictionary(IDictionary<TKey, TValue> dictionary, IEqualityComparer<TKey> comparer) 
        {
            Initialize(0, comparer, dictionary);
        }
        public Dictionary(int capacity, IEqualityComparer<TKey> comparer) 
        {
            Initialize(capacity, comparer, null);
        }

        /// <summary>
        /// Shared by every constructor. The copy from the source must come last, because Add relies
        /// on buckets, keyComparer and isKeyValueType already being set.
        /// </summary>
        private void Initialize(int capacity, IEqualityComparer<TKey> comparer, IDictionary<TKey, TValue> dictionary) {
            if (dictionary != null) {
                capacity = dictionary.Count;
            }
            capacity = Math.Max(capacity, defaultCapacity);
            buckets = new Entry[capacity];
            keyComparer = comparer;
            // Boxing default(TKey) gives null for reference types and for Nullable types, and a
            // boxed zero value for other value types, so only the latter set the flag.
            object key = tkey;
            if (key != null && key is ValueType) {
                isKeyValueType = true;
            }
            if (dictionary != null) {
                // The source is read through its generic enumerator, so any implementation works.
                // A duplicate key in the source makes Add throw ArgumentException.
                foreach (KeyValuePair<TKey, TValue> pair in dictionary) {
                    Add(pair.Key, pair.Value);
                }
            }
        }

        public void Add(TKey key, TValue value) {
            // Null is rejected only for reference-type keys, since a value-type key can never be
            // null.
            if (!isKeyValueType && key == null) {
                AppDomain.ThrowArgumentNullException();
            }
            // Passing false makes an existing key throw ArgumentException instead of replacing its
            // value.
            AddInternal(key, value, false);
        }
        public void Clear() {
            // Empties every slot but keeps the current length, so a grown table stays large after
            // Clear.
            Array.Clear(buckets, 0, buckets.Length);
            count = 0;
            // Invalidates open enumerators even when the dictionary was already empty.
            version++;
        }
        public bool ContainsKey(TKey key) {
            Entry dummy;
            // GetEntry throws ArgumentNullException for a null reference-type key rather than
            // returning false.
            return GetEntry(key, out dummy);
        }
        public bool ContainsValue(TValue value) 
        {
            if(value == null) // includes case when TValue is System.ValueType and "value==null".
                AppDomain.ThrowArgumentNullException();

            // Linear scan over every entry in bucket order, so the cost grows with Count instead
            // of using the hash.
            IDictionaryEnumerator enumTor = (IDictionaryEnumerator) GetEnumerator();
            while(enumTor.MoveNext()) {
                if(value.Equals(enumTor.Value)) // cannot use "=="operator here because TValue may be a System.ValueType. System.ValueType has no "==" operator.
                    return true;
            }
            return false;
        }

        public bool Remove(TKey key)
        {
            if (!isKeyValueType && key == null) 
                AppDomain.ThrowArgumentNullException();

            // The key can only be in the chain of this one slot.
            int code = Hash(key);
            bool found = false;
            // prev trails entry by one node so a match can be unlinked. It stays null when the
            // match is the chain head.
            Entry prev = null;
            Entry entry = buckets[code];
            for (; entry != null; entry = entry.Next) {
                if (EqualsKey(entry.Key, key)) {
                    found = true;
                    break;
                }
                prev = entry;
            }
            if (found) {
                if (prev == null) {
                    // Removing the head moves the slot to the second node, or to null when the
                    // chain had one node.
                    buckets[code] = entry.Next;
                }
                else {
                    prev.Next = entry.Next;
                }
                count--;
                // version changes only when something was removed, so a miss leaves open
                // enumerators usable.
                version++;
            }
            return found;
        }
        public bool TryGetValue(TKey key, out TValue result) {
            Entry entry;
            if (GetEntry(key, out entry)) {
                result = entry.Value;
                return true;
            }
            result = default(TValue);
            return false;
        }
        /// <summary>
        /// The struct starts at bucket index -1, so MoveNext must be called before Current is read.
        /// </summary>
        public Enumerator GetEnumerator() {
            Enumerator enumerator = new Enumerator(this);
            return enumerator;
        }
        // ******************* accessor ***********
        public int Count {
            get { 
                return count;
            }
        }
        public IEqualityComparer<TKey> Comparer {
            get { 
                return keyComparer;
            }
        }

        public TValue this[TKey key] {
            get {
                Entry entry;
                // A missing key throws KeyNotFoundException; TryGetValue tests for a key without
                // an exception.
                if (!GetEntry(key, out entry)) {
                    throw new KeyNotFoundException();
                }
                return entry.Value;
            }
            set {
                // Overwrite mode: an existing key gets the new value, and an absent key is
                // inserted just as Add would insert it.
                AddInternal(key, value, true);
            }
        }
        public KeyCollection Keys {
            get { 
                // Each access builds a new view that reads the dictionary live. Nothing is copied,
                // so later changes show through the view.
                return new KeyCollection(this);
            }
        }
        public ValueCollection Values {
            get { 
                return new ValueCollection(this);
            }
        }

        System.Collections.IEnumerator
            System.Collections.IEnumerable.GetEnumerator()
        {
            return (System.Collections.IEnumerator) GetEnumerator();
        }

        void ICollection.CopyTo(Array array, int index) {
            // Validates the array and its free space first. Each element written is a boxed
            // KeyValuePair, in enumeration order.
            CopyToCheck(array, index);
            Enumerator enumerator = GetEnumerator();
            while (enumerator.MoveNext()) {
                array.SetValue(enumerator.Current, index);
                index++;
            }
        }

        object ICollection.SyncRoot {
            get { 
                return syncRoot;
            }
        }
        bool ICollection.IsSynchronized {
            get { 
                return false;
            }
        }
        int ICollection.Count {
            get { 
                return Count;
            }
        }
        public bool IsReadOnly {
            get {
                return false;
            }
        }
        bool IDictionary.Contains(object key) {
            bool result = false;
            if (key == null) {
                throw new ArgumentNullException();
            }
            // A key of another type reports false instead of throwing.
            if (key is TKey) {
                result = ContainsKey((TKey) key);
            }
            
            return result;
        }
        void IDictionary.Add(object key, object value) {
            if (key == null)
            {
                throw new ArgumentNullException();
            }
            // Both arguments must already be of the generic types. No conversion is tried, and any
            // mismatch throws ArgumentException.
            if (key is TKey && value is TValue) {
                AddInternal((TKey)key, (TValue)value, false);
                return;
            }
            throw new ArgumentException();
        }
        IDictionaryEnumerator IDictionary.GetEnumerator() {
            return (IDictionaryEnumerator) GetEnumerator();
        }
        void IDictionary.Remove(object key) {
            if (key == null)
            {
                throw new ArgumentNullException();
            }
            // A key of another type is ignored without error.
            if (key is TKey)
            {
                Remove((TKey)key);
                return;
            }
        }
        bool IDictionary.IsFixedSize {
            get { 
                return false;
            }
        }
        bool IDictionary.IsReadOnly {
            get { 
                return false;
            }
        }
        System.Collections.ICollection  IDictionary.Keys {
            get {
                return Keys;
            }
        }
        System.Collections.ICollection IDictionary.Values {
            get {
                return Values;
            }
        }
        object IDictionary.this[object key] {
            get { 
                // The casts throw InvalidCastException for objects of another type, and a missing
                // key throws KeyNotFoundException from the generic indexer.
                return this[(TKey)key];
            }
            set {
                this[(TKey)key] = (TValue)value;
            }
        }
        ICollection<TKey> IDictionary<TKey, TValue>.Keys {
            get {
                return Keys;
            }
        }
        ICollection<TValue> IDictionary<TKey, TValue>.Values {
            get {
                return Values;
            }
        }
        IDictionaryEnumerator IDictionary<TKey, TValue>.GetEnumerator() {
            return (IDictionaryEnumerator) GetEnumerator();
        }
        // ******************* methods ************
        private bool EqualsKey(TKey key1, TKey key2) {
            if (keyComparer == null) {
                return key1.Equals(key2);
            }
            return keyComparer.Equals(key1, key2);
        }
        /// <summary>
        /// This is the one insertion path for Add, the indexer setter, IDictionary.Add and
        /// Reorganize. A new key is pushed onto the head of its chain. An existing key is replaced
        /// only when overwrite is true; otherwise ArgumentException is thrown before anything
        /// changes.
        /// </summary>
        private void AddInternal(TKey key, TValue value, bool overwrite) {
            int code = Hash(key);
            Entry entry = FindBucket(key, buckets[code]);
            bool found = false;
            if (entry == null) {
                Entry newEntry = new Entry(key, value, buckets[code]);
                buckets[code] = newEntry;
                // found here means a new node was inserted, which is the only case that changes
                // count or can grow the table.
                found = true;
            }
            else if (entry != null && overwrite) {
                entry.Value = value;
            }
            else {
                throw new ArgumentException();
            }
            // Also bumped for an overwrite, so replacing a value invalidates enumerators.
            version++;
            if (found) {
                count++;
                float factor = defaultLoadFactor * buckets.Length;
                // Example: 4 slots give (int)2.88 = 2, so when count reaches 3 the table is
                // rebuilt from a requested size of 6.
                if (count > (int) factor) {
                    Reorganize((int) (count * growFactor));
                }
            }
        }
        private Entry FindBucket(TKey key, Entry bucket) {
            for (Entry entry = bucket; entry != null; entry = entry.Next) {
                if (EqualsKey(entry.Key, key)) {
                    return entry;
                }
            }
            return null;
        }
        /// <summary>
        /// Turns a key into a slot index below buckets.Length. Equal keys must produce equal hash
        /// codes, or lookups miss the chain that holds them.
        /// </summary>
        private int Hash(TKey key) {
            int code;
            if (keyComparer == null) {
                code = key.GetHashCode();
            }
            else {
                code = keyComparer.GetHashCode(key);
            }
            code %= buckets.Length;
            // Negative remainders are flipped so they are usable indexes. For example, -13
            // with 7 buckets gives -13 % 7 = -6, flipped to 6.
            if (code < 0) {
                code *= -1;
            }
            return code;
        }
        /// <summary>
        /// Replaces buckets with a new array and re-adds every node through AddInternal, because
        /// each key's slot depends on the new length. New nodes are created rather than moved.
        /// </summary>
        private void Reorganize(int newSize) {
            // The requested size goes through HashUtil.GetNextPrime, and its result becomes the
            // new slot count.
            newSize = HashUtil.GetNextPrime(newSize);
            int oldCount = count;
            Entry[] oldBuckets = buckets;
            buckets = new Entry[newSize];
            for (int i = 0; i < oldBuckets.Length; i++) {
                Entry entry = oldBuckets[i];
                if (entry != null) {
                    for (Entry current = entry; current != null; current = current.Next) {
                        AddInternal(current.Key, current.Value, false);
                    }
                }
            }
            // Each re-add incremented count, so it is reset to the number of pairs actually
            // stored.
            count = oldCount;
        }
        /// <summary>
        /// Shared lookup for ContainsKey, TryGetValue and the indexer getter. result is null
        /// whenever false is returned.
        /// </summary>
        private bool GetEntry(TKey key, out Entry result) {
            if (!isKeyValueType && key == null) {
                throw new ArgumentNullException();
            }
            int code = Hash(key);
            Entry entry = FindBucket(key, buckets[code]);
            if (entry == null) {
                result = null;
                return false;
            }
            result = entry;
            return true;
        }

        /// <summary>
        /// Checks run in this order: null array, then a multi-dimensional array or too little room
        /// from index onward, then a negative index. Example: a 10-element array with index 8 and
        /// count 3 leaves only 2 slots, so ArgumentException is thrown.
        /// </summary>
        private void CopyToCheck(Array array, int index) {
            if (array == null) {
                throw new System.ArgumentNullException();
            }
            if (array.Rank > 1 || (array.Length - index) < count) {
                throw new System.ArgumentException();
            }
            if (index < 0) {
                throw new System.ArgumentOutOfRangeException();
            }
        }
        internal void CopyKeysTo(TKey[] array, int index) {
            CopyToCheck(array, index);
            // Goes through the KeyCollection view, so keys come out in the same bucket order as
            // the main enumerator.
            System.Collections.IEnumerator enumerator = (System.Collections.IEnumerator) Keys.GetEnumerator();
            while (enumerator.MoveNext()) {
                array[index] = (TKey) enumerator.Current;
                index++;
            }
        }
        internal void CopyValuesTo(TValue[] array, int index) {
            CopyToCheck(array, index);
            System.Collections.IEnumerator enumerator = (System.Collections.IEnumerator) Values.GetEnumerator();
            while (enumerator.MoveNext()) {
                array[index] = (TValue) enumerator.Current;
                index++;
            }
        }

        /// <summary>
        /// Used when the target is not a TKey[]. SetValue boxes each key and lets the array's
        /// element type decide whether it fits.
        /// </summary>
        internal void CopyKeysTo(Array array, int index) {
            CopyToCheck(array, index);
            System.Collections.IEnumerator enumerator = (System.Collections.IEnumerator) Keys.GetEnumerator();
            while (enumerator.MoveNext()) {
                array.SetValue(enumerator.Current, index);
                index++;
            }
        }
       internal void CopyValuesTo(Array array, int index) {
            CopyToCheck(array, index);
            System.Collections.IEnumerator enumerator = (System.Collections.IEnumerator) Values.GetEnumerator();
            while (enumerator.MoveNext()) {
                array.SetValue(enumerator.Current, index);
                index++;
            }
        }
		/// <summary>
		/// Follows the same rules as Add(key, value): a duplicate key throws, and so does a null
		/// reference-type key.
		/// </summary>
		public void Add( KeyValuePair< TKey, TValue > item )
		{
			Add( item.Key, item.Value );
		}
		
		public bool Contains( KeyValuePair< TKey, TValue > item )
		{
			// Matches on the key only; item.Value is not compared.
			return ContainsKey( item.Key );
		}
		public bool Remove( KeyValuePair< TKey, TValue > item )
		{
			// Removes the entry for item.Key whatever value it holds.
			return Remove( item.Key );
		}

		/// <summary>
		/// Walks the buckets in index order and, within a slot, from chain head to tail. As a
		/// struct it is copied by value, so each copy advances on its own.
		/// </summary>
		public struct Enumerator :
			System.Collections.IEnumerator ,
            IDictionaryEnumerator
		{
			private Dictionary<TKey, TValue> collection;
			/// <summary>
			/// Node last returned. It is null before the first MoveNext and after a chain ends,
			/// which tells MoveNext to advance to the next slot.
			/// </summary>
			internal Entry current;
			private int index;
			private int initialVersion;

			internal Enumerator(Dictionary<TKey, TValue> collection) {
                if (collection == null) {
                    throw new ArgumentNullException();
                }
				this.collection = collection;
				index = -1;
                current = null;
				// Snapshot checked on every MoveNext. Any later Add, Remove, Clear or overwrite
				// makes MoveNext throw InvalidOperationException.
				initialVersion = this.collection.version;
			}
            public KeyValuePair<TKey, TValue> Current {
                get {
                    return new KeyValuePair<TKey, TValue>(current.Key, current.Value);
                }
            }
			public bool MoveNext() {
				if (initialVersion != collection.version) {
					throw new InvalidOperationException();
				}
				// Loops until it lands on a node. An empty slot or the end of a chain moves on to
				// the next slot, and running past the last slot returns false. Example: buckets
				// [null, A→B] yields A, then B, then false.
				while(true) {
					if (current == null) {
						index++;
						if (index < collection.buckets.Length) {
							current = collection.buckets[index];
						}
						else {
							return false;
						}
					}
					else {
						current = current.Next;
					}
					if (current != null) {
						break;
					}
				}
				return true;
			}
            /// <summary>
            /// Rewinds without refreshing initialVersion, so a reset enumerator still throws if the
            /// dictionary changed after the enumerator was created.
            /// </summary>
            public void Reset() {
                current = null;
                index = -1;
            }
            object System.Collections.IEnumerator.Current {
                get {
                    return Current;
                }
            }
            public void Dispose() {
            }
            object IDictionaryEnumerator.Key {
                get { 
                    return current.Key;
                }
            }
            object IDictionaryEnumerator.Value {
                get { 
                    return current.Value;
                }
            }
            DictionaryEntry IDictionaryEnumerator.Entry {
                get { 
                    return new DictionaryEntry(current.Key, current.Value);
                }
            }
		}
	    /// <summary>
	    /// Chain node. Value is mutable so an overwrite can update it in place, and Next links to
	    /// the node that headed the slot when this one was inserted.
	    /// </summary>
	    internal class Entry
	    {
		    internal Entry Next;
		    internal TKey Key;
		    internal TValue Value;
		    internal Entry(TKey key,TValue value):this(key, value, null)
		    {
		    }
		    internal Entry(TKey key, TValue value, Entry next)
		    {
			    Key = key;
			    Value = value;
			    Next = next;
		    }
		}
		/// <summary>
		/// Read-only live view of the keys. Count and enumeration come from the dictionary at call
		/// time, and the mutating ICollection members throw NotSupportedException.
		/// </summary>
		public sealed class KeyCollection :
			ICollection< TKey > ,
			IEnumerable< TKey > ,
            System.Collections.IEnumerable ,
            System.Collections.ICollection
		{
			private Dictionary< TKey, TValue > dictionary;
			public KeyCollection(Dictionary<TKey, TValue> dictionary)
			{
				if( dictionary == null )
				{
                    throw new System.ArgumentNullException();
				}
				this.dictionary = dictionary;
			}
			public void CopyTo( TKey[] array, int index )
			{
				this.dictionary.CopyKeysTo( array, index );
			}
			public int Count
			{
				get
				{
					return this.dictionary.Count;
				}
			}
            bool ICollection.IsSynchronized
            {
                get
                {
                    return false;
                }
            }
            object ICollection.SyncRoot
            {
                get
                {
                    return ((System.Collections.ICollection)this.dictionary).SyncRoot;
                }
            }
            void ICollection.CopyTo( Array array, int index )
			{
        		// A TKey[] takes the typed path. Any other array falls back to SetValue, which
        		// checks each element at run time.
        		TKey[] keys = array as TKey[];
        		if (keys != null) {
        		    this.CopyTo( keys, index );
        		}
        		else {
			        this.dictionary.CopyKeysTo( array, index );
				}
			}
			public Enumerator GetEnumerator()
			{
				return new Enumerator( dictionary );
			}
			void ICollection<TKey>.Add( TKey item )
			{
                throw new NotSupportedException();
			}
			void ICollection<TKey>.Clear()
			{
                throw new NotSupportedException();
			}
			bool ICollection<TKey>.Contains( TKey item )
			{
				return this.dictionary.ContainsKey( item );
			}
			bool ICollection<TKey>.IsReadOnly
			{
				get
				{
					return true;
				}
			}
			bool ICollection<TKey>.Remove( TKey item )
			{
                throw new NotSupportedException();
			}

			IEnumerator< TKey > IEnumerable< TKey >.GetEnumerator()
			{
				// Boxes the struct enumerator. The as-cast succeeds because Enumerator implements
				// IEnumerator<TKey>.
				return GetEnumerator() as IEnumerator< TKey >;
			}
			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}


		    /// <summary>
		    /// Delegates movement to a host dictionary enumerator and reads only the key from its
		    /// current node.
		    /// </summary>
		    public struct Enumerator:
         		IEnumerator< TKey > ,
				System.Collections.IEnumerator ,
            	IDisposable
		    {
		    	private Dictionary< TKey ,TValue >.Enumerator hostEnumerator;
                internal Enumerator(Dictionary<TKey, TValue> host) {
            		hostEnumerator = host.GetEnumerator();
    		    }
                public TKey Current
                {
                    get
                    {
                        return hostEnumerator.current.Key;
                    }
                }
			    public void Dispose()
			    {
				    hostEnumerator.Dispose();
			    }
			    public bool MoveNext()
			    {
				    return hostEnumerator.MoveNext();
			    }
			    void System.Collections.IEnumerator.Reset()
			    {
				    hostEnumerator.Reset();
			    }
			    object System.Collections.IEnumerator.Current
			    {
			        get
			        {
						return Current;
			        }
			    }
		    }
		
		}

		/// <summary>
		/// Read-only live view of the values, mirroring KeyCollection. Its Contains is a linear
		/// search through ContainsValue, so a null item throws.
		/// </summary>
		public sealed class ValueCollection :
			System.Collections.ICollection ,
            ICollection< TValue >,
			IEnumerable< TValue >
		{
			private Dictionary< TKey, TValue > dictionary;
			public ValueCollection(Dictionary< TKey ,TValue > dictionary)
			{
				if( dictionary == null )
				{
                    throw new System.ArgumentNullException();
				}
				this.dictionary = dictionary;
			}
			public void CopyTo( TValue[] array, int arrayIndex )
			{
                // CopyValuesTo repeats this same check, so the array is validated twice with the
                // same outcome.
                dictionary.CopyToCheck(array, arrayIndex);
				this.dictionary.CopyValuesTo( array, arrayIndex );
			}
			public int Count
			{
				get
				{
					return this.dictionary.Count;
				}
			}
            bool ICollection.IsSynchronized
            {
                get
                {
                    return false;
                }
            }
            object ICollection.SyncRoot
            {
                get
                {
                    return ((System.Collections.ICollection)this.dictionary).SyncRoot;
                }
            }
            void ICollection.CopyTo( Array array, int index )
			{
        		TValue[] value = array as TValue[];
        		if (value != null) {
					this.CopyTo( value, index );
				}
				else {
			        this.dictionary.CopyValuesTo( array, index );
				}
			}

			public Enumerator GetEnumerator()
			{
				return new Enumerator( this.dictionary );
			}

			void ICollection<TValue>.Add( TValue item )
			{
                throw new NotSupportedException();
			}
			void ICollection<TValue>.Clear()
			{
                throw new NotSupportedException();
			}
			bool ICollection<TValue>.Contains( TValue item )
			{
				return this.dictionary.ContainsValue( item );
			}
			IEnumerator< TValue > IEnumerable< TValue >.GetEnumerator()
			{
				return GetEnumerator() as IEnumerator < TValue >;
			}
			bool ICollection< TValue >.Remove( TValue item )
			{
                throw new NotSupportedException();
			}
			bool ICollection< TValue >.IsReadOnly
			{
				get
				{
					return true;
				}
			}


			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

            public struct Enumerator:
					System.Collections.IEnumerator ,
					IEnumerator< TValue > ,
            IDisposable
        	{
				private Dictionary< TKey ,TValue >.Enumerator hostEnumerator;
                internal Enumerator(Dictionary<TKey, TValue> host) {
               		hostEnumerator = host.GetEnumerator();
        		}
                public TValue Current
                {
                    get
                    {
                        return hostEnumerator.current.Value;
                    }
                }
			    public void Dispose()
			    {
				    hostEnumerator.Dispose();
			    }
			    public bool MoveNext()
			    {
				    return hostEnumerator.MoveNext();
			    }
			    void System.Collections.IEnumerator.Reset()
			    {
				    hostEnumerator.Reset();
			    }
			    object System.Collections.IEnumerator.Current
			    {
			        get
			        {
						// Reads through the host's KeyValuePair Current, which yields the same
						// value as the typed Current.
						return hostEnumerator.Current.Value;
			        }
			    }
    		}
		}

        /// <summary>
        /// Equality helper for TKey, with generic and non-generic forms.
        /// </summary>
        internal struct DefaultComparer:
	        System.Collections.IEqualityComparer,
		    IEqualityComparer<TKey>
        {
            public bool Equals(TKey x, TKey y)
            {
                // Unlike the non-generic Equals below, two nulls compare unequal here.
                if ((x == null) && (y == null)) {
                    return false;
                }
                if ((x == null) || (y == null)) {
                    return false;
                }
                return x.Equals(y);
            }

            public int GetHashCode(TKey obj)
            {
                return obj.GetHashCode();
            }
            int System.Collections.IEqualityComparer.GetHashCode(object obj)
            {
                // Null hashes to 0, and a non-null object of another type throws
                // ArgumentException.
                if (obj == null) {
                    return 0;
                }
                if(!(obj is TKey)) {
                    throw new ArgumentException();
                }
                return obj.GetHashCode();
            }
            bool System.Collections.IEqualityComparer.Equals(object x, object y)
            {
                // Reference equality is checked first, so two nulls are equal here. Distinct
                // objects that are not both TKey throw instead of returning false.
                if (x == y) {
                    return true;
                }
                if (x == null || y == null) {
                    return false;
                }
                if (x is TKey && y is TKey) {
                    return x.Equals(y);
                }
                throw new ArgumentException();
            }
        }
    }  

}
