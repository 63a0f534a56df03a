/*
 * Kind of a Node's tag: start tag, end tag or short end tag.
 */
namespace PLCnextBase.Internals
{
	internal enum TagType
	{
		
		starTag = 0,
		
		EndTag = 1,
		
		ShortEndTag = 2,
	}
}
