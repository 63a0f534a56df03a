namespace System.Collections.Generic {
    internal static class HashUtil {
        /// <summary>
        /// Returns the smallest prime that is at least min (2 for anything below 2).
        /// </summary>
        internal static int GetNextPrime(int min) {
            if (min <= 2) return 2;
            for (int candidate = min | 1; candidate < Int32.MaxValue; candidate += 2) {
                if (IsPrime(candidate)) return candidate;
            }
            return min;
        }

        private static bool IsPrime(int candidate) {
            for (int divisor = 3; divisor <= candidate / divisor; divisor += 2) {
                if (candidate % divisor == 0) return false;
            }
            return true;
        }
    }
}
