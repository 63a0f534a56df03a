namespace System.Runtime.InteropServices {
    public enum LayoutKind {
        Sequential = 0,
    }
}
