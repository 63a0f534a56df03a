/*
 * Exposes runtime type information by turning each Type object into a native type-info pointer
 * with TypeInternal.GetTypeInfoFromType, then reading that pointer's type enum, flag bits, fields
 * or related types through further TypeInternal calls. ==, != and both Equals overloads are
 * decided by TypeInternal.TypeEquals with the GC heap handle. Making array or pointer types and
 * resolving names go through the current AppDomain handle. By-reference types are handled as
 * pointer types, and IsAbstract is always false.
 */
using System;
using System.Text;
using System.Reflection;
using System.Runtime.CompilerServices;
using Eclr;
using Eclr.Internal;

namespace System {
  public class Type : MemberInfo {
    /// <summary>
    /// Unwraps the handle's raw pointer and asks the native side for the matching Type object.
    /// </summary>
    [SkipLocalRoot]
    public static unsafe Type GetTypeFromHandle(RuntimeTypeHandle handle) {
        return TypeInternal.GetTypeFromHandle(handle.m_ptr);
    }

    public override Type DeclaringType {
      get {
        return null;
      }
    }

    /// <summary>
    /// The name reaches the native lookup as UTF-8 bytes, pinned for the duration of the call.
    /// </summary>
    public static unsafe Type GetType(string typeName) {
      byte[] nameBytes = Encoding.UTF8.GetBytes(typeName);
      fixed (byte* pTypeName = nameBytes) {
        return TypeInternal.GetTypeInfo2(AppDomain.CurrentDomain.appDomainHandle, pTypeName);
      }
    }

    /// <summary>
    /// Each read builds a new handle around this type's native pointer.
    /// </summary>
    public unsafe RuntimeTypeHandle TypeHandle {
        get {
            RuntimeTypeHandle handle;
            handle.m_ptr = TypeInternal.GetTypeInfoFromType(this);
            return handle;
        }
    }

    /// <summary>
    /// FullName and Name call CheckNullReference before building their text from the type-info
    /// pointer.
    /// </summary>
    public unsafe string FullName {
      get {
          CheckNullReference();
          return Object.CreateFullNameExt(TypeInternal.GetTypeInfoFromType(this));
      }
    }

    public override unsafe string Name {
      get {
        CheckNullReference();
        return Object.CreateNameExt(TypeInternal.GetTypeInfoFromType(this));
      }
    }

    public unsafe bool Equals(Type o) {
        return TypeInternal.TypeEquals(AppDomain.GCHeapHandle, this, o);
    }

    /// <summary>
    /// Null or non-Type arguments give false without a native call.
    /// </summary>
    public override unsafe bool Equals(Object o) {
      bool result = false;
      if (o != null && o is Type) {
        result = TypeInternal.TypeEquals(AppDomain.GCHeapHandle, this, o);
      }
      return result;
    }

    public override int GetHashCode() {
      return base.GetHashCode();
    }

    public override unsafe string ToString() {
      return Object.CreateFullName(TypeInternal.GetTypeInfoFromType(this));
    }

    public static unsafe bool operator != (Type left, Type right) {
        return !TypeInternal.TypeEquals(AppDomain.GCHeapHandle, left, right);
    }
    public static unsafe bool operator == (Type left, Type right) {
        return TypeInternal.TypeEquals(AppDomain.GCHeapHandle, left, right);
    }

