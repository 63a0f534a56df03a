namespace System.Reflection {
    public enum MemberTypes {
        Method = 8,
    }
}
