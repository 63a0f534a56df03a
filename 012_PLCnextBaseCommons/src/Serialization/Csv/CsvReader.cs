using System.IO;

namespace PLCnextBase.Commons.Serialization.Csv
{
    /// <summary>
    /// Pull parser for delimited text. Each TryReadCellData call consumes characters up to the end
    /// of one cell and raises CellData, plus DatasetCompleted when that cell ends a record.
    /// </summary>
    public class CsvReader
    {
        private enum State
        {
            Undefined,
            StartData,
            UnquotedData,
            QuotedData,
            PossiblyQuoted,
            ExpectDatasetEnd,
        }

        public delegate void HeaderLineEventHandler(object sender, string value);
        public event HeaderLineEventHandler HeaderLine;

        public delegate void CellDataEventHandler(object sender, string value);
        public event CellDataEventHandler CellData;

        public delegate void DatasetCompletedEventHandler(object sender);
        public event DatasetCompletedEventHandler DatasetCompleted;

        /// <summary>
        /// One cell may hold at most 65535 characters. The length counter is a ushort, so this size
        /// is also the largest index it can reach.
        /// </summary>
        private char[] stringBuffer = new char[65535];
        private char delimiter;

        private TextReader reader;
        private ulong line;
        private ulong column;
        private ushort stringBufferLength;
        private bool dataReadStarted;

        public CsvReader(TextReader reader, char delimiter = ';')
        {
            this.reader = reader;
            this.delimiter = delimiter;
        }

        private void AppendToBuffer(char value)
        {
            // Throwing here keeps the ushort counter from wrapping to 0 and silently overwriting
            // the cell. The line and column fields are never advanced, so the reported position is
            // always 0:0.
            if (this.stringBufferLength >= this.stringBuffer.Length)
            {
                throw new CsvFormatException("Cell data too long: cell={0}:{1}", this.line, this.column);
            }

            this.stringBuffer[this.stringBufferLength++] = value;
        }

        /// <summary>
        /// Tries to read the specified number of header lines and fires the <see cref="HeaderLine"/> event for each one.
        /// </summary>
        /// <remarks>
        /// This method should be called before reading any cell data as it does not guard or validate the
        /// state of the reader or the content being read.
        /// </remarks>
        /// <param name="count">The number of header lines to read.</param>
        /// <returns>Always <c>true</c>. Header lines should not be processed after data has been read.</returns>
        public bool TryReadHeaderLines(int count)
        {
            bool result = true;
            for (int i = 0; i < count; i++)
            {
                // With result starting at true, the |= keeps it true even when a header line is
                // refused, so the return value carries no information.
                result |= TryReadHeaderLine();
            }
            
            return result;
        }

        /// <summary>
        /// Tries to read one header line and fires the <see cref="HeaderLine"/> event.
        /// </summary>
        /// <remarks>
        /// This method should be called before reading any cell data as it does not guard or validate the
        /// state of the reader or the content being read.
        /// </remarks>
        /// <returns><c>true</c> if the header line was processed; <c>false</c> if cell data has already been read.</returns>
        public bool TryReadHeaderLine()
        {
            if (this.dataReadStarted)
            {
                return false;
            }

            // Copying the handler to a local guards against a subscriber detaching between the
            // null check and the call. The line is consumed whether or not a handler is
            // attached.
            HeaderLineEventHandler eventHandler = this.HeaderLine;
            string headerLine = this.reader.ReadLine();
            if (eventHandler != null)
            {
                eventHandler(this, headerLine);
            }

            return true;
        }

