namespace System.Runtime.Remoting {
    public enum WellKnownObjectMode {
    }
}
