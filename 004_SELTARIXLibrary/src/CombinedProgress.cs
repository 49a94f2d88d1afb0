/*
 * Tracks several named progress values, each on a 0–100 scale, and reports their average as one
 * percentage. Callers either name a key directly or set Current and use the key-less overloads,
 * which forward to it. Writes go through a lock on the dictionary and then raise Changed outside
 * the lock. Status updates Info and raises StatusChanged separately.
 */
using System;
using System.Collections.Generic;

namespace SELTARIX.Library
{
    public class CombinedProgress
    {
        public Dictionary<string, double> Progresses = new Dictionary<string, double>();

        public EventHandler Changed;
        public EventHandler StatusChanged;

        public string Info { get; set; }

        public void Progress(string key, double value)
        {
            lock (Progresses)
            {
                Progresses[key] = value;
            }

            if (Changed != null)
                Changed(this, null);
        }

        public double GetProgress(string key)
        {
            lock (Progresses)
            {
                return Progresses[key];
            }
        }

        /// <summary>
        /// Registers a key at 0 without raising Changed, so it already counts toward the average in
        /// Percent.
        /// </summary>
        public void BeginProgress(string key)
        {
            lock (Progresses)
            {
                Progresses[key] = 0;
            }
        }

        public void Clear()
        {
            lock (Progresses)
            {
                Progresses.Clear();
            }
        }

        public void EndProgress(string key)
        {
            Progress(key, 100);

            if (Changed != null)
                Changed(this, null);
        }

        public int Count { get { return Progresses.Count; } }

        /// <summary>
        /// Averages all entries: with keys at 50 and 100, max is 200 and the sum is 150, so
        /// 100/200*150 gives 75. An empty dictionary returns 0 instead of dividing by zero.
        /// </summary>
        public double Percent
        {
            get
            {
                lock (Progresses)
                {
                    var max = 100 * Count;

                    if (max==0)
                        return 0d;

                    double count = 0;

                    foreach (var kvp in Progresses)
                    {
                        count += kvp.Value;
                    }

                    return 100d / max * count; 
                }
            }
        }

        public string Current { get; set; }

        public void Progress(double value)
        {
            Progress(Current, value);
        }
        public void EndProgress()
        {
            EndProgress(Current);
        }

        public void Status(string s)
        {
            Info = s;

            if (StatusChanged != null)
                StatusChanged(this, new EventArgs());
        }
    }
}
