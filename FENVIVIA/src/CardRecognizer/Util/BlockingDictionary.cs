/*
 * A size-limited concurrent set: AddWithBlock waits while limit items are held until Remove or
 * Clear frees a slot. A SemaphoreSlim counts the free slots, and a ConcurrentDictionary that maps
 * each item to itself holds the members.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace FENVIVIA.CardRecognizer.Util
{
    public class BlockingDictionary<T> : IEnumerable<T>
    {
        ConcurrentDictionary<T, T> m_cache;

        public BlockingDictionary(int limit)
        {
            this.m_limit = limit;
            this.m_addLock = new object();
            // SemaphoreSlim needs a positive maximum, so limit must be at least 1. Releasing past
            // limit throws.
            this.m_semaphore = new SemaphoreSlim(limit, limit);
            this.m_cache = new ConcurrentDictionary<T, T>();
        }

        public void AddWithBlock(T item)
        {
            bool success;

            // Only one adder at a time waits on the semaphore. Remove takes no lock, so it can
            // free a slot while an adder is blocked here.
            lock (this.m_addLock)
            {
                this.m_semaphore.Wait();
                success = this.m_cache.TryAdd(item, item);
                // A duplicate is not added. Its slot is handed back, and the caller gets no error.
                if (!success)
                    this.m_semaphore.Release();
            }
        }

        public T Remove(T item)
        {
            if (item == null)
                return default(T);

            T result = default(T);
            // A slot is released only when an item was actually removed. Removing an absent item
            // returns default and changes nothing.
            bool success = this.m_cache.TryRemove(item, out result);
            if (success)
                this.m_semaphore.Release();

            return result;
        }

        public void Clear()
        {
            this.m_cache.Clear();
            // Restores every slot. For example, with limit 5 and 3 items held, CurrentCount is 2,
            // so Release(3) is called.
            if (this.m_semaphore.CurrentCount < m_limit)
                this.m_semaphore.Release(m_limit - this.m_semaphore.CurrentCount);
        }

        public int Count { get { return this.m_cache.Count; } }

        int m_limit;
        object m_addLock;
        SemaphoreSlim m_semaphore;


        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return this.m_cache.Keys.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.m_cache.Keys.GetEnumerator();
        }
    }
}
