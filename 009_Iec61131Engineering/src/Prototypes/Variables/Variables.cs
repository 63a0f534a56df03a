/*
 * Attributes that mark variables as input, output or in-out, and bind fields to a byte and an
 * optional bit of the input or output area. The two sealed location attributes differ only in the
 * Kind they report; both store their byte and bit through the shared abstract base.
 */
using System;

namespace Iec61131.Engineering.Prototypes.Variables
{
    public sealed class InputLocationAttribute : LocationAttribute
    {
        /// <summary>
        /// Passes -1 as the bit, which marks a location given by its byte alone.
        /// </summary>
        public InputLocationAttribute(int locationByte) : this(locationByte, -1) { }
        public InputLocationAttribute(int locationByte, int locationBit) : base(locationByte, locationBit) { }

        public override LocationKind Kind
        {
            get { return LocationKind.Input; }
        }
    }

    public sealed class OutputLocationAttribute : LocationAttribute
    {
        /// <summary>
        /// Uses the same -1 convention as the byte-only input constructor.
        /// </summary>
        public OutputLocationAttribute(int locationByte) : this(locationByte, -1) { }
        public OutputLocationAttribute(int locationByte, int locationBit) : base(locationByte, locationBit) { }

        public override LocationKind Kind
        {
            get { return LocationKind.Output; }
        }
    }

    /// <summary>
    /// Can mark a field or a parameter, once per target.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = false)]
    public sealed class InputAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = false)]
    public sealed class OutputAttribute : Attribute
    {
    }

    /// <summary>
    /// A variable the caller passes by reference: read and written by the block.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class InOutAttribute : Attribute
    {
    }

    /// <summary>
    /// Binds a variable to a byte, and optionally a bit, of the input or output area; Kind says
    /// which area.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public abstract class LocationAttribute : Attribute
    {
        protected LocationAttribute(int locationByte, int locationBit)
        {
            LocationByte = locationByte;
            LocationBit = locationBit;
        }

        public int LocationByte { get; private set; }
        public int LocationBit { get; private set; }

        /// <summary>
        /// Each subclass returns a fixed value, so a reader can tell input from output without
        /// checking the concrete type.
        /// </summary>
        public abstract LocationKind Kind { get; }
    }

    public enum LocationKind
    {
        Input,
        Output,
    }
}
