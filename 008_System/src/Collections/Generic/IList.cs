/*
 * Interface with no members; List<T> implements it as a marker.
 */
namespace System.Collections.Generic {
    public interface IList<T> {
    }
}
