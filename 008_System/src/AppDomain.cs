using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Eclr.Internal;

namespace System {
	/// <summary>
	/// AppDomain component for ECLR.
	/// It is delegating most of the operations to the native code.
	/// </summary>
	public sealed class AppDomain {
		#region Static members.

		/// <summary>
		/// Backing member for "CurrentDomain".
		/// </summary>
		private static AppDomain currentDomain;

		/// <summary>
		/// Used for Environment.NewLine.
		/// </summary>
		internal static string newLine;

		/// <summary>
		/// The GC heap to be used.
		/// </summary>
		internal unsafe static void* GCHeapHandle;

		/// <summary>
		/// The current AppDomain handle.
		/// </summary>
		internal unsafe static void* AppDomainHandle;

		/// <summary>
		/// Initializes the <see cref="AppDomain"/> component.
		/// </summary>
		[Export]
		[SkipLocalRoot]
		unsafe static AppDomain() {
			// The handle is fetched first because the GC heap handle and the single domain
			// instance below are both derived from it.
			AppDomainHandle = AppDomainInternal.GetAppDomainHandle2(typeof(AppDomain));
			GCHeapHandle = AppDomainInternal.GetGcHeapHandle(AppDomainHandle);

			// Created last so the constructor can rely on AppDomainHandle already being set.
			currentDomain = new AppDomain(AppDomainHandle);
		}

		#endregion

		#region Constructors.

		/// <summary>
		/// Private constructor, used by the static constructor.
		/// </summary>
		/// <param name="appDomainHandle">The AppDomain handle.</param>
		private unsafe AppDomain(void* appDomainHandle) {
			this.appDomainHandle = appDomainHandle;

			// This is here to avoid circular references in the static constructor.
			//
			string newLine = GCInternal.Newstr(2);
			// The two characters are written straight into the new string's buffer, giving "\r\n"
			// as the default before the native call may overwrite it.
			char* buf = GCInternal.charbuffer(newLine);
			*buf++ = '\r';
			*buf = '\n';

			// The native side receives the preallocated two-character string and may fill it in
			// place; newLine is only published after that.
			EnvironmentInternal.GetNewLine(newLine);
			AppDomain.newLine = newLine;
		}

		#endregion

		#region Properties.

		/// <summary>
		/// Returned from backing member <see cref="currentDomain"/>
		/// </summary>
		public static AppDomain CurrentDomain {
			get {
				return AppDomain.currentDomain;
			}
		}

		/// <summary>
		/// Returned from backing member <see cref="domainName"/>
		/// </summary>
		public unsafe string FriendlyName {
			get {
				// The name is read from native code once and cached; later calls return the same
				// string instance.
				if (domainName == null) {
					byte* nullTerminated = AppDomainInternal.GetAppDomainName2(appDomainHandle);
					domainName = String.Create((sbyte*) nullTerminated);
				}

				return domainName;
			}
		}

		/// <summary>
		/// Backing member for FriendlyName property.
		/// </summary>
		private string domainName;

		/// <summary>
		/// The AppDomain handle.
		/// </summary>
		internal unsafe void* appDomainHandle;

		#endregion

		#region Public methods.

		/// <summary>
		/// Gets the data of a AppDomain.
		/// Only one data named "ECLR_APPDOMAIN_HANDLE" is supported.
		/// </summary>
		/// <param name="name">Data name.</param>
		/// <returns>The object handle.</returns>
		public unsafe object GetData(string name) {
			if (name == null) {
				ThrowArgumentNullException();
			}

			// Any other name yields null rather than an exception.
			if (String.Equals(name, "ECLR_APPDOMAIN_HANDLE")) {
				return new IntPtr(appDomainHandle);
			}

			return null;
		}

		/// <summary>
		/// Compares equality of AppDomain objects.
		/// First cast the given object.
		/// Then compare AppDomain handles.
		/// </summary>
		/// <param name="other">The object to compare.</param>
		/// <returns>True if they are equal.</returns>
		public unsafe override bool Equals(object other) {
			AppDomain right = other as AppDomain;
			
			if (right == null) {
				return false;
			}

			// Two AppDomain objects are equal exactly when they wrap the same native handle,
			// matching GetHashCode below.
			return ((void*) appDomainHandle) == right.appDomainHandle;
		}
		
