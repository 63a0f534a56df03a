namespace Iec61131.Engineering.Prototypes.Variables
{
    public sealed class InputLocationAttribute : LocationAttribute
    {
        /// <summary>
        /// Byte-only binding; -1 is passed as the bit, the value these attributes use when no bit
        /// is named.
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
        /// Same -1 bit convention as the input form.
        /// </summary>
        public OutputLocationAttribute(int locationByte) : this(locationByte, -1) { }
        public OutputLocationAttribute(int locationByte, int locationBit) : base(locationByte, locationBit) { }

        public override LocationKind Kind
        {
            get { return LocationKind.Output; }
        }
    }
}
