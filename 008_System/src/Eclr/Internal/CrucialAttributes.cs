/*
 * Declares internal marker attributes with empty constructors. None of them stores a value, so any
 * effect depends on code that inspects them in metadata. Each one is itself tagged [Skip],
 * SkipAttribute included. AttributeUsage limits where each may appear: Export, SkipLocalRoot and
 * SkipBoundaryCheck apply only to constructors and methods, Corlib only to assemblies, and Vslot
 * only to methods, while Managed covers nearly every target kind.
 */
using System;

namespace Eclr.Internal {
    [Skip]
    [AttributeUsage(AttributeTargets.Assembly|AttributeTargets.Class|AttributeTargets.Struct
        |AttributeTargets.Method|AttributeTargets.Field)]
    internal class SkipAttribute : Attribute {
        internal SkipAttribute() {}
    }

    [Skip]
    [AttributeUsage(AttributeTargets.Assembly|AttributeTargets.Class|AttributeTargets.Struct
        |AttributeTargets.Enum
        |AttributeTargets.Method)]
    internal class NativeAttribute : Attribute{
        internal NativeAttribute(){}
    }

    [Skip]
    [AttributeUsage(AttributeTargets.Constructor|AttributeTargets.Method)]
    internal class ExportAttribute : Attribute {
        internal ExportAttribute(){}
    }

    [Skip]
    [AttributeUsage(AttributeTargets.Constructor|AttributeTargets.Method)]
    internal class SkipLocalRootAttribute : Attribute {
        internal SkipLocalRootAttribute(){}
    }

    [Skip]
    [AttributeUsage(AttributeTargets.Constructor|AttributeTargets.Method)]
    internal class SkipBoundaryCheckAttribute : Attribute {
        internal SkipBoundaryCheckAttribute(){}
    }

    [Skip]
    [AttributeUsage(AttributeTargets.Assembly|AttributeTargets.Class|AttributeTargets.Struct|AttributeTargets.Enum
        |AttributeTargets.Constructor|AttributeTargets.Method|AttributeTargets.Property|AttributeTargets.Field
        |AttributeTargets.Interface|AttributeTargets.Delegate)]
    internal class ManagedAttribute : Attribute {
        internal ManagedAttribute() {}
    }

    [Skip]
    [AttributeUsage(AttributeTargets.Assembly)]
    internal class CorlibAttribute : Attribute {
        internal CorlibAttribute() {}
    }

    [Skip]
    [AttributeUsage(AttributeTargets.Method)]
    internal class VslotAttribute : Attribute {
        /// <summary>
        /// The vslot number is accepted but not kept in a field, so it survives only as the
        /// constructor argument recorded in the attribute's metadata.
        /// </summary>
        internal VslotAttribute(int vslot) {}
    }
}
