/*
 * The finalizer calls Dispose(false) unless Dispose() has already suppressed finalization.
 */
namespace System.Internal {
	public abstract class Finalizable : Disposable
	{
		~Finalizable () {
			Dispose (false);
		}
	}
}
