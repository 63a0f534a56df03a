using System;
using System.Text;
using PLCnextBase.Commons.Util;
using System.IO;

namespace PLCnextBase.Commons.Serialization.Csv
{
    /// <summary>
    /// Writes delimited records and throws if any record's cell count differs from the first
    /// record's count.
    /// </summary>
    public class CsvWriter : IDisposable
    {
        private char delimiter;
        private TextWriter writer;
        private ulong line;
        private ulong column;
        private ulong columnsPerDataset;
        private bool widthKnown;

        /// <summary>
        /// Output reaches the file through Flush or Dispose, which also closes the file.
        /// </summary>
        public CsvWriter(string path, char delimiter = ';', bool append = false)
            : this(new StreamWriter(path, append, Encoding.UTF8), delimiter)
        { 
           
        }

        public CsvWriter(string path, Encoding encoding, char delimiter = ';', bool append = false)
            : this(new StreamWriter(path, append, encoding), delimiter)
        { 
           
        }

        public CsvWriter(TextWriter writer, char delimiter = ';')
        {
            this.delimiter = delimiter;
            this.writer = writer;
        }

        public void WriteHeaderLine(string text)
        {
            // Header lines are allowed only before the first record ends. This also rejects a
            // header once a cell containing LF has been written, because that write bumps the line
            // counter.
            if (this.line == 0)
            {
                this.writer.WriteLine(text);
            }
            else
            {
                throw new CsvFormatException("Header cannot be written after first dataset");
            }
        }

        public void WriteHeaderLine(string format, params object[] args)
        {
            this.WriteHeaderLine(string.Format(format, args));
        }

        public void Write(string data)
        {
            if (this.column != 0)
            {
                this.writer.Write(this.delimiter);
            }

            // A cell is quoted only if it contains LF or the delimiter. A cell holding just a
            // quote or a CR is written unquoted.
            bool shouldQuote = StringUtils.Contains(data, '\n'); // for whatever reason, LF needs to be quoted in excel

            // quote if string contains the delimiter
            if (StringUtils.Contains(data, this.delimiter) | shouldQuote)
            {
                this.writer.Write('\"');
                // Example: a"b;c is written as "a""b;c", which CsvReader's PossiblyQuoted state
                // turns back into a"b;c.
                this.writer.Write(data.Replace("\"", "\"\"")); // replace quote by double quotes
                this.writer.Write('\"');
            }
            else
            {
                this.writer.Write(data);
            }

            this.column++;

            if (shouldQuote)
            {
                // The embedded LF is counted as a line.
                this.line++;
            }
        }

        public void Write(string format, params object[] data)
        {
            this.Write(string.Format(format, data));
        }

        public void Write(IFormatProvider formatProvider, string format, params object[] data)
        {
            this.Write(string.Format(formatProvider, format, data));
        }

        public void WriteDatasetEnd()
        {
            if (!this.widthKnown)
            {
                // The width of the first record sets the rule for every later record. An empty
                // first record would fix the width at 0.
                this.columnsPerDataset = this.column; // take first line as width
            }

            if (this.columnsPerDataset != this.column)
            {
                throw new CsvFormatException("Inconsistent columns in line {0} column {1}", this.line, this.column);
            }

            // An empty record writes nothing and does not advance the line counter.
            if (this.column != 0) // only write LF if this line is not empty
            {
                // write CrLf, because LF seems to be recognized only after writing data, not in empty lines.
                this.writer.WriteLine();
                this.column = 0;
                this.line++;
                this.widthKnown = true;
            }
        }

        public void Flush()
        {
            this.writer.Flush();
        }

        public void Dispose()
        {
            // Disposing the writer also closes the file or writer passed to the constructor.
            this.writer.Dispose();
        }
    }
}
