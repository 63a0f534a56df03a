using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;

namespace Eclr.Pcos
{
  /// <summary>
  /// The PLC variables of the desktop build, declared by the runtime (host/, stand-ins, tests).
  /// There are two roots, the global variables and the program/task variables, each a struct
  /// whose fields are the variables, laid out in zeroed unmanaged memory that does not move. A
  /// variable is reached from a root by a dotted path of field names with IEC array indices in
  /// brackets, such as "Prog.var.arr[3]", and its address leads back to that path. An FB
  /// instance stays a managed object, declared with its path; its variables are its fields.
  /// </summary>
  internal static class PlcVariables
  {
    internal static Type GlobalRootType { get; private set; }
    internal static Type ProgramTaskRootType { get; private set; }
    internal static unsafe byte* GlobalRoot { get; private set; }
    internal static unsafe byte* ProgramTaskRoot { get; private set; }

    private static readonly List<KeyValuePair<string, object>> instances = new List<KeyValuePair<string, object>>();

    /// <summary>
    /// Declares the variables: both roots are allocated zeroed and never freed. This is a
    /// download, so the download-change counter changes.
    /// </summary>
    internal static unsafe void Declare(Type globalRootType, Type programTaskRootType)
    {
      GlobalRoot = (byte*)NativeMemory.AllocZeroed((nuint)Eclr.TypeInfo.GetSize(Eclr.TypeInfo.GetHandleFromType(globalRootType)));
      GlobalRootType = globalRootType;
      ProgramTaskRoot = (byte*)NativeMemory.AllocZeroed((nuint)Eclr.TypeInfo.GetSize(Eclr.TypeInfo.GetHandleFromType(programTaskRootType)));
      ProgramTaskRootType = programTaskRootType;
      Resource.ChangeDownload();
    }

    /// <summary>
    /// Declares an FB instance under its path, such as "Prog.fb".
    /// </summary>
    internal static void DeclareInstance(string path, object instance)
    {
      lock (instances)
      {
        instances.Add(new KeyValuePair<string, object>(path, instance));
      }
    }

    /// <summary>
    /// Finds a root by the full name of its type.
    /// </summary>
    internal static unsafe bool FindRoot(string name, out byte* address, out Type type)
    {
      bool global = GlobalRootType != null && name == GlobalRootType.FullName;
      bool programTask = ProgramTaskRootType != null && name == ProgramTaskRootType.FullName;
      address = global ? GlobalRoot : programTask ? ProgramTaskRoot : null;
      type = global ? GlobalRootType : programTask ? ProgramTaskRootType : null;
      return address != null;
    }

    /// <summary>
    /// Finds a variable by its path from the program/task root, else from the global root.
    /// </summary>
    internal static unsafe bool Find(string path, out byte* address, out Type type)
    {
      return Find(ProgramTaskRoot, ProgramTaskRootType, path, out address, out type) ||
             Find(GlobalRoot, GlobalRootType, path, out address, out type);
    }

    /// <summary>
    /// Follows a path from the variable at data; false for an unknown field or an index outside
    /// the array's bounds.
    /// </summary>
    internal static unsafe bool Find(byte* data, Type dataType, string path, out byte* address, out Type type)
    {
      address = null;
      type = null;
      if (data == null)
      {
        return false;
      }
      foreach (string part in path.Split('.'))
      {
        int bracket = part.IndexOf('[');
        nuint field = Eclr.TypeInfo.GetFieldAnsi(Eclr.TypeInfo.GetHandleFromType(dataType), bracket < 0 ? part : part.Substring(0, bracket));
        if (field == 0)
        {
          return false;
        }
        data += Eclr.FieldInfo.GetOffset(field);
        dataType = Eclr.TypeInfo.GetTypeFromHandle(Eclr.FieldInfo.GetTypeInfo(field));
        while (bracket >= 0)
        {
          int close = part.IndexOf(']', bracket);
          int index;
          nuint element;
          int count;
          int lowerBound;
          if (close < 0 || !int.TryParse(part.Substring(bracket + 1, close - bracket - 1), out index) ||
              !TypeInfo.GetIecArrayProperty(Eclr.TypeInfo.GetHandleFromType(dataType), out element, out count, out lowerBound) ||
              index < lowerBound || index >= lowerBound + count)
          {
            return false;
          }
          data += (index - lowerBound) * Eclr.TypeInfo.GetSize(element);
          dataType = Eclr.TypeInfo.GetTypeFromHandle(element);
          bracket = part.IndexOf('[', close);
        }
      }
      address = data;
      type = dataType;
      return true;
    }

