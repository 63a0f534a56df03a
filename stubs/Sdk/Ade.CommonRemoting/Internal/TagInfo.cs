// Stand-in for the remoting SDK's TagInfo (Ade.CommonRemoting.Internal): describes one argument
// or result slot of a call. The in-process transport passes values as they are, so the tags only
// describe them.
using System;

namespace Ade.CommonRemoting.Internal
{
    /// <summary>
    /// Description of one slot: core type, marshalling, .NET type, and whether it is an out slot
    /// (isNullable, its argument is null)
    /// </summary>
    public class TagInfo
    {
        public TagInfo(CoreType coreType, AdeMarshalType marshalType, Type type, bool isNullable)
        {
        }

        /// <summary>
        /// Tag of an array's elements, or of an enum's underlying type
        /// </summary>
        public TagInfo ElementTag { get; set; }

        /// <summary>
        /// Number of fields of a struct
        /// </summary>
        public int FieldCount { get; set; }
    }
}
