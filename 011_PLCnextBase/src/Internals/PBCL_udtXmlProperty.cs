/*
 * Name and value pair, the element type of a Node's property list.
 */
namespace PLCnextBase.Internals
{
	public struct PBCL_udtXmlProperty
	{
		public string name;
		public string value;
	}
}
