/*
 * Emits JSON text to a TextWriter through paired start and end calls and typed WriteValue
 * overloads, checking that the calls form a well-shaped document. A stack of StackItem entries,
 * seeded with a Root entry, records each open container or member's kind and how many items it has
 * received. Those counts drive the output: a nonzero count on the top entry puts a comma before
 * the next item and, when PrettyPrint is on, a newline and indentation too. Members are opened
 * with WriteStartMember and are closed by the next member or by WriteEndObject, which writes null
 * for a member left without a value.
 */
using System;
using System.IO;
using System.Text;
using System.Globalization;
using PLCnextBase.Commons.Exceptions;

namespace PLCnextBase.Commons.Serialization.Json {
    /// <summary>
    ///  Basic rudimentary json writer originally orginated from javascript and CBOR
    ///  https://github.com/w3c/html/blob/gh-pages/syntax/parsing.html#parse-json-encoding
    ///  https://www.w3.org/TR/json-ld/#overview
    /// </summary>

    internal class JsonWriter {
        #region Internals
        // JSON will be streamed into writer
        TextWriter writer;
        /// <summary>
        /// Raised on each container start and lowered on its end. Each level writes
        /// IndentationCharCount copies of IndentationChar, so level 2 with the default of 2 spaces
        /// gives 4.
        /// </summary>
        int indentationLevel = 0;

        /// <summary>
        /// Root is the bottom entry and takes a single value. Member sits between an object and the
        /// value of one key, so objects never hold values directly.
        /// </summary>
        enum JsonObjectType : int {
            Root,
            Object,
            Member,
            Array,
        }

        struct StackItem {
            public JsonObjectType ObjectType;
            /// <summary>
            /// Counts the values, nested containers and members written into this entry; stackPush
            /// also increments the parent's count.
            /// </summary>
            public ulong Items;
        }

        // Object stack for keeping track of the current container and value count
        StackItem[] stack = new StackItem[512];
        /// <summary>
        /// Number of live entries, with the top at stack[stackLength - 1]. A popped entry stays
        /// readable at stack[stackLength] until the next push overwrites it.
        /// </summary>
        uint stackLength = 0;
        #endregion

        #region Properties
        // Use formatted output
        public bool PrettyPrint {
            get {
                return prettyPrint;
            }

            set {
                prettyPrint = value;
            }
        }
        private bool prettyPrint = true;

        // char for indentation
        public char IndentationChar {
            get {
                return indentationChar;
            }

            set {
                indentationChar = value;
            }
        }
        private char indentationChar = ' ';

        // number of indentation char(s) per indentation level
        public ushort IndentationCharCount {
            get {
                return indentationCharCount;
            }

            set {
                indentationCharCount = value;
            }
        }

        private ushort indentationCharCount = 2;

        #endregion

        /// <summary>
        /// Creates the file, or extends it when append is true, written as UTF-8.
        /// </summary>
        public JsonWriter(string path, bool append=false) : this(new StreamWriter(path, append, System.Text.Encoding.UTF8)) {

        }

        public JsonWriter(string path, System.Text.Encoding encoding, bool append=false) : this(new StreamWriter(path, append, encoding)) {

        }

        /// <summary>
        /// This Root entry stays at the bottom, so every access at stackLength - 1 has an entry to
        /// read.
        /// </summary>
        public JsonWriter(TextWriter writer) {
            this.writer = writer;
            
            // Init stack
            stackPush(JsonObjectType.Root);
        }

        private void WriteNewline() {
            if (PrettyPrint) {
                // Beware of the different platforms:
                // \n  unix, linux
                // \r  osx
                // \r\n   windows
                writer.WriteLine();
            }
        }

        private void WriteIndentation() {
            if (PrettyPrint) {
                for (int i = 0; i < (indentationLevel * IndentationCharCount); i++) {
                    writer.Write(IndentationChar);
                }
            }
        }
        
