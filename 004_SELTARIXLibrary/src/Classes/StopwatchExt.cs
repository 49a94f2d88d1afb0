/*
 * Extends Stopwatch with a set of named sub-watches. Each is created on its first Start and
 * resumed on later Starts, so its time accumulates. The overloads that take a context prefix the
 * name with the context's type name, as in "Parser.Load". Trace stops this watch and every named
 * one, then writes this watch's time. It then lists each named watch above 1 ms from slowest to
 * fastest, each time padded to five digits, and ends with a TOTAL line that sums only the listed
 * watches.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;



namespace SELTARIX.Library.Classes
{
    public class StopwatchExt : Stopwatch
    {
        private Dictionary<string, Stopwatch> stopwachtes = new Dictionary<string, Stopwatch>();
        Stopwatch sw = new Stopwatch();

        public Dictionary<string, Stopwatch> Watches { get { return stopwachtes; } }
        string name;

        public StopwatchExt(string name)
        {
            this.name = name;
        }

        public void Start(object context, string name)
        {
            Start(context.GetType().Name + "." + name );
        }

        public void Stop(object context, string name)
        {
            Stop(context.GetType().Name + "." + name);
        }

        public void Start(string name)
        {
            if (!stopwachtes.ContainsKey(name))
            {
                stopwachtes.Add(name, new Stopwatch());
            }
            stopwachtes[name].Start();
        }

        /// <summary>
        /// Throws KeyNotFoundException for a name that was never started.
        /// </summary>
        public void Stop(string name)
        {
            stopwachtes[name].Stop();
        }

        public void Trace()
        {
            Stop();
            foreach (var sw in Watches)
            {
                sw.Value.Stop();
            }
            System.Diagnostics.Trace.WriteLine(string.Format("{0} ms - {1}", this.ElapsedMilliseconds.ToString("00000"), name));
            TimeSpan totalMs = TimeSpan.FromMilliseconds(0);
            foreach (var w in Watches.OrderByDescending(m => m.Value.ElapsedMilliseconds).Where(m=> m.Value.ElapsedMilliseconds > 1))
            {
                System.Diagnostics.Trace.WriteLine(string.Format(" * {0} ms - {1}", w.Value.ElapsedMilliseconds.ToString("00000"), w.Key));
                totalMs += w.Value.Elapsed;
            }
            System.Diagnostics.Trace.WriteLine(string.Format(" * {0} ms - TOTAL", totalMs.TotalMilliseconds.ToString("00000")));
        }

    }
}
