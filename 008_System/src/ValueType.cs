/*
 * Value types are equal only when both share the same runtime type handle and their unboxed bytes,
 * taken over the type's value size, match exactly.
 */
namespace System {
	[Serializable]
	public abstract class ValueType
	{
		public unsafe override bool Equals (Object other) {
			if (other == null) {
				return false;
			}

			void *handleThis = m_rttHandle; // Avoid multiple fetch
			void *handleOther = other.m_rttHandle;
			if (handleOther == handleThis) {
				int size = TypeInternal.GetValueSize (handleThis);
				if (GCInternal.memcmp(Unbox(), other.Unbox(), (uint) size) == 0) {
					return true;
				}
			}
			return false;
		}
	}
}
