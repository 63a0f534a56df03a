/*
 * A counting semaphore on the WaitHandle base, where Open and Create take the type code 3. Create
 * checks the counts first. When a name is given it then tries to open an existing object, and only
 * if that fails does it create a new one with the initial and maximum counts. Release adds to the
 * count through Add2 and returns the count from before the release.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.Threading;
using System.Runtime.CompilerServices;





namespace System.Threading
{
    public class Semaphore : WaitHandle
    {
        public Semaphore(int initialCount, int maximumCount)
        {
            bool createdNew;
            this.Create(initialCount, maximumCount, null, out createdNew);
        }

        public Semaphore(int initialCount, int maximumCount, string name)
        {
            Boolean createdNew;
            Create(initialCount, maximumCount, name, out createdNew);
        }

        public Semaphore(int initialCount, int maximumCount, String name, out Boolean createdNew)
        {
            Create(initialCount, maximumCount, name, out createdNew);
        }

        private Semaphore(String name)
        {
            Open(name,3);
        }
        
        public static Semaphore OpenExisting(string name)
        {
            Semaphore result;
            if (!TryOpenExisting(name, out result))
            {
                WaitHandle.ThrowWaitHandleCannotBeOpend();
            }
            return result;
        }

        public static unsafe bool TryOpenExisting(string name, out Semaphore result)
        {
            result = new Semaphore(name);
            // Only the native handle is checked here, while Mutex.TryOpenExisting also compares
            // the type code.
            if ((void*)result.waitHandleInternal != null)  //we where able to open the object
                return true;
            result.Dispose();
            result = null;
            return false;
        }

        public int Release()
        {
            return Release(1);
        }

        public int Release(int releaseCount)
        {
            if (releaseCount < 1)
                AppDomain.ThrowArgumentOutOfRangeException();

            int oldCount = 0;

            // Add2 reports the previous count through oldCount, and a false result becomes
            // SemaphoreFullException. For example, with a current count of 3, a successful
            // Release(2) returns 3.
            if (!Add2(releaseCount, ref oldCount))
                throw new SemaphoreFullException();

            return oldCount;
        }

        private void Create(int initialCount, int maximumCount, string name, out bool createdNew)
        {
            createdNew = false;

            if (initialCount < 0 || maximumCount < 1)
                AppDomain.ThrowArgumentOutOfRangeException();

            // The initial count must lie between 0 and the maximum, and the maximum must be at
            // least 1. For example, (0, 1) is accepted, while (2, 1) fails with ArgumentException.
            if (initialCount > maximumCount)
                AppDomain.ThrowArgumentException();

            // When a name opens an existing object, the given counts are not applied and
            // createdNew stays false.
            if(name != null)
                if (base.Open(name,3))
                    return;

            createdNew = true;
            base.Create(name, 3, initialCount, maximumCount, true, false);
        }
    }
}
