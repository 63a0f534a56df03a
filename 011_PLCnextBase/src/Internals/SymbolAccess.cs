/*
 * Gives byte-level access to a PLC variable in the Eclr runtime. The variable can be located by
 * symbol path, by address and type handle, or as a byte window of another variable. Each instance
 * wraps a DataAccessValue and caches the value's address, type handle and size. Most getters call
 * ensureValidCache first, which re-reads these whenever the address moves or the runtime's data
 * change generation counter differs. Paths are resolved from two lazily built roots, the program
 * task root and the global variable root. SymbolStructureAccess and SymbolArrayAccess build child
 * instances from this address plus a field or element offset.
 */
using System;

using PLCnextBase.Commons.Types;
using PLCnextBase.Commons.Util;

using Eclr;
using Eclr.Pcos;

using System.Iec61131Lib;

namespace PLCnextBase.Internals
{
    public class SymbolAccess
    {
        const string ECLR_DOMAINNAME = "Arp.Plc.Eclr";

        /// <summary>
        /// Address seen at the last refresh; a change in it or in dcgCounter triggers a full
        /// refresh. DataReference and Data return this start address, not the offset one.
        /// </summary>
        private unsafe void* dataPtr = null;
        private nuint dataHandle = UIntPtr.Zero;
        private nuint typeHandle = UIntPtr.Zero;

        /// <summary>
        /// Start address plus dataOffset; every SetValue writes here, and SetValue(SymbolAccess)
        /// reads the source from here.
        /// </summary>
        private unsafe void* dataOffsetPtr = null;

        private uint dataOffset = 0;
        /// <summary>
        /// Requested window length; 0 selects the whole value, and ensureValidCache turns it into
        /// dataLengthCalculated.
        /// </summary>
        private uint dataLength = 0;
        private uint dataLengthCalculated = 0;

        // Data Change Generation counter
        private int dcgCounter = 0;

        // Eclr Data Access Value
        private DataAccessValue dataAccess;

        /// <summary>
        /// Shared roots, created on first use and then reused by every path lookup and every
        /// address resolution.
        /// </summary>
        static SymbolAccess programRoot;
        static SymbolAccess globalsRoot;

        public static SymbolAccess EclrDomain
        {
            get
            {
                if (programRoot == null)
                {
                    programRoot = new SymbolAccess();
                }
                return programRoot;
            }
        }

        public static SymbolAccess GlobalVariables
        {
            get
            {
                if (globalsRoot == null)
                {
                    // The global root is addressed by the full name of the runtime's global root
                    // type.
                    Type globalType = Eclr.Pcos.Resource.GetGlobalRootType();
                    globalsRoot = new SymbolAccess(globalType.FullName);
                }
                return globalsRoot;
            }
        }

        public unsafe void* DataReference { get { ensureValidCache(); return dataPtr; } }
        public nuint Data { get { ensureValidCache(); return dataHandle; } }

        public nuint Type { get { ensureValidCache(); return typeHandle; } }
        /// <summary>
        /// Reads Type, so this also refreshes the cache.
        /// </summary>
        public Eclr.TypeCode TypeCode { get { return (Eclr.TypeCode)Eclr.TypeInfo.GetTypeCode(Type); } }
        /// <summary>
        /// Byte size of the whole value's type; any value set by a constructor is overwritten
        /// whenever ensureValidCache refreshes.
        /// </summary>
        public uint Size { get; private set; }

        public uint Offset { get { ensureValidCache(); return dataOffset; } }
        public uint DataLength { get { ensureValidCache(); return dataLengthCalculated; } }

        public string AccessPath { get { return dataAccess.AccessPath; } }
        public string AccessBasePath { get { return dataAccess.Parent.AccessPath; } }
        public string RelativePath { get { return dataAccess.Name; } }

