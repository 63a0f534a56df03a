/*
 * Abstract delegate base that only forwards the target object and the raw method handle to
 * Delegate's constructor.
 */
using Eclr.Internal;

namespace System
{
    public abstract class MulticastDelegate : Delegate
    {
        unsafe protected MulticastDelegate(Object target, void* methodHndl)
            : base(target, methodHndl)
        {
        }
    }
}
