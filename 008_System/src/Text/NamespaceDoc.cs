namespace System.Text
{
    //
    // This class is used by documentation generator to gain access
    // to information about a namespace, such as the application infor-
    // mation file or the base permission set. The actual content of
    // this class is not interesting at all; it just has to have the
    // right name.
    //
    class NamespaceDoc 
	{}
}
