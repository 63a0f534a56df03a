namespace System.Diagnostics {
    
    /// <content>
    /// <para>
    /// Contains types used for diagnostic tasks, such as debugging code, tracing the operating behavior of an application, and measuring performance and resource-usage counters.
    /// </para>
    /// </content>
    internal class NamespaceDoc {
    }
}
