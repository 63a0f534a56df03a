/*
 * Declares a class with only an empty constructor and no other members.
 */
namespace PLCnextBase.Commons.Serialization.Xml
{
    public class XmlReader
    {
        public XmlReader()
        {
        }
    }
}
