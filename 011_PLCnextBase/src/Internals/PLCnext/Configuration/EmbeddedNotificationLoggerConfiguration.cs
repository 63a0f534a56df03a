/*
 * Models a notification logger configuration as a tree of small objects and writes it as XML. The
 * document holds includes and archives, an archive holds notifications and optional storage, and
 * storage holds optional size limitation and size reduction settings. Each object writes its own
 * element and has its children write theirs inside it, so the element nesting follows the object
 * tree. Deserialize throws NotImplementedException in every class here, so these types are
 * output-only.
 */
#region Using Directives

using PLCnextBase.Commons.Serialization.Xml;
using System;
using System.Collections.Generic;

#endregion

namespace PLCnextBase.Internals.PLCnext.Configuration
{
	/// <summary>
	/// Only the path is written; the parameterless constructor leaves it as an empty string, which
	/// is still written as the path attribute.
	/// </summary>
	public class IncludeInfo : IXmlSerializable
	{
		public string Path = "";

		public IncludeInfo() { }
		public IncludeInfo(string path)
		{
			this.Path = path;
		}

		public void Serialize(XmlWriter writer)
		{
			writer.WriteStartElement("Include");
			writer.WriteAttributeString("path", this.Path);
			writer.WriteEndElement();
		}

		public void Deserialize(XmlReader reader)
		{
			throw new NotImplementedException();
		}
	}

	public class NotificationLoggerConfigurationDocument : IXmlSerializable
	{
		private List<IncludeInfo> includes = new List<IncludeInfo>();
		/// <summary>
		/// The setter replaces the list object; Serialize reads Count, so the list must not be null
		/// when the document is written.
		/// </summary>
		public List<IncludeInfo> Includes
		{
			get { return this.includes; }
			set { this.includes = value; }
		}

		private List<ArchiveInfo> archives = new List<ArchiveInfo>();
		public List<ArchiveInfo> Archives
		{
			get { return this.archives; }
			set { this.archives = value; }
		}

		public NotificationLoggerConfigurationDocument() { }

		/// <summary>
		/// Each convenience constructor seeds one list with a single entry and leaves the other
		/// list empty.
		/// </summary>
		public NotificationLoggerConfigurationDocument(IncludeInfo include)
		{
			this.Includes.Add(include);
		}

		public NotificationLoggerConfigurationDocument(ArchiveInfo archive)
		{
			this.Archives.Add(archive);
		}

		public void Serialize(XmlWriter writer)
		{
			writer.WriteStartDocument();
			writer.WriteStartElement("NotificationLoggerConfigurationDocument", "http://www.phoenixcontact.com/schema/notificationloggerconfiguration");
			writer.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
			writer.WriteAttributeString("xsi", "schemaLocation", null, "http://www.phoenixcontact.com/schema/notificationloggerconfiguration");

			writer.WriteAttributeString("schemaVersion", "1.0");
			writer.WriteComment("Created by PLCnextBase_1_7_1");

			// An empty list writes no section element, and Includes always comes before Archives.
			if (this.Includes.Count > 0)
			{
				writer.WriteStartElement("Includes");
				foreach (IncludeInfo ii in this.Includes)
					ii.Serialize(writer);
				writer.WriteEndElement();
			}
			if (this.Archives.Count > 0)
			{
				writer.WriteStartElement("Archives");
				foreach (ArchiveInfo ai in this.Archives)
					ai.Serialize(writer);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
			writer.WriteEndDocument();
		}

		public void Deserialize(XmlReader reader)
		{
			throw new NotImplementedException();
		}
	}

	public class ArchiveInfo : IXmlSerializable
	{
		private string name;
		public string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}

		/// <summary>
		/// Starts empty so Serialize can iterate it without a null check; the setter can replace
		/// it.
		/// </summary>
		private List<NotificationInfo> notifications = new List<NotificationInfo>();
		public List<NotificationInfo> Notifications
		{
			get { return this.notifications; }
			set { this.notifications = value; }
		}

		private StorageInfo storage;
		public StorageInfo Storage
		{
			get { return this.storage; }
			set { this.storage = value; }
		}

		public ArchiveInfo() { }
		public ArchiveInfo(string name)
		{
			this.Name = name;
		}

		public void Serialize(XmlWriter writer)
		{
			// Name is required, and the exception is thrown before anything is written for this
			// archive.
			if (this.Name == null)
			{
				throw new ArgumentNullException("Name");
			}
			writer.WriteStartElement("Archive");
			writer.WriteAttributeString("name", this.Name);
			// Notifications is written even when the list is empty, as an empty element, while
			// Storage is only written when set.
			writer.WriteStartElement("Notifications");
			foreach (NotificationInfo ni in this.Notifications)
			{
				ni.Serialize(writer);
			}
			writer.WriteEndElement();
			if (this.Storage != null)
				this.Storage.Serialize(writer);
			writer.WriteEndElement();
		}

