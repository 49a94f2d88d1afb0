/*
 * Converts a count of finished steps out of max into a percentage and reports it to a
 * CombinedProgress. It reports under its own id, or else under the combined progress's Current
 * key. Both count and max change under one lock. For example, with max 4, two Progress(1) calls
 * report 50; after Add(4), the next Progress(1) reports 3 / 8 of 100, which is 37.5.
 */
using System;



namespace SELTARIX.Library.Classes
{
    public class SegmentedProgress
    {
        protected CombinedProgress combinedProgress;
        protected int max;
        protected int count = 0;
        protected string id;

        protected Object mutex = new Object();
        
        public SegmentedProgress(CombinedProgress combinedProgress, int max, string id = null)
        {
            this.combinedProgress = combinedProgress;
            this.max = max;
            this.id = id;
        }

        public void Progress(int count)
        {
            lock (mutex)
            {
                this.count += count;
                if (id != null)
                {
                    combinedProgress.Progress(id, (100.0 / max) * this.count);
                }
                else
                {
                    combinedProgress.Progress((100.0 / max) * this.count);
                }
            }
        }

        public void Add(int i)
        {
            lock (mutex)
            {
                this.max += i;
            }
        }

        /// <summary>
        /// Returns the whole combined percentage, not this segment's share.
        /// </summary>
        public double Percent { get { return combinedProgress.Percent; } }
    }
}
