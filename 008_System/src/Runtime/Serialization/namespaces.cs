namespace System.Runtime.Serialization
{
	internal class NamespaceDoc
	{ }

	//
	// Summary:
	//     Describes the source and destination of a serialized stream and provides
	//     an additional caller-defined context.
	public struct StreamingContext
	{
		internal object m_additionalContext;
		internal StreamingContextStates m_state;

		public StreamingContext(StreamingContextStates state)
		{
			m_state = state;
			m_additionalContext = null;
		}

		public StreamingContext(StreamingContextStates state, object additional)
		{
			m_state = state;
			m_additionalContext = additional;
		}

		public object Context { get { return m_additionalContext; } }

		public StreamingContextStates State { get { return m_state; } }

		public override bool Equals(object obj)
		{
			if (!(obj is StreamingContext)) {
				return false;
			}
			StreamingContext other = (StreamingContext)obj;
			// Context is compared with object ==, so it must be the same reference. Equal but
			// distinct objects make the contexts differ.
			return other.m_additionalContext == m_additionalContext && other.m_state == m_state;
		}

		public override int GetHashCode()
		{
			// Hashes the state only, which stays consistent with Equals because equal contexts
			// share the same state.
			return (int)m_state;
		}
	}

	/// <summary>
	/// Carries no data; only the parameterless constructor exists.
	/// </summary>
	public sealed class SerializationInfo
	{
		public SerializationInfo() { }
	}
}

namespace System.Runtime.Versioning
{
	//
	// Summary:
	//     Marks an assembly with a string that describes the version of the .NET
	//     Framework it targets.
	[AttributeUsage(AttributeTargets.Assembly, Inherited = false, AllowMultiple = false)]
	public sealed class TargetFrameworkAttribute : Attribute
	{
		/// <summary>
		/// Only the display name is kept; the constructor argument is not stored.
		/// </summary>
		private string _frameworkDisplayName;

		//
		// Summary:
		//     Initializes an instance of the System.Runtime.Versioning.TargetFrameworkAttribute
		//     class, specifying the .NET Framework version the assembly targets.
		//
		// Parameters:
		//   frameworkName:
		//     The version of the .NET Framework the assembly targets.
		public TargetFrameworkAttribute(string frameworkName)
		{ }

		//
		// Summary:
		//     Gets or sets the display name of the version of the .NET Framework the assembly
		//     targets.
		//
		// Returns:
		//     The display name of the version of the .NET Framework the assembly targets.
		public string FrameworkDisplayName { get { return _frameworkDisplayName; } set { _frameworkDisplayName = value; } }
	}
}

namespace System.Runtime.Remoting
{
	/// <summary>
	/// Registration calls are accepted and do nothing.
	/// </summary>
	internal static class RemotingConfiguration
	{
		internal static void RegisterWellKnownServiceType (Type type, string objectUri, WellKnownObjectMode mode)
		{ }
	}
}

namespace System.Runtime.Remoting.Channels
{
	/// <summary>
	/// Channel registration and removal are accepted and do nothing.
	/// </summary>
	internal sealed class ChannelServices
	{
		public ChannelServices () { }
		internal static void RegisterChannel (IChannel channel, bool ensureSecurity)
		{ }
		internal static void UnregisterChannel (IChannel channel)
		{ }
	}
}

namespace System.Runtime.InteropServices
{
	//
	// Summary:
	//     Controls accessibility of an individual managed type or member, or of all
	//     types within an assembly, to COM.
	[AttributeUsage (AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Interface | AttributeTargets.Delegate, Inherited = false)]
	public sealed class ComVisibleAttribute : Attribute
	{
		public ComVisibleAttribute (bool visibility)
		{}
	}

	//
	// Summary:
	//     Identifies the GUID of an interface, class, or library when Guid is unavailable
	//     as an argument to an attribute.
	//     Attribute class
	[AttributeUsage (AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface | AttributeTargets.Delegate, Inherited = false)]
	public sealed class GuidAttribute : Attribute
	{

