namespace PLCnextBase.Commons.Exceptions
{
    /// <summary>
    /// Documents the namespace that the serializers import; it has no members.
    /// </summary>
    class NamespaceDoc
    {
    }
}
