/*
 * Parses JSON text one character at a time as a state machine and reports its structure through
 * events instead of building a tree. ReadAll drives the loop. Each state either consumes the
 * current char or clears jumpFowardLine to pass it unconsumed to the next state, so start and end
 * states see the bracket that led to them. A fixed-size array of states records where to resume
 * once a nested value ends. A shared char buffer gathers key, string, number and literal text
 * until the token is finished. Unescape and AppendToBuffer feed that buffer, and malformed input
 * throws JsonFormatException with the line and column reached.
 */
using System;
using System.IO;
using System.Globalization;
using PLCnextBase.Commons.Exceptions;

namespace PLCnextBase.Commons.Serialization.Json {
    /// <summary>
    /// Basic json reader with event based handling
    /// important events are ObjectStart, ObjectEnd, ArrayStart, ArrayEnd, Key and Value.
    /// The delegates should clarify the parameterization.
    /// 
    /// A basic json file would be interpreted like this:
    ///     Event               Retrun-Value
    ///     --------------------------------
    ///     ObjectStart         -
    ///     Key                 membername
    ///     Value               value
    ///     ObjectEnd           -
    /// </summary>
    public class JsonReader {
        /// <summary>
        /// ObjectStart, ObjectEnd, ArrayStart, ArrayEnd, ValueNull and ValueNumber are entered with
        /// their triggering char still pending. ObjectNext, ArrayNext and ExpectEndOfStream are the
        /// resume points the stack stores. ReadAll never assigns Undefined.
        /// </summary>
        private enum State : int {
            Undefined,
            ExpectRoot,
            ObjectStart,
            ObjectFirst,
            ObjectExpectKey,
            ObjectKey,
            ObjectExpectColon,
            ObjectNext,
            ObjectEnd,
            ArrayStart,
            ArrayFirst,
            ArrayNext,
            ArrayEnd,
            ValueStart,
            ValueNull,
            ValueString,
            ValueNumber,
            ExpectEndOfStream
        }

        /// <summary>
        /// ObjectStart, ObjectEnd, ArrayStart and ArrayEnd are raised with null arguments as their
        /// bracket is consumed. ArrayElementCompleted is raised after each array element at its ','
        /// or ']', so it is never raised for an empty array.
        /// </summary>
        public event EventHandler ObjectStart;
        public event EventHandler ObjectEnd;
        public event EventHandler ArrayStart;
        public event EventHandler ArrayEnd;
        public event EventHandler ArrayElementCompleted;
        /// <summary>
        /// Key carries the member name with escapes decoded. Value carries null, a bool, a long, a
        /// double, a DateTime or a string, depending on the token.
        /// </summary>
        public event KeyEventHandler Key;
        public event ValueEventHandler Value;

        public delegate void KeyEventHandler(object sender, string e);
        public delegate void ValueEventHandler(object sender, object e);

        private TextReader reader;

        // Internals
        private ushort stringBufferLength = 0;
        /// <summary>
        /// Shared by keys, strings, numbers and literals, one token at a time; each completed token
        /// resets the length to zero. Because the length is a ushort, the 65535-char array holds
        /// exactly as many chars as the counter can count.
        /// </summary>
        private char[] stringBuffer = new char[65535];

        // recursion stack size
        public int StackSize {
            get {
                return stackSize;
            }                                                                                         

            set {
                stackSize = value;
            }
        }

        /// <summary>
        /// Capacity of the state stack, read once at the start of ReadAll. Slot 0 holds the
        /// ExpectEndOfStream sentinel, so the default of 20 allows 19 nested objects and arrays,
        /// and opening the 20th throws.
        /// </summary>
        private int stackSize = 20;

        /// <summary>
        /// Opens the file at path as a StreamReader and parses from it.
        /// </summary>
        public JsonReader(string path) : this(new StreamReader(path)) {
        }

        public JsonReader(TextReader reader) {
            this.reader = reader;
        }

