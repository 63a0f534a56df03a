/*
 * Writes rows with the library's CSV writer and reads them back, feeds JSON text to its
 * event-driven reader with each event recorded as a short token, and loads the XML writer's output
 * with LINQ to XML to check it. The readers report only through events, so each test gathers what
 * its handlers receive and compares the whole sequence at once.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using PLCnextBase.Commons.Serialization.Csv;
using PLCnextBase.Commons.Serialization.Json;
using PLCnextBase.Commons.Serialization.Xml;
using Xunit;

namespace Tests
{
    public class SerializationTests
    {
        [Fact]
        public void CsvWriterOutputReadsBack()
        {
            // The cells contain ';', double quotes and a line break, so the read-back matches only
            // if the writer quoted and escaped them.
            string[][] rows = { new[] { "id", "a;b" }, new[] { "1", "say \"hi\";" }, new[] { "2", "two\nlines" } };
            StringWriter text = new StringWriter();
            CsvWriter writer = new CsvWriter(text);
            foreach (string[] row in rows)
            {
                foreach (string cell in row)
                {
                    writer.Write(cell);
                }
                writer.WriteDatasetEnd();
            }
            // Flushing before text is read ensures that no buffered output is missing.
            writer.Flush();

            List<string> cells = new List<string>();
            int datasets = 0;
            CsvReader reader = new CsvReader(new StringReader(text.ToString()));
            // CellData fires once per cell in order and DatasetCompleted once per record, so the
            // three rows give three completions.
            reader.CellData += (sender, value) => cells.Add(value);
            reader.DatasetCompleted += sender => datasets++;
            reader.ReadAll();
            Assert.Equal(rows.SelectMany(row => row), cells);
            Assert.Equal(3, datasets);

            // A line break in the first record, and a header line read with no handler attached
            text = new StringWriter();
            writer = new CsvWriter(text);
            // ReadAll(1) is told of one header line, which raises no cell event here; the quoted
            // line break in the first record must not be taken for the end of the header or the
            // record.
            writer.WriteHeaderLine("head");
            writer.Write("two\nlines");
            writer.WriteDatasetEnd();
            writer.Write("1");
            writer.WriteDatasetEnd();
            writer.Flush();
            cells.Clear();
            reader = new CsvReader(new StringReader(text.ToString()));
            reader.CellData += (sender, value) => cells.Add(value);
            reader.ReadAll(1);
            Assert.Equal(new[] { "two\nlines", "1" }, cells);

            // Written to a file, the records are there and the file closed once disposed
            string file = Path.GetTempFileName();
            // The path constructor opens the file itself, so Dispose must close it; /proc/self/fd
            // lists the process's open descriptors as links, and none may point at the file.
            writer = new CsvWriter(file);
            writer.Write("1");
            writer.WriteDatasetEnd();
            writer.Dispose();
            Assert.Equal("1\n", File.ReadAllText(file));
            Assert.DoesNotContain(new DirectoryInfo("/proc/self/fd").GetFileSystemInfos(), fd => fd.LinkTarget == file);
            File.Delete(file);
        }

        /// <summary>
        /// Turns events into tokens: braces and brackets for starts and ends, ',' after each array
        /// element, 'key:' for keys, and a value as its runtime type name plus its
        /// invariant-culture text, or null.
        /// </summary>
        private static List<string> ReadJson(string json)
        {
            List<string> events = new List<string>();
            JsonReader reader = new JsonReader(new StringReader(json));
            reader.ObjectStart += (sender, e) => events.Add("{");
            reader.ObjectEnd += (sender, e) => events.Add("}");
            reader.ArrayStart += (sender, e) => events.Add("[");
            reader.ArrayEnd += (sender, e) => events.Add("]");
            reader.ArrayElementCompleted += (sender, e) => events.Add(",");
            reader.Key += (sender, key) => events.Add(key + ":");
            reader.Value += (sender, value) => events.Add(value == null ? "null" : string.Format(CultureInfo.InvariantCulture, "{0} {1}", value.GetType().Name, value));
            reader.ReadAll();
            return events;
        }

        [Fact]
        public void JsonReaderRaisesEvents()
        {
            // Integers arrive as Int64 and fractions as Double; a ',' follows every array element
            // including the last, while object members get no separator.
            Assert.Equal(new[] { "{", "a:", "{", "b:", "[", "Int64 1", ",", "Double -2.5", ",", "String x", ",", "]", "}",
                "c:", "[", "Boolean True", ",", "Boolean False", ",", "null", ",", "]", "}" },
                ReadJson("{\"a\": {\"b\": [1, -2.5, \"x\"]}, \"c\": [true, false, null]}"));
        }

        [Fact]
        public void JsonReaderReadsEmptyObjectsEscapesAndExponents()
        {
            Assert.Equal(new[] { "{", "a:", "{", "}", "b\"q:", "String x\ny\"A/", "c:", "Double 1000", "d:", "Double -0.25", "}" },
                ReadJson("{\"a\": { }, \"b\\\"q\": \"x\\ny\\\"\\u0041\\/\", \"c\": 1e3, \"d\": -2.5E-1}"));
        }

        [Fact]
        public void XmlWriterWritesDefaultNamespace()
        {
            // Root declares urn:test as default namespace and the unprefixed Child inherits it,
            // while the attribute, having no prefix, stays in no namespace; WriteEndDocument
            // closes both open elements, and '<' and '&' must be escaped for Load to succeed.
            MemoryStream stream = new MemoryStream();
            XmlWriter writer = new XmlWriter(stream);
            writer.WriteStartDocument();
            writer.WriteStartElement("Root", "urn:test");
            writer.WriteAttributeString("a", "1 < 2");
            writer.WriteStartElement("Child");
            writer.WriteString("a & b");
            writer.WriteEndDocument();

            stream.Position = 0;
            XElement root = XDocument.Load(stream).Root;
            Assert.Equal("{urn:test}Root", root.Name.ToString());
            Assert.Equal("1 < 2", (string)root.Attribute("a"));
            Assert.Equal("{urn:test}Child", root.Elements().Single().Name.ToString());
            Assert.Equal("a & b", (string)root.Elements().Single());
        }
    }
}
