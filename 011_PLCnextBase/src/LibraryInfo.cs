/***********************************************************
 *     THIS IS AN AUTO-GENERATED FILE - DO NOT MODIFY      *
 ***********************************************************/

using System;

namespace PLCnextBase
{
  /// <summary>
  /// Holds the library's name, namespace, build configuration and version data as compile-time
  /// constants.
  /// </summary>
  internal class LibraryInfo
  {
    public const string VersionState = "";
	public const string VersionString = "1.7.1";
	public const string AssemblyVersion = "1.7";
	public const string AssemblyFileVersion = "1.7.1.1";
	public const string AssemblyConfiguration = "Release";
	public const string LibraryName = "PLCnextBase_1_7_1";
	public const string LibraryNamespace = "PLCnextBase";
    /// <summary>
    /// Same four numbers as AssemblyFileVersion, kept as a Version object so callers can compare
    /// versions.
    /// </summary>
    public static readonly Version Version = new Version(1, 7, 1, 1);
	
    public LibraryInfo()
    {
    }
  }
}