    /// <summary>
    /// Gives the path of the variable of the given type at an address (of the outermost one when
    /// type is null), searched under the program/task root, then under the global root, then in
    /// the FB instances; null when there is none.
    /// </summary>
    internal static unsafe string GetPath(byte* address, Type type)
    {
      return GetPath(ProgramTaskRoot, ProgramTaskRootType, "", address, type) ??
             GetPath(GlobalRoot, GlobalRootType, "", address, type) ??
             GetInstancePath(address, type);
    }

    /// <summary>
    /// Searches the value fields of the FB instances. The caller holds the instance that contains
    /// the address pinned, so its fields stay where they are while they are compared.
    /// </summary>
    private static unsafe string GetInstancePath(byte* address, Type type)
    {
      lock (instances)
      {
        foreach (KeyValuePair<string, object> instance in instances)
        {
          foreach (System.Reflection.FieldInfo field in instance.Value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
          {
            if (!field.FieldType.IsValueType)
            {
              continue;
            }
            // The field's address, read from the object with ldflda.
            DynamicMethod addressOf = new DynamicMethod("AddressOf", typeof(nint), new Type[] { typeof(object) }, typeof(PlcVariables).Module, true);
            ILGenerator il = addressOf.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldflda, field);
            il.Emit(OpCodes.Conv_U);
            il.Emit(OpCodes.Ret);
            byte* data = (byte*)(nint)addressOf.Invoke(null, new object[] { instance.Value });
            if (data <= address && address < data + Eclr.TypeInfo.GetSize(Eclr.TypeInfo.GetHandleFromType(field.FieldType)))
            {
              return GetPath(data, field.FieldType, instance.Key + "." + field.Name, address, type);
            }
          }
        }
      }
      return null;
    }

    private static unsafe string GetPath(byte* data, Type dataType, string path, byte* address, Type type)
    {
      if (data == null)
      {
        return null;
      }
      if (data == address && path.Length > 0 && (type == null || type == dataType))
      {
        return path;
      }
      nuint handle = Eclr.TypeInfo.GetHandleFromType(dataType);
      nuint element;
      int count;
      int lowerBound;
      if (TypeInfo.GetIecArrayProperty(handle, out element, out count, out lowerBound))
      {
        // The caller has checked that the address lies inside this array.
        int size = Eclr.TypeInfo.GetSize(element);
        int index = (int)((address - data) / size);
        return GetPath(data + index * size, Eclr.TypeInfo.GetTypeFromHandle(element), path + "[" + (lowerBound + index) + "]", address, type);
      }
      // Elementary values and IEC strings have no parts.
      if (Eclr.TypeInfo.GetType(handle) != (ushort)TypeCode.iecSTRUCT)
      {
        return null;
      }
      int fields = Eclr.TypeInfo.GetFieldAmount(handle);
      for (int i = 0; i < fields; i++)
      {
        nuint field = Eclr.TypeInfo.GetFieldInfo(handle, i);
        byte* fieldData = data + Eclr.FieldInfo.GetOffset(field);
        nuint fieldType = Eclr.FieldInfo.GetTypeInfo(field);
        if (fieldData <= address && address < fieldData + Eclr.TypeInfo.GetSize(fieldType))
        {
          string name = Marshal.PtrToStringUTF8((IntPtr)Eclr.FieldInfo.GetName(field));
          string found = GetPath(fieldData, Eclr.TypeInfo.GetTypeFromHandle(fieldType), path.Length == 0 ? name : path + "." + name, address, type);
          if (found != null)
          {
            return found;
          }
        }
      }
      return null;
    }
  }
}