    /// <summary>
    /// Type enum values below 14 count as primitive. 14 is the value GetTypeCode maps to String,
    /// and 2 through 13 map to Boolean, Char and the numeric types.
    /// </summary>
    public unsafe bool IsPrimitive {
        get {
            void* t = TypeInternal.GetTypeInfoFromType(this);
            int i = TypeInternal.GetTypeEnum(t);
            if (i < 14) {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// IsEnum, IsInterface, IsExplicitLayout, IsGenericType and IsClass each test one bit of the
    /// native flag word.
    /// </summary>
    public unsafe bool IsEnum {
        get {
            void* t = TypeInternal.GetTypeInfoFromType(this);
            if ((TypeInternal.GetTypeInfoFlags(t) & 4) == 4) {
                return true;
            }
            return false;
        }
    }

    public unsafe bool IsInterface {
        get {
            void* t = TypeInternal.GetTypeInfoFromType(this);
            if ((TypeInternal.GetTypeInfoFlags(t) & 0x20) == 0x20) {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Two distinct type-enum values both count as arrays.
    /// </summary>
    public unsafe bool IsArray {
        get {
            void* t = TypeInternal.GetTypeInfoFromType(this);
            int i = TypeInternal.GetTypeEnum(t);
            if (i == 20 || i == 29) {
                return true;
            }
            return false;
        }
    }

    public unsafe bool IsExplicitLayout {
        get {
            void* t = TypeInternal.GetTypeInfoFromType(this);
            if ((TypeInternal.GetTypeInfoFlags(t) & 0x80) == 0x80) {
                return true;
            }
            return false;
        }
    }

    public unsafe bool IsGenericType {
        get {
            void* t = TypeInternal.GetTypeInfoFromType(this);
            if ((TypeInternal.GetTypeInfoFlags(t) & 2) == 2) {
                return true;
            }
            return false;
        }
    }

    public unsafe bool IsClass {
        get {
            void* t = TypeInternal.GetTypeInfoFromType(this);
            if ((TypeInternal.GetTypeInfoFlags(t) & 0x10) == 0x10) {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Any type without the class flag bit counts as a value type.
    /// </summary>
    public bool IsValueType {
      get {
        return !IsClass;
      }
    }

    /// <summary>
    /// By-reference and pointer types are not told apart: both use the pointer test, and
    /// MakeByRefType returns the pointer type.
    /// </summary>
    public bool IsByRef {
      get {
        return IsPointer;
      }
    }

    public unsafe bool IsPointer {
        get {
            void* t = TypeInternal.GetTypeInfoFromType(this);
            int i = TypeInternal.GetTypeEnum(t);
            if (i == 15) {
                return true;
            }
            return false;
        }
    }

    public bool IsAbstract {
      get {
        return false;
      }
    }

    /// <summary>
    /// Null input and unmatched enum values give Empty. Outside the direct mapping, DateTime is
    /// found by comparing against typeof(DateTime), class types give Object, and other value types
    /// fall through to Empty.
    /// </summary>
    public static unsafe TypeCode GetTypeCode(Type type) {
      if (type != null) {
        switch (TypeInternal.GetTypeEnum(TypeInternal.GetTypeInfoFromType(type))) {
          case 0: return TypeCode.Empty;
          case 2: return TypeCode.Boolean;
          case 3: return TypeCode.Char;
          case 4: return TypeCode.SByte;
          case 5: return TypeCode.Byte;
          case 6: return TypeCode.Int16;
          case 7: return TypeCode.UInt16;
          case 8: return TypeCode.Int32;
          case 9: return TypeCode.UInt32;
          case 10: return TypeCode.Int64;
          case 11: return TypeCode.UInt64;
          case 12: return TypeCode.Single;
          case 13: return TypeCode.Double;
          case 14: return TypeCode.String;
          default:
            if (type == typeof(DateTime)) return TypeCode.DateTime;
            if (type.IsClass) return TypeCode.Object;
            break;
        }
      }
      return TypeCode.Empty;
    }

    /// <summary>
    /// Throws TypeLoadException when the native side gives no Type for the element pointer.
    /// </summary>
    public unsafe Type GetElementType() {
      void* ptr = TypeInternal.GetElementTypeInfo(TypeInternal.GetTypeInfoFromType(this));
      Type type = TypeInternal.GetTypeFromHandle(ptr);
      if (type == null) AppDomain.ThrowTypeLoadException();
      return type;
    }

    /// <summary>
    /// A null name throws, and the UTF-8 name stays pinned while the native field lookup runs. A
    /// missing field gives null rather than an exception, and a found field's FieldInfo keeps both
    /// the owning type's pointer and the field's.
    /// </summary>
    public unsafe FieldInfo GetField(string name) {
      if (name == null) AppDomain.ThrowArgumentNullException();
      byte[] nameBytes = Encoding.UTF8.GetBytes(name);
      void* thisInfo = TypeInternal.GetTypeInfoFromType(this);
      fixed (byte* pValue = nameBytes) {
        void* fieldInfo = TypeInternal.GetFieldInfo2(thisInfo, pValue);
        if (fieldInfo != null) {
          return new FieldInfo(thisInfo, fieldInfo);
        }
      }
      return null;
    }

    /// <summary>
    /// The array is sized from the native field count and filled by index, so a type with no fields
    /// gives an empty array.
    /// </summary>
    public unsafe FieldInfo[] GetFields() {
      void* thisInfo = TypeInternal.GetTypeInfoFromType(this);
      int aSize = TypeInternal.GetFieldAmount(thisInfo);
      FieldInfo[] fields = new FieldInfo[aSize];
      for (int i = 0; i < aSize; i++) {
        void* pFieldInfo = TypeInternal.GetFieldInfo(thisInfo, i);
        FieldInfo fieldInfo = new FieldInfo(thisInfo, pFieldInfo);
        fields[i] = fieldInfo;
      }
      return fields;
    }

    public unsafe Type BaseType {
      get {
        void* thisType = TypeInternal.GetTypeInfoFromType(this);
        return TypeInternal.GetBaseTypeFromHandle(thisType);
      }
    }

    /// <summary>
    /// A type is not its own subclass, so equality is tested before the walk; the loop then follows
    /// BaseType up to null. With B derived from A, B.IsSubclassOf(A) finds A one step up and
    /// returns true, while A.IsSubclassOf(A) returns false.
    /// </summary>
    public bool IsSubclassOf(Type c) {
      if (c == null) {
        AppDomain.ThrowArgumentNullException();
      }
      Type p = this;
      if (p == c) {
        return false;
      }
      while (p != null) {
        if (p == c) {
          return true;
        }
        p = p.BaseType;
      }
      return false;
    }

    /// <summary>
    /// Array and pointer types are looked up in the current domain from this type's pointer; a null
    /// result throws TypeLoadException.
    /// </summary>
    public unsafe Type MakeArrayType() {
        void* arrayType = TypeInternal.GetArrayTypeInfoByElement2(AppDomain.CurrentDomain.appDomainHandle, TypeInternal.GetTypeInfoFromType(this));
        if (arrayType == null) AppDomain.ThrowTypeLoadException();
        return TypeInternal.GetTypeFromHandle(arrayType);
    }

    public Type MakeByRefType() {
      return MakePointerType();
    }

    public unsafe Type MakePointerType() {
        void* ptrType = TypeInternal.GetPtrTypeInfoByElement(AppDomain.CurrentDomain.appDomainHandle, TypeInternal.GetTypeInfoFromType(this));
        if (ptrType == null) AppDomain.ThrowTypeLoadException();
        return TypeInternal.GetTypeFromHandle(ptrType);
    }

    /// <summary>
    /// Null gives false and an equal type gives true without a native call. Otherwise the native
    /// cast check is asked whether c, as the source, converts to this type.
    /// </summary>
    public unsafe bool IsAssignableFrom(Type c) {
      if (c == null) {
        return false;
      }
      if (this == c) {
        return true;
      }
      return TypeInternal.IsCastClass(AppDomain.GCHeapHandle, c, this);
    }

    /// <summary>
    /// A null object is never an instance of any type.
    /// </summary>
    public bool IsInstanceOfType(object o) {
      return o != null && IsAssignableFrom(o.GetType());
    }

    private void CheckNullReference() {
      // This should be checked here since we can rely on the this pointer (even though its non-virtual)
      if (this == null) AppDomain.ThrowNullReferenceException();
    }
  }

  [Eclr.Internal.Native]
  internal static partial class TypeInternal {
      public static unsafe Type GetTypeFromHandle(void* rtthandle) {
          return null;
      }

      public static unsafe Type GetBaseTypeFromHandle(void* rtthandle) {
          return null;
      }

      /// <summary>
      /// Every Type member starts from this call, which turns the managed Type into the pointer the
      /// other entry points take.
      /// </summary>
      public static unsafe void* GetTypeInfoFromType(Object type) {
          return null;
      }

      public static unsafe object GetStaticObject(void* rtthandle) {
          return null;
      }

      public static unsafe bool TypeEquals(void* pGcHeap, Object typeA, Object typeB) {
          return false;
      }

      public static unsafe bool IsCastClass(void* pGcHeap, Object fromtype, Object subType) {
          return false;
      }

      public static unsafe void* GetTypeInfo(Object o) {
          return null;
      }

      public static unsafe Type GetTypeInfo2(void* pAppDomain, byte* pFullName) {
          return null;
      }

      public static unsafe void* GetElementTypeInfo(void* rtthandle) {
          return null;
      }

      public static unsafe void* GetArrayTypeInfoByElement(void* rttElementHandle) {
          return null;
      }

      public static unsafe void* GetArrayTypeInfoByElement2(void* pAppDomain, void* rttElementHandle) {
          return null;
      }

      public static unsafe void* GetPtrTypeInfoByElement(void* pAppDomain, void* rttElementHandle) {
          return null;
      }

      public static unsafe int GetSize(void* rtthandle) {
          return 0;
      }

      public static unsafe int GetValueSize(void* rtthandle) {
          return 0;
      }

      public static unsafe byte* GetNameSpace(void* rtthandle, ref int length, ref bool isAscii) {
          return null;
      }

      public static unsafe byte* GetName(void* rtthandle, ref int length, ref bool isAscii) {
          return null;
      }

      public static unsafe int GetFieldAmount(void* rtthandle) {
          return 0;
      }

      public static unsafe void* GetFieldInfo(void* rtthandle, int index) {
          return null;
      }

      public static unsafe void* GetFieldInfo2(void* rtthandle, byte* pFieldName) {
          return null;
      }

      public static unsafe int GetAlignment(void* rtthandle) {
          return 0;
      }

      public static unsafe int GetTypeEnum(void* rtthandle) {
          return 0;
      }

      public static unsafe bool HasObjectMember(void* rtthandle) {
          return false;
      }

      public static unsafe int GetTypeInfoFlags(void* rtthandle) {
          return 0;
      }

      public static unsafe void* GetNullableType(void* rtthandle) {
          return null;
      }
  }
}
