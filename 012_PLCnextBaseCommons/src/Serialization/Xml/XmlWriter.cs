/*
 * Writes XML as UTF-8 text to a stream, one call per element, attribute, text or comment, and
 * indents each nesting level by two spaces. A start tag is left without its closing bracket so
 * that attributes can still be appended to it. The next start element or comment closes that tag
 * with a line break, text closes it inline, and an end call on a tag that is still open writes it
 * in self-closing form. A stack of element names supplies each closing tag. WriteEndDocument uses
 * that stack to close everything still open before it flushes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace PLCnextBase.Commons.Serialization.Xml
{
    public class XmlWriter : IDisposable
    {
        private StreamWriter writer;
        /// <summary>
        /// Names of elements that have been started but not yet ended, innermost last.
        /// </summary>
        private LinkedList<string> elementStack = new LinkedList<string>();
        private Dictionary<string, string> namespaces = new Dictionary<string, string>();
        /// <summary>
        /// Current nesting depth; each level adds two spaces of indent.
        /// </summary>
        private int indentLevel;
        /// <summary>
        /// True while the latest start tag still lacks its closing bracket, which is the only state
        /// in which attributes may be written.
        /// </summary>
        private bool elementOpen;
        /// <summary>
        /// Set by WriteString so that the next end tag follows the text with no line break or
        /// indent; that end tag clears it again.
        /// </summary>
        private bool textWritten;

        public XmlWriter(Stream stream)
        {
            this.writer = new StreamWriter(stream, Encoding.UTF8);
            this.indentLevel = 0;
            this.elementOpen = false;
        }

        public void WriteStartDocument()
        {
            this.writer.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
        }

        /// <summary>
        /// The name is pushed before the parent's tag is closed. The indent uses the parent's
        /// depth, so a root element gets none and its child gets two spaces.
        /// </summary>
        public void WriteStartElement(string name)
        {
            this.elementStack.AddLast(name);
            this.CloseStartElement();
            this.WriteIndent();
            this.writer.Write("<" + name);
            this.elementOpen = true;
            ++this.indentLevel;
        }

        public void WriteStartElement(string name, string ns)
        {
            this.WriteStartElement(name);
            // The map is never filled in this class, so the xmlns attribute is written on every
            // element given a namespace.
            if (!this.namespaces.ContainsKey(ns))
            {
                this.WriteAttributeString("xmlns", ns);
            }
        }

        public void WriteEndElement()
        {
            // Needs at least one started element; on an empty stack Last is null.
            string name = this.elementStack.Last.Value;
            this.elementStack.RemoveLast();

            // The depth drops before indenting so that the end tag lines up with its start tag.
            --this.indentLevel;
            // A tag with no content yet becomes self-closing, e.g. <a x="1" />.
            if (this.elementOpen)
            {
                this.writer.WriteLine(" />");
                this.elementOpen = false;
            }
            else
            {
                // After text the end tag follows it directly, so the text reads back unchanged.
                if (!this.textWritten)
                {
                    this.WriteIndent();
                }
                this.writer.WriteLine("</" + name + ">");
                this.textWritten = false;
            }
        }

        public void WriteAttributeString(string name, string value)
        {
            if (elementOpen)
            {
                this.writer.Write(" " + name + "=\"" + EscapeXml(value, true) + "\"");
            }
            else
            {
                throw new InvalidOperationException("Cannot write attribute, no open element.");
            }
        }

        /// <summary>
        /// When value is null, the ns argument is written as the value instead, so prefix p, name n
        /// and ns u give p:n="u".
        /// </summary>
        public void WriteAttributeString(string nsprefix, string name, string value, string ns)
        {
            if (value == null)
            {
                this.WriteAttributeString(nsprefix + ":" + name, ns);
            }
            else
            {
                this.WriteAttributeString(nsprefix + ":" + name, value);
            }
        }

        public void WriteString(string text)
        {
            // Text is written inline with no indent or newline, right after the start tag.
            if (this.elementOpen)
            {
                this.writer.Write(">");
                this.elementOpen = false;
            }
            this.writer.Write(EscapeXml(text, false));
            this.textWritten = true;
        }

        public void WriteComment(string text)
        {
            this.CloseStartElement();
            this.WriteIndent();
            this.writer.WriteLine("<!-- " + text + " -->");
        }

        /// <summary>
        /// Closes the elements still open, innermost first, then flushes the buffered output to the
        /// stream.
        /// </summary>
        public void WriteEndDocument()
        {
            while (this.elementStack.Count > 0)
            {
                this.WriteEndElement();
            }
            this.writer.Flush();
        }

        private void WriteIndent()
        {
            for (int i = 0; i < this.indentLevel; ++i)
            {
                this.writer.Write("  ");
            }
        }

        /// <summary>
        /// Replaces &amp;, &lt; and &gt; with entities, and replaces double quotes only inside
        /// attribute values, since those are written between double quotes; "a&lt;b" becomes
        /// "a&amp;lt;b". A null text returns null.
        /// </summary>
        private static string EscapeXml(string text, bool attribute)
        {
            if (text == null)
            {
                return null;
            }
            StringBuilder sb = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                switch (c)
                {
                    case '&': sb.Append("&amp;"); break;
                    case '<': sb.Append("&lt;"); break;
                    case '>': sb.Append("&gt;"); break;
                    case '"':
                        if (attribute) { sb.Append("&quot;"); } else { sb.Append(c); }
                        break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }

        private void CloseStartElement()
        {
            if (elementOpen)
            {
                this.writer.WriteLine(">");
                this.elementOpen = false;
            }
        }
        /// <summary>
        /// Disposing the StreamWriter also closes the stream that was passed to the constructor.
        /// </summary>
        public void Dispose()
        {
            if (this.writer != null)
            {
                this.writer.Dispose();
            }
        }
    }
}
