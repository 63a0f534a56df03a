/*
 * A named or unnamed mutex built on the WaitHandle base, where Open and Create both take the type
 * code 2. Construction with a name first tries to open an existing object, and creates a new one
 * only when that fails. An initially owned mutex is taken by waiting on it once, and ReleaseMutex
 * hands ownership back through Add(1).
 */
using System;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Security;





namespace System.Threading
{
    public sealed class Mutex : WaitHandle
    {
        public Mutex()
        {
            bool flag;
            this.Create(false, null, out flag);
        }

        public Mutex(bool initiallyOwned)
        {
            bool flag;
            this.Create(initiallyOwned, null, out flag);
        }

        public Mutex(bool initiallyOwned, string name)
        {
            bool flag;
            this.Create(initiallyOwned, name, out flag);
        }

        public Mutex(bool initiallyOwned, string name, out bool createdNew)
        {
            this.Create(initiallyOwned, name, out createdNew);
        }
        
        public static Mutex OpenExisting(string name)
        {
            Mutex result;
            if (!TryOpenExisting(name, out result))
            {
                WaitHandle.ThrowWaitHandleCannotBeOpend();
            }
            return result;
        }

        /// <summary>
        /// Opens by name through the private constructor. Success needs both a non-null native
        /// handle and the matching type code, so an object of another type under that name is
        /// disposed and reported as not found.
        /// </summary>
        public static unsafe bool TryOpenExisting(string name, out Mutex result)
        {
            result = new Mutex(name);
            if ((void*)result.waitHandleInternal != null && result.m_waitHandleType == 2)  //we where able to open the object
                return true;

            result.Dispose();
            result = null;
            return false;
        }

        public void ReleaseMutex()
        {
            // A false result from Add becomes a synchronization lock error instead of being
            // returned to the caller.
            if (!Add(1))
                AppDomain.ThrowSynchronizationLockException();
        }

        private Mutex(String name)
        {
            Open(name, 2);
        }

        private void Create(bool initiallyOwned, string name, out bool createdNew)
        {
            createdNew = false;

            // When an existing named mutex is opened, createdNew stays false and initiallyOwned is
            // not applied, because the method returns before the WaitOne below.
            if (name != null)
                if (Open(name, 2))
                    return;

            createdNew = true;
            Create(name, 2, 1, 1, true, true);

            if(initiallyOwned)
                WaitOne();
        }
    }
}
