/*
 * Reads a simple XML file into a flat list of nodes, lets callers query and change attribute
 * values, and writes the list back out. Load cuts all <? ?> declarations into header. It then
 * scans the rest character by character, adding one entry per start tag and one per closing tag,
 * each with a dotted path built from the enclosing element names. The query and set methods search
 * that list by element name or by path, and GetNextParameter keeps a cursor between calls.
 * SafeToXml rebuilds the markup from header and the list.
 */
using System;
using System.IO;
using System.Xml;
using System.Threading;
using System.Collections.Generic;
using PLCnextBase.Commons.Types;

using Eclr;

namespace PLCnextBase.Internals
{
    class Xml
    {
        /// <summary>
        /// Load clears the message at its start and sets the message and diagnostic codes when it
        /// fails.
        /// </summary>
        Result resultLo; public Result Result { get { return resultLo; } }

        /// <summary>
        /// Entries in document order. A start-tag entry has the dotted path of the element itself
        /// as pathName, such as "root.item". An end-tag entry carries the parent path with a
        /// trailing dot, such as "root.", plus the element name.
        /// </summary>
        public List<Node> NodeList = new List<Node>();
        /// <summary>
        /// Declarations cut from the file text by Load and written back unchanged at the top by
        /// SafeToXml.
        /// </summary>
        public string[] header = new string[0];
        /// <summary>
        /// Cursor of GetNextParameter: the index of the next NodeList entry it will examine.
        /// </summary>
        int parameterCnt;

        public Xml()
        {
            resultLo.DiagCodes = new ushort[2];
        }

