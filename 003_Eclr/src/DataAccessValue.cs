/*
 * Binds a dot-separated variable path to a live variable that is found once, at construction, and
 * reads or writes its value through the raw address. Each constructor stores the parent and a
 * zero-terminated UTF-8 copy of its own path segment, then calls Init. Init resolves that segment
 * through Pcos.PlcVariables, either as a root or relative to the parent's resolved address and
 * type, and snapshots the bytes. The typed getters and setters check the type code of the resolved
 * type before touching memory, while the by-ref and boxed variants check the exact Type. When the
 * path is not found the address stays null, and every accessor then fails or returns null, zero or
 * false.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace Eclr
{
  [Native]
  public sealed class DataAccessValue
  {
    /// <summary>
    /// accessPath is this value's own segment. With a parent, AccessPath puts the parent's path in
    /// front, so a parent "A" and a segment "b" give "A.b".
    /// </summary>
    [Managed]
    public unsafe DataAccessValue(string accessPath, DataAccessValue parent = null)
    {
      this.m_parent = parent;

      // Adds the terminating zero byte, since the AccessPath and Name getters read up to it.
      this.m_utf8Path = Encoding.UTF8.GetBytes(accessPath + "\0");

      // Init comes last because it reads Name and m_parent, which are set above; the other two
      // constructors follow the same order.
      Init(Environment.AppDomainHandle);
    }

    [Managed]
    public unsafe DataAccessValue(byte* accessPath, DataAccessValue parent = null)
    {
      this.m_parent = parent;

      // Counts the bytes up to and including the zero terminator, so "ab" gives 3 and the copy
      // below keeps the terminator.
      int len = 1;
      for (byte* p = accessPath; *p != 0; p++)
      {
        len++;
      }

      this.m_utf8Path = new byte[len];
      fixed (byte* pPath = m_utf8Path)
      {
        Helper.Copy(pPath, accessPath, (uint)len);
      }

      Init(Environment.AppDomainHandle);
    }

    [Managed]
    public unsafe DataAccessValue(byte* accessPath, int pathlength, DataAccessValue parent = null)
    {
      this.m_parent = parent;

      // The array is one byte longer than the copy and starts zero-filled, so its last byte ends
      // the path even when the input has no terminator. A zero byte inside the first pathlength
      // bytes cuts Name short at that point.
      this.m_utf8Path = new byte[pathlength + 1];
      fixed (byte* pPath = m_utf8Path)
      {
        Helper.Copy(pPath, accessPath, (uint)pathlength);
      }

      Init(Environment.AppDomainHandle);
    }

    public unsafe string AccessPath
    {
      [Managed]
      get
      {
        // Recurses up the parent chain and joins the segments with dots: a grandparent "A", a
        // parent "b" and this value "c" give "A.b.c". Each level pins its own buffer only while
        // decoding it.
        fixed (byte* p = m_utf8Path)
        {
          string relPath = new string((sbyte*)p);

          if (m_parent == null)
          {
            return relPath;
          }
          else
          {
            relPath = m_parent.AccessPath + "." + relPath;
            return relPath;
          }
        }
      }
    }

    public unsafe string Name
    {
      [Managed]
      get
      {
        fixed (byte* p = m_utf8Path)
        {
          return new string((sbyte*)p);
        }
      }
    }

    public unsafe int TypeCode
    {
      [Managed]
      get
      {
        // The result is 0 when the path was not found; otherwise it is the code that
        // TypeInfo.GetType gives for the resolved type.
        int typeCode;
        GetValueReference(out typeCode);
        return typeCode;
      }
    }

    public DataAccessValue Parent
    {
      [Managed]
      get
      {
        return m_parent;
      }
    }

    /// <summary>
    /// The typed getters share one pattern. The out value is reset first, the pointer is
    /// dereferenced only when the code matches, and the result tells whether that happened.
    /// </summary>
    [Managed]
    public unsafe bool GetValueBool(out bool value)
    {
      value = false;

      int typeCode;
      bool* pValue = (bool*)GetValueReference(out typeCode);

      if (typeCode == (int)ValueTypeCode.Bool)
      {
        value = *pValue;
        return true;
      }

      return false;
    }


    /// <summary>
    /// Signed and unsigned codes of the same width are both accepted and the raw bits are
    /// reinterpreted, so an unsigned 8-bit variable holding 200 reads back as -56.
    /// </summary>
    [Managed]
    public unsafe bool GetValueSbyte(out sbyte value)
    {
      value = 0;

      int typeCode;
      sbyte* pValue = (sbyte*)GetValueReference(out typeCode);

      if (typeCode == (int)ValueTypeCode.Int8 || typeCode == (int)ValueTypeCode.UInt8)
      {
        value = *pValue;
        return true;
      }

      return false;
    }

    [Managed]
    public unsafe bool GetValueInt16(out Int16 value)
    {
      value = 0;

      int typeCode;
      Int16* pValue = (Int16*)GetValueReference(out typeCode);

      if (typeCode == (int)ValueTypeCode.Int16 || typeCode == (int)ValueTypeCode.UInt16)
      {
        value = *pValue;
        return true;
      }

      return false;
    }

    [Managed]
    public unsafe bool GetValueInt32(out Int32 value)
    {
      value = 0;

      int typeCode;
      Int32* pValue = (Int32*)GetValueReference(out typeCode);

      if (typeCode == (int)ValueTypeCode.Int32 || typeCode == (int)ValueTypeCode.UInt32)
      {
        value = *pValue;
        return true;
      }

      return false;
    }

    [Managed]
    public unsafe bool GetValueInt64(out Int64 value)
    {
      value = 0;

      int typeCode;
      Int64* pValue = (Int64*)GetValueReference(out typeCode);

      if (typeCode == (int)ValueTypeCode.Int64 || typeCode == (int)ValueTypeCode.UInt64)
      {
        value = *pValue;
        return true;
      }

      return false;
    }

    /// <summary>
    /// The floating types accept only their exact code, so an integer variable is never converted.
    /// </summary>
    [Managed]
    public unsafe bool GetValueSingle(out Single value)
    {
      value = 0;

      int typeCode;
      Single* pValue = (Single*)GetValueReference(out typeCode);

      if (typeCode == (int)ValueTypeCode.Real32)
      {
        value = *pValue;
        return true;
      }

      return false;
    }

    [Managed]
    public unsafe bool GetValueDouble(out Double value)
    {
      value = 0;

      int typeCode;
      Double* pValue = (Double*)GetValueReference(out typeCode);

      if (typeCode == (int)ValueTypeCode.Real64)
      {
        value = *pValue;
        return true;
      }

      return false;
    }

    /// <summary>
    /// Copies the whole variable into value, sized by TypeInfo.GetSize, only when valueType is
    /// exactly the resolved Type. The caller's buffer must hold that many bytes.
    /// </summary>
    [Managed]
    public unsafe bool GetValueByRef(void* value, Type valueType)
    {
      return GetValueRef(value, valueType);
    }

    /// <summary>
    /// The setters repeat the getters' checks. A signed value keeps its bit pattern, so -1 written
    /// by SetValueInt16 into an unsigned 16-bit variable becomes 65535.
    /// </summary>
    [Managed]
    public unsafe bool SetValueBool(bool value)
    {
      int typeCode;
      bool* pValue = (bool*)GetValueReference(out typeCode);

      if (typeCode == (int)ValueTypeCode.Bool)
      {
        *pValue = value;
        return true;
      }

      return false;
    }

    [Managed]
    public unsafe bool SetValueSbyte(sbyte value)
    {
      int typeCode;
      sbyte* pValue = (sbyte*)GetValueReference(out typeCode);

      if (typeCode == (int)ValueTypeCode.Int8 || typeCode == (int)ValueTypeCode.UInt8)
      {
        *pValue = value;
        return true;
      }

      return false;
    }

    [Managed]
    public unsafe bool SetValueInt16(Int16 value)
    {
      int typeCode;
      Int16* pValue = (Int16*)GetValueReference(out typeCode);

      if (typeCode == (int)ValueTypeCode.Int16 || typeCode == (int)ValueTypeCode.UInt16)
      {
        *pValue = value;
        return true;
      }

      return false;
    }

    [Managed]
    public unsafe bool SetValueInt32(Int32 value)
    {
      int typeCode;
      Int32* pValue = (Int32*)GetValueReference(out typeCode);

      if (typeCode == (int)ValueTypeCode.Int32 || typeCode == (int)ValueTypeCode.UInt32)
      {
        *pValue = value;
        return true;
      }

      return false;
    }

    [Managed]
    public unsafe bool SetValueInt64(Int64 value)
    {
      int typeCode;
      Int64* pValue = (Int64*)GetValueReference(out typeCode);

      if (typeCode == (int)ValueTypeCode.Int64 || typeCode == (int)ValueTypeCode.UInt64)
      {
        *pValue = value;
        return true;
      }

      return false;
    }

    [Managed]
    public unsafe bool SetValueSingle(Single value)
    {
      int typeCode;
      Single* pValue = (Single*)GetValueReference(out typeCode);

      if (typeCode == (int)ValueTypeCode.Real32)
      {
        *pValue = value;
        return true;
      }

      return false;
    }

    [Managed]
    public unsafe bool SetValueDouble(Double value)
    {
      int typeCode;
      Double* pValue = (Double*)GetValueReference(out typeCode);

      if (typeCode == (int)ValueTypeCode.Real64)
      {
        *pValue = value;
        return true;
      }

      return false;
    }

    /// <summary>
    /// Copies that type's size in bytes from value into the variable; nothing is written when the
    /// Types differ.
    /// </summary>
    [Managed]
    public unsafe bool SetValueByRef(void* value, Type valueType)
    {
      return SetValueRef(value, valueType);
    }

    /// <summary>
    /// Desktop: a boxed copy of the variable's value; null when the path is unknown.
    /// </summary>
    public unsafe object GetValue()
    {
      // Boxing copies the bytes, so a later write to the variable does not show in an earlier
      // result. The box is also kept in m_value.
      m_value = m_address == null ? null : RuntimeHelpers.Box(ref *m_address, m_type.TypeHandle);
      return m_value;
    }

    /// <summary>
    /// Unlike the private overload, this reports no type, so the caller must know the layout behind
    /// the address.
    /// </summary>
    public unsafe void* GetValueReference()
    {
      return m_address;
    }

    /// <summary>
    /// Desktop: writes a boxed value of the variable's own type.
    /// </summary>
    public unsafe bool SetValue(object value)
    {
      // A null value is rejected because its type compares as null. A boxed value of any other
      // type is rejected even when it has the same size.
      if (m_address == null || value?.GetType() != m_type)
      {
        return false;
      }
      // Closes Unsafe.Write over the variable's type by reflection and passes the address as a
      // boxed void pointer, so the boxed value is unboxed straight into the variable.
      typeof(Unsafe).GetMethod(nameof(Unsafe.Write)).MakeGenericMethod(m_type).Invoke(null, new object[] { Pointer.Box(m_address, typeof(void*)), value });
      return true;
    }

    public unsafe bool IsValid()
    {
      return m_address != null;
    }

    /// <summary>
    /// Desktop: whether the value differs from the one seen at Init or at the previous call.
    /// </summary>
    public unsafe bool IsChanged()
    {
      if (m_address == null)
      {
        return false;
      }
      // The snapshot's length, taken from the type's size at Init, fixes how many bytes are
      // compared.
      ReadOnlySpan<byte> value = new ReadOnlySpan<byte>(m_address, m_lastValue.Length);
      bool changed = !value.SequenceEqual(m_lastValue);
      // The snapshot is refreshed on every call, so a change is reported once: after a write, two
      // calls give true and then false.
      m_lastValue = value.ToArray();
      return changed;
    }

    private unsafe void* GetValueReference(out int typeCode)
    {
      // Code 0 marks an unknown path, and no ValueTypeCode member is 0, so every typed accessor
      // then fails.
      typeCode = m_address == null ? 0 : TypeInfo.GetType(TypeInfo.GetHandleFromType(m_type));
      return m_address;
    }

    private unsafe bool SetValueRef(void* pValue, object valueType)
    {
      if (m_address == null || !m_type.Equals(valueType))
      {
        return false;
      }
      // For a reference-type variable the size is the pointer size.
      int size = TypeInfo.GetSize(TypeInfo.GetHandleFromType(m_type));
      Buffer.MemoryCopy(pValue, m_address, size, size);
      return true;
    }

    private unsafe bool GetValueRef(void* pValue, object valueType)
    {
      if (m_address == null || !m_type.Equals(valueType))
      {
        return false;
      }
      int size = TypeInfo.GetSize(TypeInfo.GetHandleFromType(m_type));
      Buffer.MemoryCopy(m_address, pValue, size, size);
      return true;
    }

    private unsafe void Init(void* appDomainHandle)
    {
      // Desktop: the path is looked up among the declared PLC variables (Pcos.PlcVariables). A
      // value without parent names a root by its type's full name; a child's path leads on from
      // its parent's variable.
      if (m_parent == null)
      {
        Pcos.PlcVariables.FindRoot(Name, out m_address, out m_type);
      }
      else
      {
        // A child needs its parent's Init to have run already, because it reads the parent's
        // resolved address and type.
        Pcos.PlcVariables.Find(m_parent.m_address, m_parent.m_type, Name, out m_address, out m_type);
      }
      // The snapshot is taken only for a variable that was found; IsChanged checks the address
      // before it reads the snapshot.
      if (m_address != null)
      {
        m_lastValue = new ReadOnlySpan<byte>(m_address, TypeInfo.GetSize(TypeInfo.GetHandleFromType(m_type))).ToArray();
      }
    }

    /// <summary>
    /// These values are compared with what TypeInfo.GetType returns, so the two numberings must
    /// agree.
    /// </summary>
    private enum ValueTypeCode
    {
      Bool = 2,
      Int8 = 4,
      UInt8 = 5,
      Int16 = 6,
      UInt16 = 7,
      Int32 = 8,
      UInt32 = 9,
      Int64 = 10,
      UInt64 = 11,
      Real32 = 12,
      Real64 = 13
    }

    private DataAccessValue m_parent;
    /// <summary>
    /// Holds only this value's own segment and always ends in a zero byte.
    /// </summary>
    private byte[] m_utf8Path;
    private object m_value;
    /// <summary>
    /// The resolved address, set once by Init and null when the path was not found.
    /// </summary>
    private unsafe byte* m_address;
    private Type m_type;
    /// <summary>
    /// The bytes seen at Init or at the previous IsChanged call.
    /// </summary>
    private byte[] m_lastValue;
  }
}