		//
		// Summary:
		//     Initializes a new instance of the attribute GuidAttribute class with the specified
		//     GUID.
		//
		// Parameters:
		//   guid:
		//     The System.Guid value to assign.
		public GuidAttribute (string guid)
		{}
	}

	internal class NamespaceDoc
	{ }

	[AttributeUsage (AttributeTargets.Parameter, Inherited = false)]
	public sealed class OutAttribute : Attribute
	{
       public OutAttribute() {}
	}
    [AttributeUsage (AttributeTargets.Parameter, Inherited = false)]
	public sealed class InAttribute : Attribute
	{
       public InAttribute() {}
	}

	public class ExternalException : SystemException
	{
    // Constructors
    public ExternalException() {}
    public ExternalException(string message) : base(message) {}
    public ExternalException(string message, Exception inner) : base(message, inner) {}
    /// <summary>
    /// errCode is stored as HResult, which ErrorCode returns.
    /// </summary>
    public ExternalException(string message, int errCode) : base(message) { HResult = errCode; }

    // Instance Properties
    public virtual int ErrorCode { get { return HResult; } }
	}
	//
    // Summary:
    //     Indicates the physical position of fields within the unmanaged representation
    //     of a class or structure.
    //     Attribute class
    [AttributeUsage(AttributeTargets.Field, Inherited = false)]
	public sealed class FieldOffsetAttribute : Attribute
	{
		private int value;

		//
		// Summary:
		//     Initializes a new instance of the System.Runtime.InteropServices.FieldOffsetAttribute
		//     class with the specified offset in the structure to the beginning of the field.
		//
		//
		// Parameters:
		//   offset:
		//     The offset from the beginning of the structure to the beginning of the field.
		public FieldOffsetAttribute (int offset) 
		{
			value = offset;
		}

		//
		// Summary:
		//     Gets the offset from the beginning of the structure to the beginning of the
		//     field.
		public int Value {
			get {
				return value;
			}
		}
	}

	//
	// Summary:
	//     Controls the layout of an object when exported to unmanaged code.
	//     Attribute class
	[AttributeUsage (AttributeTargets.Class | AttributeTargets.Struct, Inherited = false)]
	public sealed class StructLayoutAttribute : Attribute
	{
		/// <summary>
		/// With the single-argument constructor, Pack and Size stay 0.
		/// </summary>
		public int Pack;
		public int Size;
		private LayoutKind value;

		//
		// Summary:
		//     Initializes a new instance of the System.Runtime.InteropServices.StructLayoutAttribute
		//     class with the specified System.Runtime.InteropServices.LayoutKind enumeration
		//     member.
		//
		// Parameters:
		//   layoutKind:
		//     One of the enumeration values that specifies how the class or structure is
		//     arranged.
		public StructLayoutAttribute (LayoutKind layoutKind)
		{
			value = layoutKind;
		}

		//
		// Summary:
		//     Initializes a new instance of the System.Runtime.InteropServices.StructLayoutAttribute
		//     class with the specified System.Runtime.InteropServices.LayoutKind enumeration
		//     member, packing and size.
		//
		// Parameters:
		//   layoutKind:
		//     One of the enumeration values that specifies how the class or structure is
		//     arranged.
		//
		//   pack:
		//     The value stored in the System.Runtime.InteropServices.StructLayoutAttribute.Pack
		//     field.
		//
		//   size:
		//     The value stored in the System.Runtime.InteropServices.StructLayoutAttribute.Size
		//     field.
		public StructLayoutAttribute (LayoutKind layoutKind, int pack, int size) 
		{
			value = layoutKind;
			Pack = pack;
			Size = size;
		}

		//
		// Summary:
		//     Indicates the value used to initialize the System.Runtime.InteropServices.StructLayoutAttribute
		//     class.
		//
		// Returns:
		//     One of the System.Runtime.InteropServices.LayoutKind values.
		public LayoutKind Value {
			get {
				return value;
			}
		}
	}
}

