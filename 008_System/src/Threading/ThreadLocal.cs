using System.Runtime.CompilerServices;

namespace System.Threading
{
    /// <summary>
    /// Values are kept in two parallel arrays indexed by slot, where a thread id of 0 marks a free
    /// slot.
    /// </summary>
    public class ThreadLocal<T> : IDisposable
    {
        private T[] m_values;
        private int[] m_threadIds;
        private Func<T> m_valueFactory;

        private int m_domainHandle;

        // A flag to indicate whether this TL instance is already disposed.
        private bool m_disposed;


        public ThreadLocal()
        {
            m_valueFactory = ValueFactoryDefault;
            ValuesInit();
        }

        /// <summary>
        /// Initializes an instance of <see cref="ThreadLocal{T}"/> that gets its values from the
        /// specified <paramref name="valueFactory"/>.
        /// </summary>
        /// <param name="valueFactory">The delegate used to generate a value for the <see cref="ThreadLocal{T}.Value"/> property in a lazy manner.</param>
        public ThreadLocal(Func<T> valueFactory)
        {
            m_valueFactory = valueFactory;
            ValuesInit();
        }

        /// <summary>
        /// Gets or sets the value of this instance for the current thread.
        /// </summary>
        /// <value>The value of the current instance for the current thread.</value>
        public T Value
        {
            get
            {
                // Checks disposal and, if the domain changed, rebuilds the storage before any
                // lookup.
                CheckDcgDisposed();
                T value;
                // Throws when no slot is free even after slots of finished threads are reclaimed.
                if (!GetValue(Thread.CurrentThreadId, out value))
                    AppDomain.ThrowInvalidOperationException();
                return value;
            }
            set
            {
                CheckDcgDisposed();
                if (!SetValue(Thread.CurrentThreadId, value))
                    AppDomain.ThrowInvalidOperationException();
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is initialized on the current thread.
        /// </summary>
        /// <value><c>true</c> if this instance is initialized on the current thread, <c>false</c> otherwise.</value>
        public bool IsValueCreated
        {
            // Does not create a value; it only reports whether this thread already owns a slot.
            get { return IsValue(Thread.CurrentThreadId); }
        }

        public void Dispose()
        {
            m_disposed = true;
            ValuesRelease();
        }

        protected virtual void Dispose(bool disposing)
        {
            Dispose();
        }

        /// <summary>
        /// Creates and returns a string representation of this instance for the current thread.
        /// </summary>
        /// <returns>The result of calling <see cref="System.Object.ToString"/> on the <see cref="Value"/>.</returns>
        /// <exception cref="T:System.ObjectDisposedException">The <see cref="ThreadLocal{T}"/> instance has been disposed.</exception>
        /// <exception cref="T:System.NullReferenceException">
        /// The <see cref="Value"/> for the current thread is a null reference (Nothing in Visual Basic).
        /// </exception>
        public override string ToString()
        {
            return Value.ToString();
        }

        private bool GetValue(int threadId, out T value)
        {
            bool gotValue = false;
            // The fast path scans without the lock; a thread only finds ids it wrote itself.
            for (int i = 0; i < m_threadIds.Length; i++)
            {
                if (m_threadIds[i] == threadId)
                {
                    value = m_values[i];
                    return true;
                }
            }
            gotValue = GetValueNew(threadId, out value);
            if (!gotValue)
            {
                // If no free slot was found, slots of threads that are no longer managed are
                // reclaimed and the claim is retried once.
                if (CheckThreadIds())
                {
                    gotValue = GetValueNew(threadId, out value);
                }
            }
            return gotValue;
        }

        private bool GetValueNew(int threadId, out T value)
        {
            value = default(T);
            bool gotValue = false;
            // Claiming a free slot must be under the lock so two threads cannot take the same
            // slot.
            lock (this)
            {
                for (int i = 0; i < m_threadIds.Length; i++)
                {
                    if (m_threadIds[i] == 0)
                    {
                        // The factory runs inside the lock, so a factory that touches this
                        // instance from another thread would block. The slot is claimed only
                        // once it returns, so a factory that throws runs again on the next read.
                        T value2 = m_valueFactory.Invoke();
                        m_threadIds[i] = threadId;
                        m_values[i] = value2;
                        value = value2;
                        gotValue = true;
                        break;
                    }
                }
            }
            return gotValue;
        }

        private bool SetValue(int threadId, T value)
        {
            for (int i = 0; i < m_threadIds.Length; i++)
            {
                if (m_threadIds[i] == threadId)
                {
                    m_values[i] = value;
                    return true;
                }
            }
            bool gotValue = SetValueNew(threadId, value);
            if (!gotValue)
            {
                if (CheckThreadIds())
                {
                    gotValue = SetValueNew(threadId, value);
                }
            }
            return gotValue;
        }

        private bool SetValueNew(int threadId, T value)
        {
            bool gotValue = false;
            lock (this)
            {
                for (int i = 0; i < m_threadIds.Length; i++)
                {
                    if (m_threadIds[i] == 0)
                    {
                        m_threadIds[i] = threadId;
                        m_values[i] = value;
                        gotValue = true;
                        break;
                    }
                }
            }
            return gotValue;
        }

        private bool CheckThreadIds()
        {
            bool removed = false;
            for (int i = 0; i < m_threadIds.Length; i++)
            {
                int earlierId = m_threadIds[i];
                // A slot whose thread is no longer managed is stale and can be reused.
                if (!Thread.IsManagedThread(earlierId))
                {
                    lock (this)
                    {
                        // Rechecked under the lock so a slot claimed meanwhile by a live thread is
                        // not cleared.
                        if (m_threadIds[i] == earlierId)
                        {
                            m_threadIds[i] = 0;
                            removed = true;
                        }
                    }
                }
            }
            return removed;
        }

        private bool IsValue(int threadId)
        {
            for (int i = 0; i < m_threadIds.Length; i++)
            {
                if (m_threadIds[i] == threadId)
                {
                    return true;
                }
            }
            return false;
        }

        private T ValueFactoryDefault()
        {
            T defaultT;
            defaultT = default(T);
            Type type = typeof(T);
            // Reference types get a new instance rather than null, so the default factory never
            // yields null for classes.
            if (type.IsClass)
            {
                defaultT = (T)Activator.CreateInstanceClass(type);
            }
            return defaultT;
        }

        private void ValuesInit()
        {
            // One slot per possible pool thread plus 16 more; when all are taken by live threads,
            // Value throws.
            int capacity = ThreadPool.MaxThreads + 16;
            unsafe
            {
                lock (this)
                { 
                    this.m_values = new T[capacity];
                    this.m_threadIds = new int[capacity];
                    // The owning domain is recorded so CheckDcgDisposed can tell when the storage
                    // belongs to another domain.
                    this.m_domainHandle = (int)AppDomain.AppDomainHandle;
                }
            }
        }

        private void ValuesRelease()
        {
            lock (this)
            {
                this.m_values = null;
                this.m_threadIds = null;
            }
        }

        internal void CheckDcgDisposed()
        {
            // If the values were created in another domain than the current one, they are lost,
            // so the storage is initialized again.

            if (!m_disposed)
            {
                unsafe
                {
                    // Values from another domain are discarded by rebuilding empty arrays, so
                    // every thread starts fresh there.
                    if ((int)AppDomain.AppDomainHandle != this.m_domainHandle)
                        ValuesInit();
                }
            }
            else
                AppDomain.ThrowObjectDisposedException();
        }
    }
}
