namespace System.Collections {
    /// <summary>
    /// Compares two objects through IComparable. Null orders before any other value, and two nulls
    /// are equal.
    /// </summary>
    public sealed class Comparer : IComparer {
        public static readonly Comparer Default = new Comparer();

        private Comparer() {
        }

        public int Compare(object a, object b) {
            if (a == b) return 0;
            if (a == null) return -1;
            if (b == null) return 1;

            IComparable ia = a as IComparable;
            if (ia != null) {
                return ia.CompareTo(b);
            }
            IComparable ib = b as IComparable;
            if (ib != null) {
                return -ib.CompareTo(a);
            }
            // Neither side can compare itself.
            AppDomain.ThrowArgumentException();
            return 0;
        }
    }
}
