/*
 * Keeps a process-wide registry of service instances keyed by Type, in a growable array of
 * DictionaryEntry whose first size slots are live. GetService scans those slots in order and
 * returns the first match, or null when there is none.
 */
using System;
using System.Collections;

namespace Eclr
{
  [Managed]
  public static class ComponentFramework
  {
    public static void AddService(Type serviceType, object serviceInstance)
    {
      object currentService = ComponentFramework.GetService(serviceType);

      // Doubles the capacity when every slot is taken: 16, then 32, then 64.
      if (size >= services.Length)
      {
        DictionaryEntry[] temp = new DictionaryEntry[services.Length * 2];
        Array.Copy(services, temp, services.Length);
        services = temp;
      }

      // An existing entry for the same type is not replaced, so GetService keeps returning the one
      // added first.
      services[size].Key = serviceType;
      services[size].Value = serviceInstance;
      ++size;
    }

    public static void RemoveService(Type serviceType)
    {
      for (int i = 0; i < size; ++i)
      {
        if (serviceType.Equals(services[i].Key))
        {
          --size;
          for (int j = i; j < size; ++j)
          {
            services[j] = services[j + 1];
          }
          // Steps back so that the entry just shifted into slot i is checked too; this removes
          // every entry of that type, including adjacent duplicates.
          --i;
        }
      }
    }

    public static object GetService(Type serviceType)
    {
      for (int i = 0; i < size; ++i)
      {
        if (serviceType.Equals(services[i].Key))
        {
          return services[i].Value;
        }
      }
      return null;
    }

    /// <summary>
    /// Starts with 16 slots.
    /// </summary>
    private static DictionaryEntry[] services = new DictionaryEntry[16];
    private static int size;
  }
}
