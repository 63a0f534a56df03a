/*
 * Kinds of DateTime; its constructor rejects any value outside 0 to 2.
 */
namespace System {
    public enum DateTimeKind {
        Unspecified = 0,
        Utc = 1,
        Local = 2,
    }
}
