/*
 * Declares the domain queries that AppDomain calls. A domain handle comes first from
 * GetAppDomainHandle2, and every method except the two GetAppDomainHandle overloads takes that
 * handle as its first argument.
 */
using System;
using System.Runtime.CompilerServices;
using Eclr.Internal;

namespace System {

	/// <summary>
	/// AppDomain component for ECLR.
	/// All methods here are delegated to the native.
	/// </summary>
	[Native]
	internal static class AppDomainInternal {
		
		internal unsafe static void* GetAppDomainHandle(string dummy) {
			return null;
		}
		
		internal unsafe static void* GetAppDomainHandle2(object dummy) {
			return null;
		}
		
		/// <summary>
		/// AppDomain's static constructor calls this with the handle it has just obtained and keeps
		/// the result in GCHeapHandle.
		/// </summary>
		internal unsafe static void* GetGcHeapHandle(void* appDomainHandle) {
			return null;
		}
		
		internal unsafe static void GetAppDomainName(void* appDomainHandle, ref void* pAppDomainName, ref int appDomainNameLength) { }

		/// <summary>
		/// AppDomain.FriendlyName reads the returned pointer as a null-terminated byte string and
		/// caches the result in domainName.
		/// </summary>
		internal unsafe static byte* GetAppDomainName2(void* appDomainHandle) {
			return null;
		}
		
		internal unsafe static bool IsPrimaryDomain(void* appDomainHandle, object o) {
			return false;
		}
		
		internal unsafe static bool IsAborted(void* appDomainHandle) {
			return false;
		}
		
		internal unsafe static void Abort(void* appDomainHandle, object arg1, int arg2, void* pMethodFrame) { }
	}
}
