using System;
using Arp.System.Rsc.Services;

namespace Arp.Io.ProfinetStack.Controller.Services
{
	///<summary>
	///AR data error code.
	///</summary>
	[Compatibility("22.0")]
	[GeneratorDoNotOverwrite]
	public enum ArDataAccessError : byte
	{
		///<summary>
		///Success.
		///</summary>
		None = 0,

		/// <summary>
		/// The controller could not be found.
		/// </summary>
		NotExists = 1,

		///<summary>
		///Service not allowed by security settings.
		///</summary>
		NotAuthorized = 2,

		///<summary>
		///Attribute type doesn't match.
		///</summary>
		TypeMismatch = 3,

		///<summary>
		///Attribute search syntax invalid.
		///</summary>
		AttributeNameSyntaxError = 4,

		///<summary>
		///No attribute with this name found.
		///</summary>
		AttributeNameSemanticError = 5,

		///<summary>
		///The requested index is out of range.
		///</summary>
		IndexOutOfRange = 6,

		/// <summary>
		/// Function not implemented.
		/// </summary>
		NotImplemented = 7,

		/// <summary>
		/// Operation not supported on this system.
		/// </summary>
		NotSupported = 8
	}
}
