/*
 * Contract for types that write themselves to XML and read themselves back from it.
 */
namespace PLCnextBase.Commons.Serialization.Xml
{
    public interface IXmlSerializable
    {
        void Serialize(XmlWriter writer);

        void Deserialize(XmlReader reader);
    }
}
