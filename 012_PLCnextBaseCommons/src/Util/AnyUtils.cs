namespace PLCnextBase.Commons.Util
{
	/// <summary>
	/// A collection of utility methods to work with types.
	/// </summary>
	public abstract class AnyUtils
	{
		#region constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="AnyUtils"/> class.
		/// </summary>
		protected AnyUtils()
		{
		}

		#endregion constructors
	}
}
