/*
 * Base for IDisposable types. Dispose runs the overridable Dispose(bool), then marks the object
 * disposed so that CheckDisposed throws ObjectDisposedException. The static helpers dispose
 * objects and swallow any exception.
 */
namespace System.Internal {
	public abstract class Disposable : IDisposable
	{
		protected bool isDisposed;

		public void Dispose () {
			try {
				Dispose (true);
			} finally {
				isDisposed = true;
				GC.SuppressFinalize (this);
			}
		}

		protected virtual void Dispose (bool disposing) {
		}

		protected void CheckDisposed () {
			if (isDisposed) {
				throw new ObjectDisposedException (GetType ().ToString ());
			}
		}

		protected static void DisposeAndNull<T> (ref T arg) where T : IDisposable {
			if (arg != null) {
				try {
					// Clears the caller's reference before disposing, so it is default even when
					// Dispose throws.
					T disposable = arg;
					arg = default (T);
					disposable.Dispose ();
				} catch {
				}
			}
		}

		protected static void TryDisposeObject (object obj) {
			if (obj != null) {
				try {
					IDisposable disposable = obj as IDisposable;
					if (disposable != null) {
						disposable.Dispose ();
					}
				} catch {
				}
			}
		}
	}
}
