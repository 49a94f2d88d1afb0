/*
 * Runs queued actions in order. Each action reports into its own progress slot, keyed by its
 * index, and that slot is set to 100 when the action returns.
 */
using System;
using System.Collections.Generic;



namespace SELTARIX.Library.Classes
{
    public class CombinedProgressWorker : CombinedProgress
    {
        protected List<Action<CombinedProgress>> actions = new List<Action<CombinedProgress>>();

        public void Add(Action<CombinedProgress> action)
        {
            // Begins the key equal to the index the action is about to take, for example "0" for
            // the first action.
            this.BeginProgress(actions.Count.ToString());
            actions.Add(action);
        }

        /// <summary>
        /// Sets Current to each action's key before calling it, so Progress(double) inside the
        /// action fills that slot. With four actions, finishing two gives Percent 50.
        /// </summary>
        public void Run()
        {
            int id = 0;
            foreach (var action in actions)
            {
                this.Current = id.ToString();
                action(this);
                this.EndProgress(id.ToString());
                id++;
            }
        }
    }
}
