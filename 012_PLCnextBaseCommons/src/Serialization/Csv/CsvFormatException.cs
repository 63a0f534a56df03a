using System;

namespace PLCnextBase.Commons.Serialization.Csv
{
    /// <summary>
    ///   Invalid CSV data format
    /// </summary>
    public class CsvFormatException : Exception
    {
        /// <summary>
        ///   Line
        /// </summary>
        public ulong Line { get; private set; }

        /// <summary>
        ///   Column
        /// </summary>
        public ulong Column { get; private set; }

        #region -- Constructors

        /// <summary>
        ///   Create the exception
        /// </summary>
        /// <param name="message"> message </param>
        public CsvFormatException(string message)
            : base(message)
        {
        }

        /// <summary>
        ///   Create the exception using a format string and some arguments
        /// </summary>
        /// <param name="format"> format </param>
        /// <param name="args"> args </param>
        public CsvFormatException(string format, params Object[] args)
            : base(String.Format(format, args))
        {
        }

        /// <summary>
        ///   Create the exception using the failing line number and column number
        /// </summary>
        /// <param name="line"> Line number </param>
        /// <param name="column"> Column number </param>
        public CsvFormatException(ulong line, ulong column)
            : base(String.Format("Invalid Csv data on line {0}, column {1}", line, column))
        {
            // Only the two position constructors set these; the message-only constructors leave
            // both at zero, so callers see zero when no position was given.
            Line = line;
            Column = column;
        }

        /// <summary>
        ///   Create the exception using a format string and some arguments
        /// </summary>
        /// <param name="format"> Format which will be used for building the exception message </param>
        /// <param name="line"> Line number </param>
        /// <param name="column"> Column number </param>
        public CsvFormatException(string format, ulong line, ulong column)
            : base(String.Format(format, line, column))
        {
            // The format gets line as {0} and column as {1}, so "Bad quote at {0}:{1}" with 3 and
            // 7 gives "Bad quote at 3:7". A placeholder above {1} makes String.Format throw a
            // FormatException instead.
            Line = line;
            Column = column;
        }

        #endregion
    }
}