        /// <summary>
        /// Type codes below iecSTRUCT count as elementary; IsStruct needs the struct code and also
        /// rules out arrays and strings through their own checks.
        /// </summary>
        public bool IsElementary { get { return Eclr.TypeInfo.GetTypeCode(Type) < (int)Eclr.TypeCode.iecSTRUCT; } }
        public bool IsArray { get { return Eclr.Pcos.TypeInfo.IsIecArray(Type);  } }
        public bool IsString { get { return Eclr.Pcos.TypeInfo.IsIecString(Type); } }
        public bool IsStruct { get { return (TypeCode == Eclr.TypeCode.iecSTRUCT) && !IsElementary && !IsArray && !IsString; } }

        /// <summary>
        /// Each read builds a new wrapper over this instance, and SymbolArrayAccess reads the array
        /// bounds at that moment.
        /// </summary>
        public SymbolStructureAccess Fields { get { return new SymbolStructureAccess(this); } }
        public SymbolArrayAccess Elements { get { return new SymbolArrayAccess(this); } }

        /// <summary>
        /// Builds the program root from the full name of the program task root type; it is reached
        /// through EclrDomain.
        /// </summary>
        unsafe private SymbolAccess()
        {
            Type root = Eclr.Pcos.Resource.GetProgramTaskRootType();
            dataAccess = new DataAccessValue(root.FullName, null);
            ensureValidCache();
        }

        /// <summary>
        /// Resolves path by name, either from the top or below parent's access value;
        /// ensureValidCache then fills the cache for the resolved value.
        /// </summary>
        public unsafe SymbolAccess(string path, SymbolAccess parent = null)
        {
            if (parent == null)
            {
                dataAccess = new DataAccessValue(path, null);
            }
            else
            {
                dataAccess = new DataAccessValue(path, parent.dataAccess);
            }
            ensureValidCache();
        }

