namespace System.Collections.Generic {
    /// <summary>
    /// A growable array. The backing array doubles when it is full.
    /// </summary>
    public class List<T> : IList<T> {
        private T[] _items;
        private int _size;

        public List(int capacity) {
            if (capacity < 0) AppDomain.ThrowArgumentOutOfRangeException();
            _items = new T[capacity];
        }

        public void Add(T item) {
            if (_size == _items.Length) {
                T[] items = new T[_items.Length == 0 ? 4 : _items.Length * 2];
                Array.Copy(_items, 0, items, 0, _size);
                _items = items;
            }
            _items[_size++] = item;
        }

        /// <summary>
        /// Returns the elements as an array for a list that is used no further: the backing array
        /// itself when it is exactly full, otherwise a copy cut to the count.
        /// </summary>
        internal T[] ToArrayFinal() {
            if (_size == _items.Length) return _items;
            T[] array = new T[_size];
            Array.Copy(_items, 0, array, 0, _size);
            return array;
        }
    }
}