        public Status Load(string FileName)
        {
            resultLo.message = "";
            // Every Load starts with a new, empty node list, dropping the results of an earlier
            // Load.
            NodeList = null;

            if (NodeList == null)
            {
                NodeList = new List<Node>();

            }
            StreamReader sr;
            try
            {
                sr = new StreamReader(FileName);
            }
            catch (Exception ex)
            {
                resultLo.message = ex.Message;
                resultLo.DiagCodes = new ushort[] { 49984, 7 };
                return Status.Error;
            }

            // Lines are joined with nothing between them, so the scanner works on one string
            // without line breaks.
            string fileText = "";
            while (!sr.EndOfStream)
                fileText = fileText + sr.ReadLine();
            sr.Close();
            sr.Dispose();
            string[] declarations = new string[0];
            if (fileText.Contains("<?"))
            {
                // Each <? ?> block is cut out in file order and kept in header; a file without one
                // is rejected before any parsing.
                while (fileText.Contains("<?"))
                {
                    int startPos = fileText.IndexOf("<?");
                    int stopPos = fileText.IndexOf("?>") + 2;
                    declarations = AddStringToArray(declarations, fileText.Substring(startPos, stopPos - startPos));
                    fileText = fileText.Remove(startPos, stopPos - startPos);
                }
                header = declarations;

            }
            else
            {
                resultLo.message = "Header NOK";
                resultLo.DiagCodes = new ushort[] { 51457, 1 };
                return Status.Error;

            }

            // nodePathName holds the names of the currently open elements with a trailing dot,
            // such as "root.item.". Start tags extend it and end tags pop the last name.
            string nodePathName = "";
            int layer = 0;
            int charPos = 0;
            while (charPos < fileText.Length)
            {
                // Each pass sleeps for at least a millisecond before handling one comment, tag or
                // stray character, so parse time grows with the size of the file.
                Thread.Sleep(1);
                try
                {
                    // A comment is skipped up to its closing -->, leaving the position on the
                    // final '>', which the checks below step over as a stray character.
                    if (fileText.Substring(charPos, 4).Contains("<!--"))
                    {
                        while (fileText.Substring(charPos, 3) != "-->")
                        {
                            charPos++;
                        }
                        charPos++;
                        charPos++;
                    }
                    // Closing tag: the name is read up to '>', while a bare "/>" found here is
                    // recorded with the name "/". Either way the last name is popped, so with path
                    // "root.item." the entry gets pathName "root." and the path continues as
                    // "root.".
                    if (fileText.Substring(charPos, 2).Contains("</") || fileText.Substring(charPos, 2).Contains("/>"))
                    {
                        Node node = new Node();
                        if (node.propertys == null)
                        {
                            node.propertys = new List<PBCL_udtXmlProperty>();
                        }
                        if (fileText.Substring(charPos, 2).Contains("</"))
                        {
                            charPos++;
                            charPos++;

                            while (fileText.Substring(charPos, 1) != ">")
                            {
                                node.name = node.name + fileText.Substring(charPos, 1);
                                charPos++;
                            }
                            charPos++;
                        }
                        else
                        {
                            charPos++;
                            charPos++;
                            node.name = "/";
                        }

                        node.tagType = TagType.EndTag;
                        nodePathName = RemoveLastNodeFromPath(nodePathName);

                        node.pathName = nodePathName;
                        NodeList.Add(node);

                    }
                    else if (fileText.Substring(charPos, 1) == "<")
                    {
                        // Start tag: the name ends at '>', a space or "/>". layer records how many
                        // start tags came before this one.
                        Node node = new Node();
                        if (node.propertys == null)
                        {
                            node.propertys = new List<PBCL_udtXmlProperty>();
                        }
                        if (node.name == null)
                        {
                            node.name = "";
                        }
                        charPos++;
                        while (!fileText.Substring(charPos, 1).Contains(">") && !fileText.Substring(charPos, 1).Contains(" ") && !fileText.Substring(charPos, 2).Contains("/>"))
                        {
                            node.name = node.name + fileText.Substring(charPos, 1);
                            charPos++;
                        }
                        node.pathName = nodePathName + node.name;
                        nodePathName = nodePathName + node.name + ".";
                        node.layer = layer;
                        layer++;
                        // A self-closing tag pops its name again at once and gets no separate end
                        // entry.
                        if (fileText.Substring(charPos, 2).Contains("/>"))
                        {
                            nodePathName = RemoveLastNodeFromPath(nodePathName);
                            charPos++;
                        }

                        if (fileText.Substring(charPos, 1) == " ")
                        {
                            // Attributes must look like name="value". The two steps past '='
                            // assume the opening double quote follows directly, and the value runs
                            // to the next double quote. The loop ends at '>', or, for a
                            // self-closing tag, pops the path and stops on its '>'.
                            while (true)
                            {
                                PBCL_udtXmlProperty subElement = new PBCL_udtXmlProperty();

                                while (fileText.Substring(charPos, 1) == " ")
                                    charPos++;

                                while (fileText.Substring(charPos, 1) != "=")
                                {
                                    if (subElement.name == null)
                                    {
                                        subElement.name = "";
                                    }

                                    subElement.name = subElement.name + fileText.Substring(charPos, 1);
                                    charPos++;
                                }
                                charPos++;
                                charPos++;

                                while (fileText.Substring(charPos, 1) != "\"")
                                {
                                    if (subElement.value == null)
                                    {
                                        subElement.value = "";
                                    }
                                    subElement.value = subElement.value + fileText.Substring(charPos, 1);
                                    charPos++;
                                }

                                charPos++;


                                if (node.propertys == null)
                                {
                                    node.propertys = new List<PBCL_udtXmlProperty>();
                                }
                                node.propertys.Add(subElement);

                                while (fileText.Substring(charPos, 1) == " ")
                                    charPos++;



                                if (fileText.Substring(charPos, 1).Contains(">"))
                                {
                                    break;
                                }
                                else if (fileText.Substring(charPos, 2).Contains("/>"))
                                {
                                    nodePathName = RemoveLastNodeFromPath(nodePathName);
                                    charPos++;
                                    break;
                                }

                            }
                        }


                        // Text after the tag's '>' up to the next '<' becomes the node value,
                        // including whitespace between tags.
                        if (fileText.Substring(charPos, 1).Contains(">"))
                        {
                            charPos++;

                            while (!fileText.Substring(charPos, 1).Contains("<"))
                            {
                                node.value = node.value + fileText.Substring(charPos, 1);
                                charPos++;
                            }

                        }
                        // Every start-tag entry gets ShortEndTag, self-closing or not; SafeToXml
                        // decides from the following entries whether to write it open or closed.
                        node.tagType = TagType.ShortEndTag;
                        NodeList.Add(node);
                    }
                    else
                        charPos++;
                }
                catch (Exception ex)
                {
                    // Any read past the end of the text, for example inside an unfinished tag,
                    // throws and is reported here as a parse error.
                    resultLo.message = ex.Message;
                    resultLo.DiagCodes = new ushort[] { 51457, 2 };
                    return Status.Error;

                }
            }
            return Status.Done;
        }