        /// <summary>
        /// Byte window of parent that shares parent's access value, so it follows the same
        /// variable; ensureValidCache checks the bounds. On a 16-byte parent, offset 4 with length
        /// 8 ends at 12 and passes, while offset 4 with length 0 means 4 plus the full 16 bytes and
        /// throws.
        /// </summary>
        public unsafe SymbolAccess(SymbolAccess parent, uint offset, uint length)
        {
            if( parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            dataAccess = parent.dataAccess;
            dataOffset = offset;
            dataLength = length;
            ensureValidCache();
        }

        /// <summary>
        /// Asks the runtime for the symbol name at the address and resolves it to the shortest path
        /// whose node has the given type.
        /// </summary>
        public unsafe SymbolAccess(nuint data, nuint type)
        {
            dataAccess = ResolveAbsolutePath(data, type, true);
            ensureValidCache();
        }

        /// <summary>
        /// Takes the address and type handle out of an Any argument and resolves them the same way
        /// as the address constructor.
        /// </summary>
        public unsafe SymbolAccess(Any variable, SymbolAccess parent = null)
        {
            UIntPtr data = new UIntPtr(variable.pValue);
            this.Size = variable.nLength;
            dataAccess = ResolveAbsolutePath(data, variable.pRuntimeTypeHandle, true);
            ensureValidCache();
        }

        public unsafe SymbolAccess(DataAccessValue obj)
        {
            this.dataAccess = obj;
            ensureValidCache();
        }

        /// <summary>
        /// Lets Any arguments and DataAccessValue results be used where a SymbolAccess is expected,
        /// as TryResolvePath does when it assigns a found value.
        /// </summary>
        public static implicit operator SymbolAccess(Any obj)
        {
            return new SymbolAccess(obj);
        }

        public static implicit operator SymbolAccess(DataAccessValue obj)
        {
            return new SymbolAccess(obj);
        }

        /// <summary>
        /// Refreshes only when the address or the runtime's data change generation counter differs
        /// from the last check; otherwise it returns at once, so the getters stay cheap.
        /// </summary>
        unsafe private void ensureValidCache()
        {
            void* rawPtr = dataAccess.GetValueReference();
            var dcg = Eclr.Pcos.Resource.GetDCGCounter();
            if ((dataPtr != rawPtr) || (dcgCounter != dcg))
            {
                dcgCounter = dcg;
                var value = dataAccess.GetValue();
                Type type = value.GetType();
                typeHandle = Eclr.TypeInfo.GetHandleFromType(type);
                this.Size = (uint)Eclr.TypeInfo.GetSize(typeHandle);
                if (dataLength != 0u)
                {
                    dataLengthCalculated = dataLength;
                }
                else
                {
                    dataLengthCalculated = (uint)Eclr.TypeInfo.GetSize(typeHandle);
                }

                // Window end check: with Size 8, offset 2 and length 4 the end is 6 and passes,
                // while offset 6 and length 4 ends at 10 and throws. dataPtr is stored only after
                // this check, so a failing window is checked again on the next call.
                uint maxEndOffset = dataOffset + dataLengthCalculated;
                if (maxEndOffset > Size)
                {
                    throw new IndexOutOfRangeException("Symbol access " + dataAccess.AccessPath + "+" + maxEndOffset.ToString() + " is out of range");
                }
                dataPtr = rawPtr;
                dataHandle = new UIntPtr(dataPtr);
                dataOffsetPtr = (void*)((nuint)rawPtr + dataOffset);
            }
        }

        /// <summary>
        /// Turns an address and type handle into a DataAccessValue. The runtime writes the symbol
        /// path of the address into a fixed-size IEC string, and the path is split at dots. If the
        /// first part names a member of the program root, the walk starts there; otherwise it
        /// starts at the global root.
        /// </summary>
        unsafe static private DataAccessValue ResolveAbsolutePath(UIntPtr data, nuint type, bool shortest = false, SymbolAccess parent = null)
        {
            PBCL_STR_500 path = new PBCL_STR_500("");
            Eclr.Pcos.PcosDomain.PddGetSym(data.ToPointer(), type, (IecStringHead*)&path.s);

            string[] parts = path.s.ToString().Split(new[] { '.' });

            System.Type targetType = Eclr.TypeInfo.GetTypeFromHandle(type);

            DataAccessValue result;
            if (parent == null)
            {
                if (parts.Length > 0)
                {
                    result = new DataAccessValue(parts[0], EclrDomain.dataAccess);
                    // test if it's a program-variable or a global-variable
                    if (!result.IsValid())
                    {
                        result = GlobalVariables.dataAccess;
                    }
                    else
                    {
                        result = EclrDomain.dataAccess;
                    }
                }
                else
                {
                    result = EclrDomain.dataAccess;
                }
            }
            // if a parent is already given, use it
            else
            {
                result = parent.dataAccess;
            }

            // Each part is resolved under the previous node. With shortest set, the walk stops at
            // the first node on the path, the root included, whose runtime type equals the target
            // type; otherwise it returns the last node.
            for (int i = 0; i < parts.Length; i++)
            {
                var arrayIndex = new int[] { parts[i].IndexOf('['), parts[i].IndexOf(']') };
                DataAccessValue n;
                if (arrayIndex[0] >= 0 && arrayIndex[1] >= 0)
                {
                    // For a part such as arr[3], the name before the bracket is tried alone. If it
                    // already has the target type, the index is dropped, so a whole array is
                    // addressed by its name rather than by an element path.
                    DataAccessValue n2 = new DataAccessValue(parts[i].Substring(0, arrayIndex[0]), result);

                    // get shortest path to an array
                    if (shortest && n2.GetValue().GetType() == targetType)
                    {
                        n = n2;
                    }
                    else
                    {
                        n = new DataAccessValue(parts[i], result);
                    }
                }
                else
                {
                    n = new DataAccessValue(parts[i], result);
                }

                if (shortest && result.GetValue().GetType() == targetType)
                {
                    break;
                }

                result = n;
            }

            return result;
        }

        public bool TryResolvePath(string path, out SymbolAccess variable)
        {
            if ( path.StartsWith("@GV.", System.StringComparison.OrdinalIgnoreCase))
            {
                path = ECLR_DOMAINNAME + "/" + path.Substring(4);
            }
            int i = path.IndexOf('/');
            if ( i >= 0)
            {
                if ( path.Substring(0,i) == ECLR_DOMAINNAME)
                {
                    if (!EclrDomain.TryResolvePath(path.Substring(i + 1), out variable))
                    {
                        GlobalVariables.TryResolvePath(path.Substring(i + 1), out variable);
                    }
                }
                else
                {
                    variable = null;
                }
            }
            else
            {
                DataAccessValue dataAccess = new DataAccessValue(path, this.dataAccess);
                if (dataAccess.IsValid())
                {
                    variable = dataAccess;
                }
                else
                {
                    variable = null;
                }
            }
            return variable != null;
        }

        /// <summary>
        /// Same lookup as TryResolvePath, but a missing symbol throws, naming this instance's
        /// access path.
        /// </summary>
        public SymbolAccess ResolvePath(string path)
        {
            SymbolAccess variable = null;
            if (!TryResolvePath(path, out variable))
            {
                throw new Exception("Symbol " + path + " does not exist in " + this.AccessPath);
            }
            return variable;
        }

        /// <summary>
        /// Static lookups start at the program root. A plain name is searched only there, while a
        /// prefixed path also falls back to the global root.
        /// </summary>
        public static bool TryFind(string path, out SymbolAccess variable)
        {
            return EclrDomain.TryResolvePath(path, out variable);
        }

        public static unsafe bool TryFind(byte* path, out SymbolAccess variable)
        {
            return TryFind((sbyte*)path, out variable);
        }

        /// <summary>
        /// The pointer overloads read a zero-terminated string and use the string lookup.
        /// </summary>
        public static unsafe bool TryFind(sbyte* path, out SymbolAccess variable)
        {
            return TryFind(new String(path), out variable);
        }

        public static SymbolAccess Find(string path)
        {
            return EclrDomain.ResolvePath(path);
        }

        public static unsafe SymbolAccess Find(byte* path)
        {
            return Find((sbyte*)path);
        }

        public static unsafe SymbolAccess Find(sbyte* path)
        {
            return Find(new String(path));
        }


        /// <summary>
        /// Copies Size bytes from the start of the value; unlike SetValue, Offset and DataLength
        /// are not applied here.
        /// </summary>
        public unsafe byte[] GetValue()
        {
            ensureValidCache();
            byte[] data = new byte[Size];
            fixed (byte* ptr = data)
            {
                MemoryUtils.Memcpy(ptr, dataAccess.GetValueReference(), Size);
            }
            if (data[0] != data[0])
            {
                Log.Info("### Code optimizer: buffersize={0}, len={1}", Size, data.Length);
            }
            return data;
        }

        public unsafe void* GetValueReference()
        {
            ensureValidCache();
            return dataAccess.GetValueReference();
        }

        /// <summary>
        /// Copies the source's window, starting at its offset address and running for its
        /// DataLength bytes, into this instance's window.
        /// </summary>
        public unsafe bool SetValue(SymbolAccess source)
        {
            source.ensureValidCache();
            return SetValue((byte*)source.dataOffsetPtr, source.DataLength);
        }

        public unsafe bool SetValue(Any source)
        {
            return SetValue((byte*)source.pValue, source.nLength);
        }

        /// <summary>
        /// The array is pinned only for the copy; an empty array copies nothing and returns false.
        /// </summary>
        public unsafe bool SetValue(byte[] value)
        {
            fixed (byte* src = value)
            {
                return SetValue(src, (uint)value.Length);
            }
        }

        public unsafe bool SetValue(UIntPtr src, uint size)
        {
            return SetValue((byte*)src.ToPointer(), size);
        }

        /// <summary>
        /// Copies at most DataLength bytes, so longer sources are cut short. Returns false only when
        /// there is nothing to copy.
        /// </summary>
        public unsafe bool SetValue(byte* src, uint size)
        {
            ensureValidCache();
            bool changed = false;
            // For a 4-byte window and a 10-byte source, 4 bytes are copied. For a 2-byte source
            // only the first 2 bytes change, and the rest keep their old values.
            uint copySize = (uint)Math.Min(dataLengthCalculated, size);
            if (copySize > 0)
            {
                MemoryUtils.Memcpy(this.dataOffsetPtr, src, copySize);
                changed = true;
            }
            return changed;
        }
    }
}
