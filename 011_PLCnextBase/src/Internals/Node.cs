/*
 * Internal record for one parsed tag: its name, depth layer, text value, path name, tag kind and
 * list of properties.
 */
namespace PLCnextBase.Internals
{
	using System.Collections.Generic;
	
	
	internal struct Node
	{
		
		public string name;
		
		public int layer;
		
		public string value;
		
		public string pathName;
		
		public TagType tagType;
		
		public System.Collections.Generic.List<PBCL_udtXmlProperty> propertys;
	}
}
