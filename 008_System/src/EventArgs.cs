namespace System {
    //A utility class which (only) exposes a single field 
    public class EventArgs {
        public EventArgs() {}
        
        /// <summary>
        /// A shared instance, so handlers must not rely on reference identity beyond this.
        /// </summary>
        public static readonly EventArgs Empty = new EventArgs();
    }
}
