/*
 * Tags a class with a driver name; a class can carry this attribute at most once.
 */
using System;

namespace Iec61131.Engineering.Hardware.IO
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class IODriverAttribute : Attribute
    {
        public IODriverAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