        /// <summary>
        /// Counting the new entry as an item of its parent is what makes the parent emit a comma
        /// before its next member or element.
        /// </summary>
        private void stackPush(JsonObjectType type) {
            if (stackLength > 0) {
                stack[stackLength - 1].Items++;
            }
            
            stack[stackLength].Items = 0;
            stack[stackLength].ObjectType = type;

            stackLength++;
        }

        /// <summary>
        /// Returns a reference to the slot just released, so callers can still read the closed
        /// entry's type and count.
        /// </summary>
        private ref StackItem stackPop() {
            return ref stack[--stackLength];
        }

        private ref StackItem stackTop() {
            return ref stack[stackLength - 1];
        }

        /// <summary>
        /// Objects may open at the root, in an array or as a member value, but not directly inside
        /// another object, where a member name is required. Inside a member Items is still 0, so
        /// the brace stays on the key's line.
        /// </summary>
        public void WriteStartObject() {
            if (stack[stackLength-1].ObjectType == JsonObjectType.Object) {
                throw new JsonFormatException("Unable to open object in object");
            }

            WriteSeparatorIfRequired();
            
            if (stack[stackLength-1].Items > 0) {
                WriteNewline();
                WriteIndentation();
            }
            writer.Write('{');
            indentationLevel++;

            stackPush(JsonObjectType.Object);
        }

        public void WriteEndObject() {
            // Any member still open is closed first, so WriteStartMember("a") followed by
            // WriteEndObject writes "a": null.
            TryWriteEndMember();
            if (stackPop().ObjectType != JsonObjectType.Object) {
                throw new JsonFormatException("Failed to close object. Object was not opened");
            }

            indentationLevel--;
            // stack[stackLength] is the object just popped. An object with members closes on its
            // own line, while an empty one writes {}.
            if (stack[stackLength].Items > 0) {
                WriteNewline();
                WriteIndentation();
            }
            writer.Write('}');
        }

        public void WriteStartArray() {
            if (stack[stackLength-1].ObjectType == JsonObjectType.Object) {
                throw new JsonFormatException("Cannot write key into {0}", new object[] { stack[stackLength-1].ObjectType.ToString() });
            }

            WriteSeparatorIfRequired();

            if (stack[stackLength-1].Items > 0) {
                WriteNewline();
                WriteIndentation();
            }

            writer.Write('[');
            indentationLevel++;

            stackPush(JsonObjectType.Array);
        }

        public void WriteEndArray() {
            if (!TryWriteEndArray()) {
                throw new JsonFormatException("Unable to close array");
            }
        }

        /// <summary>
        /// Unlike WriteEndObject, this does not close a pending member first; the array must be the
        /// top entry. An array with no elements writes [].
        /// </summary>
        private bool TryWriteEndArray() {
            if (stack[stackLength-1].ObjectType == JsonObjectType.Array) {
                indentationLevel--;
                stackPop();
                
                if (stack[stackLength].Items > 0) {
                    WriteNewline();
                    WriteIndentation();
                }
                writer.Write(']');
                return true;
            }
            return false;
        }

        /// <summary>
        /// Opens a member only inside an object, and a new call closes the previous member, writing
        /// null if it never got a value. The name is written verbatim between quotes.
        /// </summary>
        public void WriteStartMember(string name) {
            TryWriteEndMember();
            if (stack[stackLength-1].ObjectType != JsonObjectType.Object) {
                throw new JsonFormatException("Cannot write key into {0}", new object[] { stack[stackLength-1].ObjectType.ToString() });
            }

            WriteSeparatorIfRequired();
            WriteNewline();
            WriteIndentation();

            writer.Write('"');
            writer.Write(name);
            writer.Write('"');
            writer.Write(':');

            if (PrettyPrint) {
                writer.Write(' ');
            }

            // Pushing the Member raises the object's item count, so the next member gets a leading
            // comma.
            stackPush(JsonObjectType.Member);
        }

        public void WriteEndMember() {
            if (!TryWriteEndMember()) {
                throw new JsonFormatException("Unable to close member");
            }
        }