namespace System.Runtime.CompilerServices
{
	//
	// Summary:
	//     Specifies that types visible only within the current assembly are visible
	//     to another assembly.
	//     Attribute class
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true, Inherited = false)]
	public sealed class InternalsVisibleToAttribute : Attribute
	{
		/// <summary>
		/// Starts false and changes only through the setter.
		/// </summary>
		private bool allInternalsVisible;
		private readonly string assemblyName;

		//
		// Summary:
		//     Initializes a new instance of the System.Runtime.CompilerServices.InternalsVisibleToAttribute
		//     class.
		//
		// Parameters:
		//   assemblyName:
		//     The String representation of the friend assembly.
		public InternalsVisibleToAttribute(string assemblyName) { this.assemblyName = assemblyName; }

		//
		// Summary:
		//     Gets or sets a value indicating whether the friend assembly has access to
		//     all internal types or only to the internal types named explicitly.
		//
		//
		// Returns:
		//     true if the friend Assembly has access to all internal types; otherwise, false.
		//     The default value is false.
		public bool AllInternalsVisible { get { return allInternalsVisible; } set { allInternalsVisible = value; } }
		//
		// Summary:
		//     Gets the String representation of the friend assembly.
		//
		// Returns:
		//     The String representation of the friend assembly.
		public string AssemblyName { get { return assemblyName; } }
	}

	//
	// Summary:
	//     Indicates that a field of a structure should be treated as a C-style fixed-size
	//     buffer. It is used only in unsafe code contexts.
	//     Attribute class
	[AttributeUsage(AttributeTargets.Field, Inherited = false)]
	public sealed class FixedBufferAttribute : Attribute
	{
		public FixedBufferAttribute (Type elementType, int length) { }
	}

	internal class NamespaceDoc
	{ }

	//
	// Summary:
	//     Defines the name that is used to represent an indexed property.
	//     Attribute class
	[AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public sealed class IndexerNameAttribute : Attribute
    {
        public IndexerNameAttribute(string indexerName) { }
    }

	//
	// Summary:
	//     Provides common language runtime helper functions.
    public static class RuntimeHelpers
    {
        //
        // Summary:
        //     Copies the initialization data of a field into an array.
        //
        // Parameters:
        //   array:
        //     The array to fill.
        //
        //   runtimeFieldHandle:
        //     A handle to the field holding the initialization data.
        public unsafe static void InitializeArray(Array array, RuntimeFieldHandle runtimeFieldHandle) 
        {
            // Copies raw bytes from the field's initialization data, element size times Length, so
            // a 5-element array whose element size is 4 takes 20 bytes. Missing element type info
            // or missing init data ends in ThrowArgumentException.
            void* elementType = TypeInternal.GetElementTypeInfo(array.m_rttHandle);
            if (elementType != null){
                int size = TypeInternal.GetSize(elementType);
                byte* data = (byte*)FieldInfoInternal.GetInitData(runtimeFieldHandle.m_ptr);
                if (data != null) {
                    // memcpy does no bounds check, so the init data must hold at least
                    // array.Length * size bytes.
                    GCInternal.memcpy((void*)array.Begin(), data, (uint)(array.Length * size));
                    return;
                }
            }
            AppDomain.ThrowArgumentException();
        }

        //
        // Summary:
        //     Returns the offset, in bytes, to the data in the given System.String.
        //
        // Returns:
        //     The offset, in bytes, from the start of the System.String to the data.
        public unsafe static int OffsetToStringData {
            get {
                // Pointer size plus an int: 8 in a 32-bit process and 12 in a 64-bit one.
                return (int)(sizeof(void*)+sizeof(int));
            }
        }
    }
}

namespace System.Diagnostics
{
	//
	// Summary:
	//     Indicates that the attribute decorating the method is to be executed only
	//     if a particular conditional compilation symbol is defined.
	//
	//     Attribute class
	[AttributeUsage(AttributeTargets.Class  | AttributeTargets.Method, AllowMultiple = true)]
	public sealed class ConditionalAttribute : Attribute
	{
		//
		// Summary:
		//     Initializes a new instance of the System.Diagnostics.ConditionalAttribute
		//     class.
		//
		// Parameters:
		//   conditionString:
		//     The case-sensitive string that is associated with the attribute. This is
		//     the compilation symbol.
		public ConditionalAttribute(string conditionString) { }
	}