        /// <summary>
        /// Consumes the reader to its end, raising events as each token completes, and throws
        /// JsonFormatException at the first char the current state rejects. Parsing state lives in
        /// locals, while the token buffer and its length are instance fields.
        /// </summary>
        public void ReadAll() {
            // Set by a backslash inside a key or string, so that the next char is decoded by
            // Unescape instead of being taken literally.
            bool isEscape = false;
            // Line starts at 1 and column at 0, so the first char read is reported as column 1.
            long line = 1;
            long column = 0;
            
            // Each entry is the state to resume once the value being read ends: ObjectNext inside
            // an object, ArrayNext inside an array. Finishing a value only peeks the top; closing
            // a container pops it.
            State[] stack = new State[StackSize];
            int stackPointer = 0;
            State state = State.ExpectRoot;

            // This bottom sentinel makes the end of the root container resume in
            // ExpectEndOfStream, which accepts only whitespace after it.
            stack[stackPointer++] = State.ExpectEndOfStream;

            char[] b = new char[1];
            // While this is false, the loop skips the Read call and reprocesses the char still in
            // b under the new state, without counting it again for line and column.
            bool jumpFowardLine = true;

            Console.WriteLine("   stacksize: {0}, {1}", stackPointer-1, stack[stackPointer-1]);

            while (!jumpFowardLine || reader.Read(b, 0, 1) != 0) {
                if (jumpFowardLine) {
                    // A newline moves to the next line at column 0, so the char after it is
                    // reported as column 1.
                    if (b[0] == '\n') {
                        line++;
                        column = 0;
                    } else {
                        column++;
                    }
                }
                else {
                    jumpFowardLine = true;
                }

                switch (state) {
                    // Only Undefined reaches this branch, and it ends ReadAll without an
                    // exception.
                    default:
                        return;                                                                                        

                    // The root must be an object or an array, so a bare scalar at the top level is
                    // rejected.
                    case State.ExpectRoot:
                        if (b[0] == '{') {
                            jumpFowardLine = false;
                            state = State.ObjectStart;
                        } else if (b[0] == '[') {
                            jumpFowardLine = false;
                            state = State.ArrayStart;
                        } else if (!IsAllowedWhitespace(b[0])) {
                            throw new JsonFormatException(line, column);
                        }
                        break;

                    case State.ObjectStart:
                        if (b[0] == '{') {
                            // The depth check comes before the push, so exceeding StackSize throws
                            // instead of writing past the array.
                            if (stackPointer >= stack.Length) {
                                throw new JsonFormatException(line, column);
                            }

                            ObjectStart?.Invoke(this, null);

                            state = State.ObjectFirst;
                            // Recording ObjectNext makes every member value return there to look
                            // for ',' or '}'.
                            stack[stackPointer++] = State.ObjectNext;
                        } else if (!IsAllowedWhitespace(b[0])) {
                            throw new JsonFormatException(line, column);
                        }
                        break;

                    case State.ObjectFirst:
                        // '{}' is an empty object; any other char is reprocessed as the first key.
                        if (b[0] == '}') {
                            jumpFowardLine = false;
                            state = State.ObjectEnd;
                        } else if (!IsAllowedWhitespace(b[0])) {
                            jumpFowardLine = false;
                            state = State.ObjectExpectKey;
                        }
                        break;

                    // Reached after the first non-whitespace char of an object or after a ','. A
                    // trailing comma, as in {"a":1,}, fails here on '}'.
                    case State.ObjectExpectKey:
                        if (b[0] == '"') {
                            state = State.ObjectKey;
                        } else if (!IsAllowedWhitespace(b[0])) {
                            throw new JsonFormatException(line, column);
                        }
                        break;

                    // Key text is gathered until an unescaped quote. An escaped quote goes through
                    // Unescape and stays part of the name.
                    case State.ObjectKey:
                        if (isEscape) {
                            AppendToBuffer(Unescape(b[0], line, ref column), line, column);
                            isEscape = false;
                        } else {
                            isEscape = false;
                            if (b[0] == '"') {
                                // Read Key
                                Key?.Invoke(this, new string(stringBuffer, 0, stringBufferLength));
                                state = State.ObjectExpectColon;
                                stringBufferLength = 0;
                            } else if (b[0] == '\\') {
                                isEscape = true;
                            } else {
                                AppendToBuffer(b[0], line, column);
                            }
                        }
                        break;

                    case State.ObjectExpectColon:
                        if (b[0] == ':') {
                            // The value after the colon is parsed by the shared value states and
                            // then returns to ObjectNext through the stack.
                            state = State.ValueStart;
                        } else if (!IsAllowedWhitespace(b[0])) {
                            throw new JsonFormatException(line, column);
                        }
                        break;

                    case State.ObjectNext:
                        if (b[0] == '}') {
                            jumpFowardLine = false;
                            state = State.ObjectEnd;
                        } else if (b[0] == ',') {
                            state = State.ObjectExpectKey;
                        } else if (!IsAllowedWhitespace(b[0])) {
                            throw new JsonFormatException(line, column);
                        }
                        break;

                    // Popping removes this object's ObjectNext entry and resumes the parent's
                    // entry. That is ArrayNext when the object was an array element, or
                    // ExpectEndOfStream at the root.
                    case State.ObjectEnd:
                        if (b[0] == '}') {
                            ObjectEnd?.Invoke(this, null);

                            stackPointer -= 1;
                            state = stack[stackPointer-1];
                        } else if (!IsAllowedWhitespace(b[0])) {
                            throw new JsonFormatException(line, column);
                        }
                        break;

                    case State.ArrayStart:
                        if (b[0] == '[') {
                            if (stackPointer >= stack.Length) {
                                throw new JsonFormatException(line, column);
                            }

                            ArrayStart?.Invoke(this, null);
                            state = State.ArrayFirst;
                            // Pushing ArrayNext makes each element value return there.
                            stack[stackPointer++] = State.ArrayNext;
                        } else if (!IsAllowedWhitespace(b[0])) {
                            throw new JsonFormatException(line, column);
                        }
                        break;

                    // Any non-whitespace char other than ']' is left pending for ValueStart, so
                    // the first element is read like every later one.
                    case State.ArrayFirst:
                        if (b[0] == ']') {
                            jumpFowardLine = false;
                            state = State.ArrayEnd;
                        } else if (!IsAllowedWhitespace(b[0])) {
                            jumpFowardLine = false;
                            state = State.ValueStart;
                        }
                        break;

                    // A ',' followed by ']' passes here but then fails in ValueStart, which has no
                    // case for ']'.
                    case State.ArrayNext:
                        if (b[0] == ']') {
                            ArrayElementCompleted?.Invoke(this, null);

                            jumpFowardLine = false;
                            state = State.ArrayEnd;
                        } else if (b[0] == ',') {
                            ArrayElementCompleted?.Invoke(this, null);

                            state = State.ValueStart;
                        } else if (!IsAllowedWhitespace(b[0])) {
                            throw new JsonFormatException(line, column);
                        }
                        break;

                    case State.ArrayEnd:
                        if (b[0] == ']') {
                            ArrayEnd?.Invoke(this, null);
                            
                            stackPointer -= 1;
                            state = stack[stackPointer-1];
                        } else if (!IsAllowedWhitespace(b[0])) {
                            throw new JsonFormatException(line, column);
                        }
                        break;

                    // Dispatches on the first char of a value. Brackets, literal letters and
                    // number starts are reprocessed by the target state, while a string's opening
                    // quote is consumed here.
                    case State.ValueStart:
                        if (b[0] == '{') {
                            jumpFowardLine = false;
                            state = State.ObjectStart;
                        } else if (b[0] == '[') {
                            jumpFowardLine = false;
                            state = State.ArrayStart;
                        } else if (b[0] == 'n' || b[0] == 't' || b[0] == 'f') {
                            jumpFowardLine = false;
                            state = State.ValueNull;
                        } else if (b[0] == '"') {

                            state = State.ValueString;
                        } else if (b[0] == '+' || b[0] == '-' || (b[0] >= '0' && b[0] <= '9')) {
                            jumpFowardLine = false;
                            state = State.ValueNumber;
                        } else {
                            if (! IsAllowedWhitespace(b[0])) {
                                throw new JsonFormatException(line, column);
                            }
                        }
                        break;

                    case State.ValueNull:
                        // Also reads true and false. Writes the buffer directly; four chars are always
                        // collected before any check, so 'nul}' fails only at its fourth char.
                        stringBuffer[stringBufferLength++] = b[0];

                        if (stringBufferLength >= 4) {
                            string word = new string(stringBuffer, 0, stringBufferLength);
                            if (word == "null" || word == "true" || word == "false") {
                                // null is raised as a null object; true and false are raised as a
                                // boxed bool.
                                Value?.Invoke(this, word == "null" ? null : (object)(word == "true"));
                                // The literal's last char is consumed here, so the next char read
                                // goes to the resume state taken from the stack.
                                state = stack[stackPointer-1];
                                stringBufferLength = 0;
                            } else if (word != "fals") {
                                throw new JsonFormatException(line, column - stringBufferLength);
                            }
                        }
                        break;

                    case State.ValueString:
                        if (isEscape) {
                            AppendToBuffer(Unescape(b[0], line, ref column), line, column);
                            isEscape = false;
                        } else {
                            isEscape = false;
                            if (b[0] == '\\') {
                                isEscape = true;
                            } else if (b[0] == '"') {
                                string result = new string(stringBuffer, 0, stringBufferLength);
                                DateTime date;
                                // A string in round-trip "o" format is raised as a DateTime
                                // adjusted to UTC instead of a string, which matches what
                                // JsonWriter emits for DateTime values. Other strings are raised
                                // unchanged.
                                if (DateTime.TryParseExact(result, "o", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out date)) {
                                    Value?.Invoke(this, date);
                                } else {
                                    Value?.Invoke(this, result);
                                }
                                
                                state = stack[stackPointer-1];
                                stringBufferLength = 0;
                            } else {
                                AppendToBuffer(b[0], line, column);
                            }
                        }
                        break;

                    case State.ValueNumber:
                        // Only the chars of a number are collected.
                        if (b[0] == '-' || b[0] == '+' || (b[0] >= '0' && b[0] <= '9') || b[0] == '.' || b[0] == 'e' || b[0] == 'E') {
                            AppendToBuffer(b[0], line, column);
                        } else {
                            bool success = false;
                            string stringValue = new string(stringBuffer, 0, stringBufferLength);
                            // A dot or an exponent decides the type: "1.5" and "1e5" become a
                            // double, "15" a long.
                            if (stringValue.IndexOfAny(new char[] { '.', 'e', 'E' }) >= 0) {
                                // try parse double
                                double doubleValue;
                                if (double.TryParse(stringValue, NumberStyles.Any,CultureInfo.InvariantCulture,out doubleValue)) {
                                    Value?.Invoke(this, doubleValue);
                                    success = true;
                                }
                            } else {
                                // try parse long
                                long longValue;
                                // A value with no dot or exponent that exceeds the long range
                                // fails here and throws; it does not fall back to double.
                                if (long.TryParse(stringValue, out longValue)) {
                                    Value?.Invoke(this, longValue);
                                    success = true;
                                }
                            }

                            if (! success) {
                                // Moving the column back by the token length points the error near
                                // where the number started.
                                throw new JsonFormatException(line, column - stringBufferLength);
                            }

                            // The char that ended the number, such as ',' or ']', is not part of
                            // it, so the resume state reprocesses it.
                            jumpFowardLine = false;
                            state = stack[stackPointer-1];
                            stringBufferLength = 0;
                        }
                        break;

                    case State.ExpectEndOfStream:
                        // After the root container closes, only whitespace may follow until the
                        // end of the stream.
                        if (! IsAllowedWhitespace(b[0])) {
                            throw new JsonFormatException(line, column);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Decodes the char after a backslash; \uXXXX reads its four hex digits from the stream.
        /// </summary>
        private char Unescape(char c, long line, ref long column) {
            switch (c) {
                case 'b': return '\b';
                case 'f': return '\f';
                case 'n': return '\n';
                case 'r': return '\r';
                case 't': return '\t';
                case 'u':
                    char[] hex = new char[4];
                    int code;
                    // Fewer than four chars left in the stream, or any non-hex digit among them,
                    // throws.
                    if (reader.ReadBlock(hex, 0, 4) != 4 || !int.TryParse(new string(hex), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code)) {
                        throw new JsonFormatException(line, column);
                    }
                    column += 4;
                    return (char)code;
                default:
                    // '"', '\\' and '/' stand for themselves
                    return c;
            }
        }

        /// <summary>
        /// Appends one char to the shared token buffer. A key, string or number longer than 65535
        /// chars throws at the char that would overflow it.
        /// </summary>
        private void AppendToBuffer(char c, long line, long column) {
            if (stringBufferLength >= stringBuffer.Length) {
                throw new JsonFormatException(line, column);
            }
            stringBuffer[stringBufferLength++] = c;
        }

        /// <summary>
        /// Called wherever tokens may be separated. Any other char there, such as a form feed,
        /// leads to a JsonFormatException, either at once or in the state it is passed on to.
        /// </summary>
        private bool IsAllowedWhitespace(char c) {
                // 0x0d, 0x0a, 0x09, 0x20
                return c == ' ' ||
                       c == '\t' ||
                       c == '\n' ||
                       c == '\r';
                      
        }
    }
}
