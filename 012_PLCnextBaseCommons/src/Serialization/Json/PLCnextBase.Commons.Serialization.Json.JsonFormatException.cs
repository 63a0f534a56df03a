/*
 * Reports malformed JSON; only the position constructor sets Line and Column, so the other
 * constructors leave both at zero.
 */
using System;

namespace PLCnextBase.Commons.Serialization.Json
{
    public class JsonFormatException : Exception
    {
        public long Line { get; private set; }
        public long Column { get; private set; }
        public JsonFormatException(String message) : base(message) {}

        /// <summary>
        /// Format placeholders must match args, or String.Format throws.
        /// </summary>
        public JsonFormatException(String format, params Object[] args) : base(String.Format(format, args)) { }

        public JsonFormatException(long line, long column) : base( String.Format("Invalid Json data on line {0}, column {1}", line, column)) {
            Line = line;
            Column = column;
         }
    }
}