	//
	// Summary:
	//     Enables communication with a debugger.
	public sealed class Debugger
	{
		//
		// Summary:
		//     Launches and attaches a debugger to the process.
		//
		//
		// Returns:
		//     Always false; no debugger is launched.
		public static bool Launch() 
		{
			// No debugger is ever started, so callers cannot expect one to attach.
			return false;
		}
		//
		// Summary:
		//     Signals a breakpoint to an attached debugger.
		public static void Break() 
		{
		}
	}
}

namespace System.Diagnostics.CodeAnalysis
{
	//
	// Summary:
	//     Suppresses reporting of a specific static analysis tool rule violation, allowing
	//     multiple suppressions on a single code artifact.
	//     Attribute class
	[AttributeUsage (AttributeTargets.All, Inherited = false, AllowMultiple = true), Conditional ("CODE_ANALYSIS")]
	public sealed class SuppressMessageAttribute : Attribute
	{
		//
		// Summary:
		//     Initializes a new instance of the System.Diagnostics.CodeAnalysis.SuppressMessageAttribute
		//     class, specifying the category of the message and the identifier of the analysis
		//     rule the attribute applies to.
		//
		// Parameters:
		//   category:
		//     The category for the attribute.
		//
		//   checkId:
		//     The identifier of the analysis tool rule to be suppressed.
		public SuppressMessageAttribute (string category, string checkId) { }
	}
}

namespace System.Threading
{

	//
	// Summary:
	//     Opaque version of the state of a thread with respect to its ownership of the
	//     lock.
	//     ValueType class
	public struct LockCookie
	{
		/// <summary>
		/// Packs three values: bits 0-31 hold the wait handle, bits 32-47 the read recursion count,
		/// and bits 48-63 the write recursion count.
		/// </summary>
		internal ulong m_waitHandle;

		internal unsafe LockCookie (void* waitHandle) {
			// Only the low 32 bits of the pointer are kept.
			m_waitHandle = (uint)waitHandle;
		}

		internal unsafe LockCookie (void* waitHandle, int readRecursion, int writeRecursion) {
			m_waitHandle = (uint)waitHandle;

			// Each count is cut to 16 bits. Read 2 and write 1 give low = 0x00010002, stored as
			// the high word, and a count of 65536 would store as 0.
			uint low = (ushort)readRecursion;
			low |= (uint)(ushort)writeRecursion << 16;
			m_waitHandle |= ((ulong)low) << 32;
		}

		internal void GetRecursion (out int readRecursion, out int writeRecursion) {
			uint low = (uint)(m_waitHandle >> 32);
			// Reverses the packing: the high 32 bits split into read (lower 16) and write (upper
			// 16).
			readRecursion = (ushort)low;
			writeRecursion = (ushort)(low >> 16);
		}

		//
		// Summary:
		//     Returns the hash code for this instance.
		public override int GetHashCode () {
			// A constant hash stays consistent with any Equals.
			return 0;
		}

		//
		// Summary:
		//     Compares this instance with an object.
		//
		// Parameters:
		//   obj:
		//     The object to compare to this instance.
		public override bool Equals (object obj) { return obj is LockCookie && Equals ((LockCookie) obj); }
		//
		// Summary:
		//     Compares two instances of a LockCookie; always reports them as different.
		//
		// Parameters:
		//   obj:
		//     The LockCookie to compare to this instance.
		public bool Equals (LockCookie obj) { return false; }
		//
		// Summary:
		//     Compares two instances of a LockCookie.
		public static bool operator == (LockCookie a, LockCookie b) { return a.Equals (b); }
		/// <summary>
		/// Equals(LockCookie) always returns false, so == is false and != is true even for a cookie
		/// compared with itself.
		/// </summary>
		public static bool operator != (LockCookie a, LockCookie b) { return !(a == b); }


		internal unsafe bool IsWaitHandle (void *waitHandle) {
			// Compares only the low 32 bits; the recursion counts do not take part.
			if ((uint)m_waitHandle != (uint)waitHandle) return false;

			return true;
		}
	}
}