		/// <summary>
		/// Gets the hash code of the object.
		/// Just return the handle as hash code.
		/// </summary>
		/// <returns>The hash code.</returns>
		public unsafe override int GetHashCode() {
			// On 64-bit pointers the cast keeps only the low 32 bits, so distinct handles can
			// share a hash code.
			return (int) appDomainHandle;
		}
		
		/// <summary>
		/// Converts the AppDomain object to a string.
		/// Simply do it by "FriendlyName".
		/// </summary>
		/// <returns>The friendly name.</returns>
		public override string ToString() {
			return FriendlyName;
		}
		
		#endregion

		#region Internal methods.
		
		/// <summary>
		/// Checks if the AppDomain is aborted.
		/// </summary>
		/// <returns>True if the AppDomain is aborted.</returns>
		internal unsafe bool IsAborted() {
			return AppDomainInternal.IsAborted(appDomainHandle);
		}
		
		#endregion

		#region Internally used to throw exceptions, mapped to native code.

		/// <summary>
		/// These helpers let native code raise managed exceptions by calling a fixed method rather
		/// than constructing the exception itself.
		/// </summary>
		internal static void ThrowArgumentNullException() {
			throw new ArgumentNullException();
		}

		internal static void ThrowArgumentException() {
			throw new ArgumentException();
		}

		internal static void ThrowFormatException() {
			throw new FormatException();
		}

		internal static void ThrowNotSupportedException() {
			throw new NotSupportedException();
		}

		internal static void ThrowTypeLoadException() {
			throw new TypeLoadException();
		}

		internal static void ThrowTargetException() {
			throw new System.Reflection.TargetException();
		}

		internal static void ThrowNullReferenceException() {
			throw new NullReferenceException();
		}

		internal static void ThrowArgumentOutOfRangeException() {
			throw new ArgumentOutOfRangeException();
		}

		internal static void ThrowIndexOutOfRangeException() {
			throw new IndexOutOfRangeException();
		}

		internal static void ThrowOutOfMemoryException() {
			throw new OutOfMemoryException();
		}

		internal static void ThrowArrayTypeMismatchException() {
			throw new ArrayTypeMismatchException();
		}

		internal static void ThrowInvalidCastException() {
			throw new InvalidCastException();
		}

		internal static void ThrowInvalidOperationException() {
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Throws an OperationCanceledException, and will be mapped back to ThreadAbortException.
		/// </summary>
		internal static void ThrowOperationCanceledException() {
			// Despite the method name, a ThreadAbortException is thrown, the same as
			// ThrowThreadAbortException.
			throw new Threading.ThreadAbortException();
		}

		internal static void ThrowOverflowException() {
			throw new OverflowException();
		}

		internal static void ThrowThreadAbortException() {
			throw new Threading.ThreadAbortException();
		}

		internal static void ThrowThreadInterruptedException() {
			throw new Threading.ThreadInterruptedException();
		}

		internal static void ThrowExecutionEngineException() {
			throw new ExecutionEngineException();
		}

		internal static void ThrowObjectDisposedException() {
			// ObjectDisposedException requires an object name, so an empty one is passed.
			throw new ObjectDisposedException("");
		}

		internal static void ThrowLockRecursionException() {
			throw new Threading.LockRecursionException();
		}

		internal static void ThrowSynchronizationLockException() {
			throw new Threading.SynchronizationLockException();
		}

		/// <summary>
		/// Simply throw exception objects in the native code.
		/// </summary>
		/// <param name="e">The Exception object.</param>
		internal static void ThrowException(Exception e) {
			throw e;
		}
		
		#endregion

		#region Internal non-exported methods.
		
		/// <summary>
		/// Checks if the object belongs to the primary (native) domain.
		/// </summary>
		/// <param name="o">The object to check.</param>
		/// <returns>True if it belongs to the primary (native) domain.</returns>
		internal static unsafe bool IsPrimaryDomain(object o) {
			return AppDomainInternal.IsPrimaryDomain(AppDomainHandle, o);
		}
		
		#endregion
	}
}
