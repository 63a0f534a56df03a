/*
 * Builds an ACF configuration XML document from lists of includes, libraries, processes and
 * components. Each entry writes its own element, and the document wraps each list in a section
 * element. Only writing is supported: every Deserialize here throws NotImplementedException.
 */
#region Using Directives

using PLCnextBase.Commons.Serialization.Xml;
using System;
using System.Collections.Generic;

#endregion

namespace PLCnextBase.Internals.PLCnext.Configuration
{
	class LibraryInfo : IXmlSerializable
	{
		public string Name = "";
		public string BinaryPath = "";

		public LibraryInfo(string name, string binaryPath)
		{
			this.Name = name;
			this.BinaryPath = binaryPath;
		}

		public void Deserialize(XmlReader reader)
		{
			throw new NotImplementedException();
		}

		public void Serialize(XmlWriter writer)
		{
			writer.WriteStartElement("Library");
			// The fields start as empty strings, so an attribute is left out only when the
			// constructor was passed null.
			if (this.Name != null)
				writer.WriteAttributeString("name", this.Name);
			if (this.BinaryPath != null)
				writer.WriteAttributeString("binaryPath", this.BinaryPath);
			writer.WriteEndElement();
		}
	}

	class ProcessInfo : IXmlSerializable
	{
		public string Name = "";
		public string SettingsPath = "";

		public ProcessInfo(string name, string settingsPath)
		{
			this.Name = name;
			this.SettingsPath = settingsPath;
		}

		public void Deserialize(XmlReader reader)
		{
			throw new NotImplementedException();
		}

		public void Serialize(XmlWriter writer)
		{
			writer.WriteStartElement("Process");
			if (this.Name != null)
				writer.WriteAttributeString("name", this.Name);
			if (this.SettingsPath != null)
				writer.WriteAttributeString("settingsPath", this.SettingsPath);
			writer.WriteEndElement();
		}
	}

	class ComponentInfo : IXmlSerializable
	{
		public string Name = "";
		public string Type = "";
		public string Library = "";
		public string Process = "";
		public string SettingsPath = "";

		/// <summary>
		/// process and settingsPath default to null, which leaves out the process attribute and the
		/// Settings child element.
		/// </summary>
		public ComponentInfo(string name, string type, string library, string process = null, string settingsPath = null)
		{
			this.Name = name;
			this.Type = type;
			this.Library = library;
			this.Process = process;
			this.SettingsPath = settingsPath;
		}

		public void Deserialize(XmlReader reader)
		{
			throw new NotImplementedException();
		}

		public void Serialize(XmlWriter writer)
		{
			writer.WriteStartElement("Component");
			// These three attributes are written unconditionally, unlike the optional process and
			// settings below.
			writer.WriteAttributeString("name", this.Name);
			writer.WriteAttributeString("type", this.Type);
			writer.WriteAttributeString("library", this.Library);
			// A whitespace-only process counts as absent: "  " writes no process attribute.
			if (this.Process != null && this.Process.Trim().Length > 0)
				writer.WriteAttributeString("process", this.Process);
			if (this.SettingsPath != null)
			{
				writer.WriteStartElement("Settings");
				// The path is trimmed only on output; the stored SettingsPath keeps its spaces.
				writer.WriteAttributeString("path", this.SettingsPath.Trim());
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}
	}

	class AcfConfigDocument : IXmlSerializable
	{
		/// <summary>
		/// IncludeInfo is the same type the notification logger document uses.
		/// </summary>
		public List<IncludeInfo> Includes = new List<IncludeInfo>();
		public List<LibraryInfo> Libraries = new List<LibraryInfo>();
		public List<ProcessInfo> Processes = new List<ProcessInfo>();
		public List<ComponentInfo> Components = new List<ComponentInfo>();

		public void Deserialize(XmlReader reader)
		{
			throw new NotImplementedException();
		}

		public void Serialize(XmlWriter writer)
		{
			writer.WriteStartDocument();
			// The root element is created in the schema namespace, and the xsi prefix is declared
			// right after so the schemaLocation attribute can use it.
			writer.WriteStartElement("AcfConfigurationDocument", "http://www.phoenixcontact.com/schema/acfconfig");
			writer.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
			writer.WriteAttributeString("xsi", "schemaLocation", null, "http://www.phoenixcontact.com/schema/acfconfig");

			writer.WriteAttributeString("schemaVersion", "1.0");
			writer.WriteComment("Created by PLCnextBase_1_7_1");

			// An empty list produces no section element at all; the sections that are written
			// always follow the order Includes, Libraries, Processes, Components.
			if (this.Includes.Count > 0)
			{
				writer.WriteStartElement("Includes");
				foreach (IncludeInfo fi in this.Includes)
					fi.Serialize(writer);
				writer.WriteEndElement();
			}
			if (this.Libraries.Count > 0)
			{
				writer.WriteStartElement("Libraries");
				foreach (LibraryInfo fi in this.Libraries)
					fi.Serialize(writer);
				writer.WriteEndElement();
			}
			if (this.Processes.Count > 0)
			{
				writer.WriteStartElement("Processes");
				foreach (ProcessInfo pi in this.Processes)
					pi.Serialize(writer);
				writer.WriteEndElement();
			}
			if (this.Components.Count > 0)
			{
				writer.WriteStartElement("Components");
				foreach (ComponentInfo ci in this.Components)
					ci.Serialize(writer);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
			writer.WriteEndDocument();
		}
	}
}
