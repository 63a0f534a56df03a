namespace PLCnextBase.Commons.Util
{
    /// <summary>
    /// This class represent an encapsulation for all filesystem utilities
    /// </summary>
    public static class FileSystemUtils
    {
        /// <summary>
		/// Directory separator character used when combining paths.
		/// </summary>
        public static char DirectorySeparator = '/';

        /// <summary>
        /// Combines an array of strings into a path
        /// </summary>
        /// <param name="path">Directories of the path</param>
        /// <returns>Combined path</returns>
        public static string PathCombine(params string[] path)
        {
            return PathCombine(false, path);
        }

        /// <summary>
        /// Combines an array of strings into a path
        /// </summary>
        /// <param name="normalize">if true, adjacent path separators are combined to one</param>
        /// <param name="path">Directories of the path</param>
        /// <returns>Combined path</returns>
        public static string PathCombine(bool normalize, params string[] path)
        {
            // Combines segments in one pass into a buffer sized for all characters plus one
            // separator per segment.
            int i;
            int j;
            char[] results;
            int length = 0;
            int posR = 0;
            bool sep = false;
            bool normalized = false;

            for (i = 0; i < path.Length; ++i)
            {
                length += path[i].Length;
            }
            
            // Each character is written at most once and each segment adds at most one separator,
            // so this length is enough.
            results = new char[length + path.Length];
            posR = 0;

            for (i = 0; i < path.Length; ++i)
            {
                for (j = 0; j < path[i].Length; ++j)
                {
                    sep = ((path[i][j] == '\\') || (path[i][j] == '/'));

                    // A segment starting with a separator is rooted and discards everything
                    // written so far, so ("a", "/b") gives "/b".
                    if ((j == 0) && sep)
                    {
                        normalized = false;
                        posR = 0;
                    }

                    if (sep)
                    {
                        if (!normalized)
                        {
                            results[posR] = FileSystemUtils.DirectorySeparator;
                            posR++;
                            // With normalize set, further separators directly after this one are
                            // skipped, so "a//b" becomes "a/b".
                            normalized = normalize;
                        }
                    }
                    else
                    {
                        results[posR] = path[i][j];
                        posR++;
                        normalized = false;
                    }
                }

                // A separator is added between segments unless the segment already ended with one.
                if (!sep && (i != path.Length - 1))
                {
                    results[posR] = FileSystemUtils.DirectorySeparator;
                    posR++;
                }
            }

            return new string(results, 0, posR);
        }

        /// <summary>
        /// Verifies if the path is syntacticly valid.
        /// </summary>
        /// <param name="path">Path beeing verified</param>
        /// <returns>True if valid</returns>
        public static bool PathIsValid(string path)
        {
            // Only null and empty are rejected; characters are not checked.
            return false == string.IsNullOrEmpty(path);
        }
    }
}
