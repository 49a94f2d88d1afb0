/*
 * Try.Catch turns any exception into a null result. Retry<T> runs a function up to Count times
 * with a pause after each failed attempt, and Retry adapts an Action to the same scheme.
 */
using System;

namespace SELTARIX.Library
{
    /// <summary>
    /// Klasse um Exceptions aufzufangen
    /// </summary>
    public static class Try
    {
        /// <summary>
        /// Führt die <paramref name="action"/> aus und gibt, falls eine Exception geworfen wird, <value>null</value> zurück.
        /// </summary>
        /// <typeparam name="T">Rückgabewert der Aktion</typeparam>
        /// <param name="action">Aktion die ausgeführt werden soll</param>
        /// <returns>Falls erfolgreich <value>T</value>, ansonsten <value>null</value></returns>
        public static T Catch<T>(Func<T> action) where T : class
        {
            try
            {
                return action();
            }
            catch { }

            return null;
        }
    }

    public class Retry<T>
    {
        protected Func<T> action;
        public int Count { get; set; }
        public int SleepTime { get; set; }
        public Retry(Func<T> action, int count = 5)
        {
            this.action = action;
            this.Count = count;
            this.SleepTime = 1000;
        }
        /// <summary>
        /// The first Count - 1 attempts swallow exceptions, each followed by a SleepTime pause; the
        /// final attempt is unguarded, so its exception reaches the caller. Example: Count 5 and
        /// SleepTime 1000 give up to four caught failures and about four seconds of waiting before
        /// the fifth call. With Count 1 or less, only that final call runs.
        /// </summary>
        public T Execute()
        {
            for (int retry = 0; retry < this.Count - 1; retry++)
            {
                try
                {
                    return this.action();
                }
                catch (Exception e)
                {
                    // A message containing "Fataler Fehler" stops retrying at once.
                    if (e.Message != null && e.Message.Contains("Fataler Fehler"))
                    {
                        throw e;
                    }
                    System.Threading.Thread.Sleep(this.SleepTime);
                    System.Diagnostics.Trace.WriteLine(string.Format("{0}. retry", retry + 1));
                    continue;
                    
                }
            }
            return this.action();
        }

        public static U Execute<U>(Func<U> action, int count=5, int sleepTime=1000)
        {
            Retry<U> r = new Retry<U>(action, count);
            r.Count = count;
            r.SleepTime = sleepTime;
            return r.Execute();
        }
    }

    public class Retry:Retry<bool>
    {
        /// <summary>
        /// Wraps the Action in a function returning true so the generic retry loop applies.
        /// </summary>
        public Retry(Action action, int count = 5) : base(() =>
        {
            action();
            return true;
        }, count) { }

        public static void ExecuteVoid(Action action, int count = 5, int sleepTime = 1000)
        {
            Retry r = new Retry(action, count);
            r.Count = count;
            r.SleepTime = sleepTime;
            r.Execute();
        }
    
    }

}
