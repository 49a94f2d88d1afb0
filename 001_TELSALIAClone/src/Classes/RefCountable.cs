/*
 * Keeps a thread-safe reference count that never drops below zero.
 */
using System.Threading;
using TELSALIA.Clone.Interfaces;

namespace TELSALIA.Clone.Classes
{
    public class RefCountable:IRefCountable
    {
        protected volatile int refCount;

        public void AddRef()
        {
            Interlocked.Increment(ref refCount);
        }

        public bool ReleaseRef()
        {
            // Retries until no other thread changed refCount between the read and the exchange. A
            // count of 1 becomes 0 and returns true; a count already at 0 stays 0 and also returns
            // true.
            int current, next;
            do
            {
                current = refCount;
                next = current > 0 ? current - 1 : 0;
            } while (Interlocked.CompareExchange(ref refCount, next, current) != current);
            return next <= 0;
        }
    }
}
