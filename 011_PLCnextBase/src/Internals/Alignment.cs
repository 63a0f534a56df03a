namespace PLCnextBase.Internals
{
	/// <summary>
	/// Packing of structure members, as with the /Zp compiler switch: a member lies at a multiple
	/// of the smaller of its own alignment and the packing value in bytes.
	/// </summary>
	public enum Alignment
	{
		Zp1 = 1,

		Zp2 = 2,

		Zp4 = 4,

		Zp8 = 8
	}
}
