using TELSALIA.Clone.Interfaces;

namespace TELSALIA.Clone.Classes
{
    public class RefCountable:IRefCountable
    {
        protected volatile int refCount;

        public void AddRef()
        {
            refCount++;
        }

        /// <summary>
        /// The count is clamped at zero, so extra releases never go negative.
        /// </summary>
        public bool ReleaseRef()
        {
            refCount--;
            if (refCount < 0) refCount = 0;
            return refCount <= 0;
        }
    }
}