        /// <summary>
        /// Parses the CSV data.
        /// </summary>
        /// <returns><c>true</c> if there is another data element to parse; otherwise <c>false</c>.</returns>
        public bool TryReadCellData()
        {
            // Once set, header reads are refused for the rest of this reader's life.
            this.dataReadStarted = true;

            CellDataEventHandler cell; // temporary event handler holder
            DatasetCompletedEventHandler dataset; // temporary event handler holder

            // Reads one character at a time so that every character passes through the state
            // machine, including CR and LF inside quotes.
            char[] input = new char[1];
            // The state is local and starts fresh on each call. This is correct only because every
            // return happens exactly at a cell boundary, and the buffer is cleared before each
            // return.
            State state = State.StartData;
            State prevState = state;

            while (this.reader.Read(input, 0, 1) != 0)
            {
                switch (state)
                {
                    case State.StartData:
                        if (input[0] == this.delimiter)
                        {
                            cell = this.CellData;
                            if (cell != null) cell(this, new string(this.stringBuffer, 0, this.stringBufferLength)); // register value
                            this.stringBufferLength = 0;
                            state = State.StartData;
                            return true;
                        }
                        else if (input[0] == '\r')
                        {
                            // CR is not yet the record end. The cell is emitted only when the
                            // following LF arrives in ExpectDatasetEnd.
                            state = State.ExpectDatasetEnd;
                        }
                        else if (input[0] == '\n')
                        {
                            cell = this.CellData;
                            if (cell != null) cell(this, new string(this.stringBuffer, 0, this.stringBufferLength)); // register value
                            dataset = this.DatasetCompleted;
                            if (dataset != null) dataset(this); // we are done, because '\n' indicates end of the dataset
                            // This branch does not return, so an empty line between records raises
                            // an empty cell and a completed record, and the loop then keeps
                            // reading.
                            this.stringBufferLength = 0;
                            state = State.StartData;
                        }
                        else if (input[0] == '\"')
                        {
                            // An opening quote is honoured only as the first character of a cell.
                            // Later quotes in UnquotedData are kept literally.
                            state = State.QuotedData;
                        }
                        else
                        {
                            this.AppendToBuffer(input[0]);
                            state = State.UnquotedData;
                        }
                        break;
                    case State.UnquotedData:
                        if (input[0] == this.delimiter)
                        {
                            cell = this.CellData;
                            if (cell != null) cell(this, new string(this.stringBuffer, 0, this.stringBufferLength));
                            this.stringBufferLength = 0;
                            return true;
                        }
                        else if (input[0] == '\r') state = State.ExpectDatasetEnd; // there is an issue with CsvWriter: '\n' will be quoted
                        else if (input[0] == '\n')
                        {
                            cell = this.CellData;
                            if (cell != null) cell(this, new string(this.stringBuffer, 0, this.stringBufferLength)); // register value
                            dataset = this.DatasetCompleted;
                            if (dataset != null) dataset(this); // we are done, because there has to be another a cell data first
                            this.stringBufferLength = 0;
                            state = State.StartData;
                            return true;
                        }
                        else this.AppendToBuffer(input[0]);
                        break;
                    case State.QuotedData:
                        // CR, LF and the delimiter are all kept verbatim here, so quoted cells may
                        // span lines.
                        if (input[0] == '\"') state = State.PossiblyQuoted;
                        else this.AppendToBuffer(input[0]);
                        break;
                    // A doubled quote becomes one literal quote. Any other character after a
                    // closing quote, apart from the delimiter, CR or LF, is dropped without an
                    // error.
                    case State.PossiblyQuoted:
                        if (input[0] == '\"')
                        {
                            this.AppendToBuffer(input[0]);
                            state = State.QuotedData;
                        }
                        else if (input[0] == this.delimiter)
                        {
                            cell = this.CellData;
                            if (cell != null) cell(this, new string(this.stringBuffer, 0, this.stringBufferLength));
                            this.stringBufferLength = 0;
                            return true;
                        }
                        else if (input[0] == '\r')
                        {
                            state = State.ExpectDatasetEnd;
                        }
                        else if (input[0] == '\n')
                        {
                            cell = this.CellData;
                            if (cell != null) cell(this, new string(this.stringBuffer, 0, this.stringBufferLength)); // register value
                            dataset = this.DatasetCompleted;
                            if (dataset != null) dataset(this); // we are done, because there has to be another a cell data first
                            this.stringBufferLength = 0;
                            state = State.StartData;
                            return true;
                        }
                        break;
                    case State.ExpectDatasetEnd:
                        // Repeated CRs before the LF are tolerated. Any other character after a CR
                        // throws, so a lone CR inside unquoted data is rejected.
                        if (input[0] == '\r')
                        {
                            // ignore
                        }
                        else if (input[0] == '\n')
                        {
                            cell = this.CellData;
                            if (cell != null) cell(this, new string(this.stringBuffer, 0, this.stringBufferLength)); // register value
                            dataset = this.DatasetCompleted;
                            if (dataset != null) dataset(this); // we are done, because there has to be another a cell data first
                            this.stringBufferLength = 0;
                            state = State.StartData;
                            return true;
                        }
                        else throw new CsvFormatException("Unexpected character: cell={0}:{1}", this.line, this.column);
                        break;
                }
                if (state != prevState)
                {
                    prevState = state;
                }
            }

            // At end of input, a partial record with no trailing newline is still raised as a cell
            // plus a completed record. A stream that ends on a record boundary raises nothing
            // more.
            if (state != State.StartData)
            {
                cell = this.CellData;
                if (cell != null) cell(this, new string(this.stringBuffer, 0, this.stringBufferLength));
                dataset = this.DatasetCompleted;
                if (dataset != null) dataset(this);
                this.stringBufferLength = 0;
                state = State.StartData;
            }

            // all done: cleanup left over stuff
            return false;
        }

        /// <summary>
        /// Reads CSV data entirely.
        /// </summary>
        /// <param name="headerLines">The number of header lines to skip.</param>
        public void ReadAll(uint headerLines = 0)
        {
            // Unlike TryReadHeaderLines, this does not use the return values. Headers are read
            // whether or not a HeaderLine handler is attached.
            for (int i = 0; i < headerLines; i++)
            {
                this.TryReadHeaderLine();
            }

            bool finished = false;
            while (!finished)
            {
                // Stops at the first false, which comes only once the reader has reached end of
                // input.
                finished |= !this.TryReadCellData();
            }
        }
    }
 }
