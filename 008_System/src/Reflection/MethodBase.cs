/*
 * Exposes method metadata by querying a native method handle through MethodInfoInternal.
 * MethodInfo is built from that handle, and each property reads the native data on demand without
 * caching it. Names come back as raw bytes with a length and an encoding flag. Name turns them
 * into a managed string, and IsConstructor compares them byte by byte.
 */
namespace System.Reflection
{
    public abstract class MethodBase : MemberInfo
    {
        /// <internalonly/>
        protected unsafe void* m_typeHandle;

        /// <internalonly/>
        protected unsafe void* m_methodHandle;

        public unsafe bool IsStatic
        {
            get
            {
                return MethodInfoInternal.IsStatic(this.m_methodHandle);
            }
        }

        public unsafe bool IsVirtual
        {
            get
            {
                return MethodInfoInternal.IsVirtual(this.m_methodHandle);
            }
        }

        public unsafe bool IsConstructor
        {
            get
            {
                int len = 0;
                bool utf8 = false;
                byte* name = MethodInfoInternal.GetName(m_methodHandle, ref len, ref utf8);
                // Only the exact five-byte name ".ctor" matches. A static constructor named
                // ".cctor" has length 6 and yields false, and the encoding flag is not consulted.
                if (len == 5 && *name == (byte)'.' && name[1] == (byte)'c' && name[2] == (byte)'t' && name[3] == (byte)'o' && name[4] == (byte)'r')
                    return true;
                return false;
            }
        }
    }

    public class MethodInfo : MethodBase
    {

        internal unsafe MethodInfo(void* methodHandle)
        {
            this.m_methodHandle = methodHandle;
        }

        public override unsafe String Name
        {
            get
            {
                int cchName = 0;
                bool isAsciiString = false;
                // When isAsciiString is set, the bytes are copied through GCInternal.NewAnsi;
                // otherwise they go through String.CreateUtf8. A null name pointer yields the
                // empty string.
                byte* pName = MethodInfoInternal.GetName(m_methodHandle, ref cchName, ref isAsciiString);
                if (null != pName)
                {
                    if (isAsciiString)
                        return GCInternal.NewAnsi((sbyte*)pName, (uint)cchName);
                    return String.CreateUtf8((sbyte*)pName, cchName);
                }
                return "";
            }
        }

        public virtual MemberTypes MemberType
        {
            get
            {
                return MemberTypes.Method;
            }
        }

        public virtual Type ReturnType
        {
            get
            {
                return typeof(void);
            }
        }

        public override unsafe Type DeclaringType
        {
            get
            {
                void* declType = MethodInfoInternal.GetTypeInfo(m_methodHandle);
                // A method without native declaring-type info makes this throw
                // NotSupportedException instead of returning null.
                if (null == declType)
                    AppDomain.ThrowNotSupportedException();
                return TypeInternal.GetTypeFromHandle(declType);
            }
        }
    }
}
