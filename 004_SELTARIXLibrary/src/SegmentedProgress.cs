/*
 * Splits one key of a CombinedProgress into max equal steps and reports the completed steps there
 * as a percentage.
 */
namespace SELTARIX.Library
{
    public class SegmentedProgress
    {
        protected CombinedProgress combinedProgress = null;
        protected int max = 0;
        protected int count = 0;
        protected string id = null;

        protected object mutex = new object();

        public SegmentedProgress(CombinedProgress combinedProgress, int max, string id = null)
        {
            this.combinedProgress = combinedProgress;
            this.max = max;
            this.id = id;
        }

        /// <summary>
        /// The count is added, not assigned: with max 4, two calls of Progress(1) give 100/4*2 =
        /// 50. Without an id, the value goes to the combined object's Current key.
        /// </summary>
        public void Progress(int count)
        {
            lock (mutex)
            {
                this.count += count;

                if (id != null)
                    combinedProgress.Progress(id, (100d / max * this.count));
                else
                    combinedProgress.Progress((100d / max * this.count));
            }
        }

        public void Add(int i)
        {
            lock (mutex)
            {
                max += i;
            }
        }

        public double Percent
        {
            get { return combinedProgress.Percent; }
        }
    }
}