        /// <summary>
        /// Drops the last name and keeps the trailing dot: "a.b." becomes "a.", and "a." becomes
        /// the empty string.
        /// </summary>
        static string RemoveLastNodeFromPath(string nodePathName)
        {
            if (nodePathName.Length > 0 && nodePathName.Substring(nodePathName.Length - 1) == ".")
                nodePathName = nodePathName.Remove(nodePathName.Length - 1);
            int max_length = nodePathName.LastIndexOf(".");
            if (max_length > 0)
                nodePathName = nodePathName.Remove(max_length + 1);
            else
                nodePathName = "";
            return nodePathName;
        }

        /// <summary>
        /// Counts every NodeList entry with that element name, end-tag entries included, since they
        /// carry the name too; &lt;p&gt;&lt;/p&gt; counts twice and &lt;p/&gt; once.
        /// </summary>
        public int GetParameterListCnt(string nodeName)
        {
            int nrOfItems = 0;
            if (NodeList != null)
            {
                for (int run_point = 0; run_point < NodeList.Count; run_point++)
                {
                    if (NodeList[run_point].name == nodeName)
                    {
                        nrOfItems = nrOfItems + 1;
                    }
                }

                return nrOfItems;
            }
            ErrorLog.SetError("XML parser: Get parameter is executed without to parse the xml file.");
            return 0;


        }

        /// <summary>
        /// Returns the property list of the next entry named nodeName from the cursor on, and moves
        /// past it. At the end it returns false and sets the cursor back to 0: with matches at
        /// entries 2 and 5, three calls give entry 2, entry 5, then false. The list handed out is
        /// the entry's own List object, so changes to it change NodeList.
        /// </summary>
        public bool GetNextParameter(string nodeName, ref List<PBCL_udtXmlProperty> arrayList)
        {
            if (NodeList != null)
            {
                while (parameterCnt < NodeList.Count)
                {
                    Node node = NodeList[parameterCnt];
                    if (node.name == nodeName)
                    {
                        arrayList = node.propertys;
                        parameterCnt++;

                        return true;

                    }
                    parameterCnt++;
                }
                if (parameterCnt == NodeList.Count)
                {
                    parameterCnt = 0;
                }
            }
            return false;

        }

        /// <summary>
        /// Finds the first entry whose pathName equals nodeName, a full dotted path such as
        /// "root.item". Only when that entry has a property named like searchFor does it set the
        /// property named setProperty.name. The value of searchFor plays no part, and later entries
        /// with the same path are not examined.
        /// </summary>
        public bool SetValueByPropertyName(string nodeName, PBCL_udtXmlProperty searchFor, PBCL_udtXmlProperty setProperty)
        {

            if (NodeList != null)
            {
                for (int run_point = 0; run_point < NodeList.Count; run_point++)
                {
                    Node node = NodeList[run_point];
                    if (node.pathName == nodeName)
                    {
                        for (int subElement_point = 0; subElement_point < node.propertys.Count; subElement_point++)
                        {
                            PBCL_udtXmlProperty subElement = node.propertys[subElement_point];
                            if (subElement.name == searchFor.name)
                            {
                                for (int point = 0; point < node.propertys.Count; point++)
                                {
                                    subElement = node.propertys[point];
                                    if (subElement.name == setProperty.name)
                                    {
                                        subElement.value = setProperty.value;
                                        // The changed property and node are stored back into their
                                        // lists so the update is kept in NodeList.
                                        node.propertys[point] = subElement;
                                        NodeList[run_point] = node;
                                        return true;
                                    }
                                }
                                ErrorLog.SetError("XML parser: SetProperty not found");
                                return false;

                            }
                        }
                        ErrorLog.SetError("XML parser: Property not found");
                        return false;
                    }
                }
                ErrorLog.SetError("XML parser: " + nodeName + "not found");
                return false;
            }
            ErrorLog.SetError("XML parser: Set parameter: Parameter not found");
            return false;
        }

