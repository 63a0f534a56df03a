/*
 * Serializes one archive notification to XML as a single Notification element whose name attribute
 * carries Name.
 */
#region Using Directives

using PLCnextBase.Commons.Serialization.Xml;
using System;

#endregion

namespace PLCnextBase.Internals.PLCnext.Configuration
{
	/// <summary>
	/// One notification of an archive, given by its name.
	/// </summary>
	public class NotificationInfo : IXmlSerializable
	{
		private string name;
		public string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}

		public void Serialize(XmlWriter writer)
		{
			writer.WriteStartElement("Notification");
			// The name is the element's only content, because nothing is written between the start
			// and end of the element.
			writer.WriteAttributeString("name", this.Name);
			writer.WriteEndElement();
		}

		public void Deserialize(XmlReader reader)
		{
			throw new NotImplementedException();
		}
	}
}