        private bool TryWriteEndMember() {
            if (stack[stackLength-1].ObjectType == JsonObjectType.Member) {
                // A member with no value yet is given null, so the key still has a value in the
                // output.
                if (stack[stackLength-1].Items == 0) {
                    WriteValue();
                }
                stackPop();
                return true;
            }
            return false;
        }

        public void WriteValue(bool value) {
            if (value) {
                WriteRawValue("true");
            } else {
                WriteRawValue("false");
            }
        }

        public void WriteValue(sbyte value) {
            WriteRawValue(value.ToString());
        }

        public void WriteValue(byte value) {
            WriteRawValue(value.ToString());
        }

        public void WriteValue(short value) {
            WriteRawValue(value.ToString());
        }

        public void WriteValue(ushort value) {
            WriteRawValue(value.ToString());
        }

        public void WriteValue(int value) {
            WriteRawValue(value.ToString());
        }

        public void WriteValue(uint value) {
            WriteRawValue(value.ToString());
        }

        public void WriteValue(long value) {
            WriteRawValue(value.ToString());
        }

        public void WriteValue(ulong value) {
            WriteRawValue(value.ToString());
        }

        public void WriteValue(float value) {
            // use always . as decimal number separator, not depenend on operating system locale
            WriteRawValue(value.ToString(CultureInfo.InvariantCulture));
        }

        public void WriteValue(double value) {
            // use always . as decimal number separator, not depenend on operating system locale
            WriteRawValue(value.ToString(CultureInfo.InvariantCulture));
        }

        public void WriteValue(string value) {
            // The value is written between quotes with quotes, backslashes and control characters
            // escaped.
            WriteRawValue("\"" + EscapeString(value) + "\"");
        }

        private static string EscapeString(string value) {
            if (value == null) {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder(value.Length + 2);
            foreach (char c in value) {
                switch (c) {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < 0x20) {
                            sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        } else {
                            sb.Append(c);
                        }
                        break;
                }
            }
            return sb.ToString();
        }

        public void WriteValue(DateTime value) {
            // Converted to UTC and written in round-trip "o" format, which JsonReader turns back
            // into a DateTime.
            WriteValue(value.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture));
        }

        public void WriteValue(TimeSpan value) {
            // Written as a plain string, so JsonReader returns it as a string, not a TimeSpan.
            WriteValue(value.ToString());
        }

        /// <summary>
        /// Writes null; TryWriteEndMember also uses it for members left without a value.
        /// </summary>
        public void WriteValue() {
            WriteRawValue("null");
        }

        private void WriteSeparatorIfRequired() {
            if (stack[stackLength-1].Items > 0) {
                writer.Write(',');
            }
        }

        /// <summary>
        /// Every scalar passes these checks: it may not go directly into an object, and the root
        /// and each member take at most one value.
        /// </summary>
        private void WriteRawValue(string value) {
            if (stack[stackLength-1].ObjectType == JsonObjectType.Object) {
                throw new JsonFormatException("Cannot add value to {0}", new object[] { stack[stackLength-1].ObjectType });
            }
            if (stack[stackLength-1].ObjectType == JsonObjectType.Root && stack[stackLength-1].Items > 0) {
                throw new JsonFormatException("Cannot add multiple values to {0}", new object[] { stack[stackLength-1].ObjectType });
            }
            if (stack[stackLength-1].ObjectType == JsonObjectType.Member && stack[stackLength-1].Items > 0) {
                throw new JsonFormatException("Cannot add multiple values to {0}", new object[] { stack[stackLength-1].ObjectType });
            }

            WriteSeparatorIfRequired();

            // Later array elements start on a new line after the comma. A member's value finds
            // Items at 0 and stays on the key's line.
            if (stack[stackLength-1].Items > 0) {
                WriteNewline();
                WriteIndentation();
            }

            // empty array needs at least one indentation before closing
            if (stack[stackLength-1].ObjectType == JsonObjectType.Array && stack[stackLength-1].Items == 0) {
                WriteNewline();
                WriteIndentation();
            }

            writer.Write(value);

            // Incrementing after the write makes the next call emit a separator, and it makes a
            // member or the root refuse a second value.
            stack[stackLength-1].Items++;
        }
    }
}
