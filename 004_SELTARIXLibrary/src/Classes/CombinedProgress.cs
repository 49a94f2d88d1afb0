/*
 * Tracks the progress of several named tasks, each a percentage stored under a key, and reports
 * their mean through Percent. Callers start a key with BeginProgress, update it with Progress and
 * finish it with EndProgress, which stores 100. Each keyed Progress call raises Changed, and
 * Status stores Info and raises StatusChanged. Another instance can be attached under a key so
 * that its Percent and status text flow up into this one, which builds trees of progress. The
 * dictionary is locked while values are written or read, but event handlers run after the lock is
 * released, on the caller's thread.
 */
using System;
using System.Collections.Generic;



namespace SELTARIX.Library.Classes
{
    public class CombinedProgress
    {
        public Dictionary<string,double> Progresses = new Dictionary<string, double>();

        public EventHandler Changed;
        public EventHandler StatusChanged;
        public string Info { get; set; }

        /// <summary>
        /// Stores the value unclamped, then raises Changed with null event args once the lock is
        /// released.
        /// </summary>
        public void Progress(string key, double value)
        {
            lock (Progresses)
            {
                Progresses[key] = value;
            }
            if (Changed != null)
            {
                Changed(this, null);
            }
        }

        /// <summary>
        /// Attaches a child: every Changed of the child writes the child's overall Percent under
        /// key here, and every StatusChanged copies the child's Info into this status. The key only
        /// appears once the child first reports.
        /// </summary>
        public void Progress(string key, CombinedProgress combinedProgress)
        {
            combinedProgress.Changed += (s, e) => {
                Progress(key, combinedProgress.Percent);
            };
            combinedProgress.StatusChanged += (s, e) => {
                this.Status(combinedProgress.Info);
            };
        }

        /// <summary>
        /// Throws KeyNotFoundException for a key that was never begun or reported.
        /// </summary>
        public double GetProgress(string key)
        {
            lock (Progresses)
            {
                return Progresses[key];
            }
        }

        /// <summary>
        /// Resets the key to 0. The first key begun while Current is null becomes Current, so the
        /// parameterless Progress and EndProgress then target it.
        /// </summary>
        public void BeginProgress(string key)
        {
            lock (Progresses)
            {
                Progresses[key] = 0;
                if (Current == null)
                {
                    Current = key;
                }
            }
        }

        public void BeginProgress(string key, CombinedProgress combinedProgress)
        {
            BeginProgress(key);
            this.Progress(key, combinedProgress);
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
            this.Progress(key, 100);
        }

        public int Count { get { return Progresses.Count; } }

        /// <summary>
        /// Averages all stored values. For example, keys at 50 and 100 give max 200 and sum 150,
        /// and 100.0 / 200 * 150 = 75. With no keys it returns 0 instead of dividing by zero.
        /// </summary>
        public double Percent
        {
            get
            {
                lock (Progresses)
                {
                    int max = 100 * Count;
                    if (max == 0)
                    {
                        return 0;
                    }
                    double sum = 0;
                    foreach (var kp in Progresses)
                    {
                        sum +=  kp.Value;
                    }
                    return 100.0 / max * sum;
                }
            }
        }

        public string Current { get; set; }
        /// <summary>
        /// Reports under Current, so Current must already be set; a null key makes the dictionary
        /// throw.
        /// </summary>
        public void Progress(double value)
        {
            Progress(Current, value);
        }

        /// <summary>
        /// Works like the keyed overload, but the child's Percent goes to whichever key is Current
        /// when the child reports.
        /// </summary>
        public void Progress(CombinedProgress combinedProgress)
        {
            combinedProgress.Changed += (s, e) =>
            {
                Progress(combinedProgress.Percent);
            };
            combinedProgress.StatusChanged += (s, e) =>
            {
                this.Status(combinedProgress.Info);
            };
        }

        public void EndProgress()
        {
            this.EndProgress(Current);
        }

        public void Status(string s)
        {
            this.Info = s;
            if (StatusChanged != null)
            {
                StatusChanged(this, new EventArgs());
            }
        }
    }
}