		public void Deserialize(XmlReader reader)
		{
			throw new NotImplementedException();
		}
	}

	public class StorageInfo : IXmlSerializable
	{
		private string path;
		public string Path
		{
			get { return this.path; }
			set { this.path = value; }
		}

		private SizeLimitationInfo sizeLimitation;
		public SizeLimitationInfo SizeLimitation
		{
			get { return this.sizeLimitation; }
			set { this.sizeLimitation = value; }
		}

		private SizeReductionInfo sizeReduction;
		public SizeReductionInfo SizeReduction
		{
			get { return this.sizeReduction; }
			set { this.sizeReduction = value; }
		}

		public void Serialize(XmlWriter writer)
		{
			writer.WriteStartElement("Storage");
			// Path is written as given, with no null check, unlike the optional child settings
			// below.
			writer.WriteAttributeString("path", this.Path);
			// Children come in a fixed order, size limitation and then size reduction, each only
			// when set.
			if (this.SizeLimitation != null)
			{
				this.SizeLimitation.Serialize(writer);
			}
			if (this.SizeReduction != null)
			{
				this.SizeReduction.Serialize(writer);
			}
			writer.WriteEndElement();
		}

		public void Deserialize(XmlReader reader)
		{
			throw new NotImplementedException();
		}
	}

	public class SizeLimitationInfo : IXmlSerializable
	{
		private FileSizeLimitationInfo fileSizeLimitation;
		public FileSizeLimitationInfo FileSizeLimitation
		{
			get { return this.fileSizeLimitation; }
			set { this.fileSizeLimitation = value; }
		}

		public void Serialize(XmlWriter writer)
		{
			writer.WriteStartElement("SizeLimitation");
			// When no file size limit is set, an empty SizeLimitation element is still written.
			if(this.FileSizeLimitation != null)
			{
				this.FileSizeLimitation.Serialize(writer);
			}
			writer.WriteEndElement();
		}

		public void Deserialize(XmlReader reader)
		{
			throw new NotImplementedException();
		}
	}

	public class FileSizeLimitationInfo : IXmlSerializable
	{
		/// <summary>
		/// The size is kept as text and written verbatim, defaulting to "1MB".
		/// </summary>
		private string maxFileSize = "1MB";
		public string MaxFileSize
		{
			get { return this.maxFileSize; }
			set { this.maxFileSize = value; }
		}

		public void Serialize(XmlWriter writer)
		{
			writer.WriteStartElement("FileSizeLimitation");
			writer.WriteAttributeString("MaxFileSize", this.MaxFileSize);
			writer.WriteEndElement();
		}

		public void Deserialize(XmlReader reader)
		{
			throw new NotImplementedException();
		}
	}
	public class SizeReductionInfo : IXmlSerializable
	{
		private DeleteOldestEntriesInfo deleteOldestEntries;
		public DeleteOldestEntriesInfo DeleteOldestEntries
		{
			get { return this.deleteOldestEntries; }
			set { this.deleteOldestEntries = value; }
		}

		public void Serialize(XmlWriter writer)
		{
			writer.WriteStartElement("SizeReduction");
			// As with SizeLimitation, an empty SizeReduction element is written when no rule is
			// set.
			if (this.DeleteOldestEntries != null)
			{
				this.DeleteOldestEntries.Serialize(writer);
			}
			writer.WriteEndElement();
		}

		public void Deserialize(XmlReader reader)
		{
			throw new NotImplementedException();
		}
	}

	public class DeleteOldestEntriesInfo : IXmlSerializable
	{
		/// <summary>
		/// Defaults to 100 and is written as its decimal string, so the default appears as "100".
		/// </summary>
		private int numberOfEntriesToDelete = 100;
		public int NumberOfEntriesToDelete
		{
			get { return this.numberOfEntriesToDelete; }
			set { this.numberOfEntriesToDelete = value; }
		}

		public void Serialize(XmlWriter writer)
		{
			writer.WriteStartElement("DeleteOldestEntires");
			writer.WriteAttributeString("NumberOfEntriesToDelete", this.NumberOfEntriesToDelete.ToString());
			writer.WriteEndElement();
		}

		public void Deserialize(XmlReader reader)
		{
			throw new NotImplementedException();
		}
	}
}