        /// <summary>
        /// Like SetValueByPropertyName without the searchFor condition: the first entry with that
        /// path gets its property named setProperty.name changed.
        /// </summary>
        public bool SetValueByNodeName(string nodeName, PBCL_udtXmlProperty setProperty)
        {

            if (NodeList != null)
            {
                for (int run_point = 0; run_point < NodeList.Count; run_point++)
                {
                    Node node = NodeList[run_point];
                    if (node.pathName == nodeName)
                    {
                        for (int subElement_point = 0; subElement_point < node.propertys.Count; subElement_point++)
                        {
                            PBCL_udtXmlProperty subElement = node.propertys[subElement_point];
                            if (subElement.name == setProperty.name)
                            {
                                subElement.value = setProperty.value;
                                node.propertys[subElement_point] = subElement;
                                NodeList[run_point] = node;
                                return true;
                            }
                        }
                        ErrorLog.SetError("XML parser: Property not found");
                        return false;
                    }
                }
                ErrorLog.SetError("XML parser: " + nodeName + "not found");
                return false;
            }
            ErrorLog.SetError("XML parser: Set parameter: Parameter not found");
            return false;
        }
        /// <summary>
        /// Writes the header lines, then each entry in order. Start tags, and end tags that follow
        /// another end tag, are indented two spaces per dot in their pathName, so "root.item" and
        /// the end entry "root." each get two spaces.
        /// </summary>
        public bool SafeToXml(string NewPath)
        {
            if (NodeList != null)
            {
                StreamWriter sw = new StreamWriter(NewPath);
                foreach (string txtLine in header)
                {
                    sw.WriteLine(txtLine);
                }
                for (int run_point = 0; run_point < NodeList.Count; run_point++)
                {
                    Node node = NodeList[run_point];
                    bool addTabs = false;
                    if (node.tagType == TagType.ShortEndTag)
                    {
                        addTabs = true;
                    }
                    else if ((node.tagType == TagType.EndTag) && (run_point > 0) && (NodeList[run_point - 1].tagType == TagType.EndTag))
                    {
                        addTabs = true;
                    }
                    if (addTabs && (node.pathName != null) && (node.pathName != "") && (node.pathName.IndexOf(".") > 0))
                    {
                        var tabs = node.pathName.Split(new[] { '.' }).Length - 1;
                        for (int loop = 0; loop < tabs; loop++)
                        {
                            sw.Write("  ");
                        }
                    }
                    if (node.tagType == TagType.ShortEndTag)
                    {
                        sw.Write("<" + node.name);

                        if (node.propertys != null)
                        {
                            for (int subElement_point = 0; subElement_point < node.propertys.Count; subElement_point++)
                            {
                                PBCL_udtXmlProperty subElement = node.propertys[subElement_point];
                                sw.Write(" " + subElement.name + "=\"" + subElement.value + "\"");

                            }
                        }
                        // A start tag is written open when the next entry is its own end tag or
                        // lies inside it by path; otherwise it is closed with "/>". For
                        // "root.item", a following end entry "root." named item, or an entry
                        // "root.item.x", keeps it open, while "root.other" closes it.
                        bool isOpen = run_point + 1 < NodeList.Count && ((NodeList[run_point + 1].tagType == TagType.EndTag && NodeList[run_point + 1].pathName + NodeList[run_point + 1].name == node.pathName) || (NodeList[run_point + 1].pathName != null && NodeList[run_point + 1].pathName.StartsWith(node.pathName + ".", StringComparison.Ordinal)));
                        sw.Write(isOpen ? ">" : "/>");
                        sw.Write(node.value);
                        // A newline follows only when the next entry is another start tag; end
                        // tags always end their line.
                        if (run_point + 1 < NodeList.Count && NodeList[run_point + 1].tagType == TagType.ShortEndTag) sw.Write(System.Environment.NewLine);

                    }
                    else if (node.tagType == TagType.EndTag)
                    {
                        sw.Write("</" + node.name + ">");
                        sw.Write(System.Environment.NewLine);
                    }
                }
                sw.Close();
                sw.Dispose();


            }
            return false;
        }




        /// <summary>
        /// Returns a new array one element longer with newString last; the input array is left
        /// unchanged.
        /// </summary>
        static string[] AddStringToArray(string[] arrString, string newString)
        {
            string[] expandedArrString = new string[arrString.Length + 1];
            int point = 0;
            for (; point < arrString.Length; point++)
            {
                expandedArrString[point] = arrString[point];
            }
            expandedArrString[point] = newString;
            return expandedArrString;
        }
    }
}
