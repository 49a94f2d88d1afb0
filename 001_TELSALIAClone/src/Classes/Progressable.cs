/*
 * Reports progress and status through whichever delegates are assigned and does nothing when one
 * is null.
 */
using System;

namespace TELSALIA.Clone.Classes
{
    public class Progressable
    {
        public ProgressHandler Progress;
        public StatusHandler Status;

        protected void progress(double percent)
        {
            // Rounds to one decimal, so 33.333 is reported as 33.3.
            if (Progress != null) Progress(this, Math.Round(percent, 1));
        }

        protected void status(string text)
        {
            if (Status != null) Status(this, text);
        }
    }
}
