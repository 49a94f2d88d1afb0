/*
 * Runs a job split into numbered pages on parallel threads. The size-based Execute overload picks
 * a page size. The core Execute queues page indexes, starts a new thread per page and polls on the
 * calling thread, calling doEvents between rounds. Each thread runs its page through work, which
 * builds a ThreadPageInfo and classifies failures: timeout-like errors re-queue the page while the
 * allowed thread count drops, other errors are retried up to retryCount times, and any recorded
 * error ends the run and is rethrown wrapped. An optional IKeyStore marks finished pages so a
 * later run sees Done, and it is deleted after a fully successful run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELTARIX.Library.Extensions;

namespace SELTARIX.Library
{
    /// <summary>
    /// Per-page context given to the page callback. Done is true when the key store marked this
    /// page as finished in an earlier run.
    /// </summary>
    public class ThreadPageInfo
    {
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public bool Done { get; set; }
        public object Tag { get; set; }

        public Signal AbortSignal { get; set; }
        public PagedMultiThreadedWorker Worker { get; set; }

        public ThreadPageInfo(PagedMultiThreadedWorker worker)
        {
            this.Worker = worker;
        }

        /// <summary>
        /// Copies only the index, size, tag and worker; Done and AbortSignal stay false and null.
        /// </summary>
        public ThreadPageInfo(ThreadPageInfo other)
        {
            this.PageIndex = other.PageIndex;
            this.PageSize = other.PageSize;
            this.Tag = other.Tag;
            this.Worker = other.Worker;
        }

        /// <summary>
        /// Example: page 3 with size 16 prints "3/16".
        /// </summary>
        public override string ToString()
        {
            return this.PageIndex.ToString() + "/" + this.PageSize.ToString();
        }
    }

    public class PagedMultiThreadedWorker
    {
        /// <summary>
        /// Optional; when it is null, pages are never marked done and nothing is deleted.
        /// </summary>
        protected IKeyStore keyStore;

        public int ThreadCount { get; set; }
        public List<Exception> Exceptions
        {
            get { return exceptions; }
        }

        /// <summary>
        /// The list is counted once and then re-enumerated by Skip/Take for every page, so a lazy
        /// sequence is evaluated again per page. The action counts as successful unless it throws,
        /// and it uses retryCount 5. The bool result is discarded, so failures reach the caller
        /// only as exceptions. Example: 23 items, ThreadCount 7 and sizes 5 to 50 end at size 5,
        /// giving pages 0 to 4; the last page takes items 20 to 22.
        /// </summary>
        public void Execute<T>(IEnumerable<T> list, Action<ThreadPageInfo, IEnumerable<T>> action, int minPageSize = 5, int maxPageSize=50)
        {
            int count = list.Count();
            this.Execute(
                (Int32 totalPages, Int32 pageSize) => { },
                (ThreadPageInfo m) =>
                {
                    var sublist = list.Skip(m.PageIndex * m.PageSize).Take(m.PageSize);
                    var tp = new ThreadPageInfo(this) { PageIndex = m.PageIndex, PageSize = m.PageSize };
                    action(tp, sublist);

                    return true;
                },
                () => { return true; },
                count,
                minPageSize,
                maxPageSize,
                new Signal(),
                null,
                5);
        }


        /// <summary>
        /// The key store entry is named after both index and size, for example "page3_16", so a
        /// rerun with another page size sees no page as done. A failure that is not rethrown sets
        /// the abort signal and is recorded, which ends the polling loop, and the method returns
        /// false.
        /// </summary>
        protected virtual bool work(Func<ThreadPageInfo, bool> func, int pageIndex, int pageSize, Signal abortSignal, object tag, IKeyStore keyStore)
        {
            bool success = false;

            try
            {
                string key = string.Format("page{0}_{1}", pageIndex, pageSize);
                var info = new ThreadPageInfo(this) { PageIndex = pageIndex, AbortSignal = abortSignal, PageSize = pageSize, Tag = tag, Done = keyStore != null ? Convert.ToBoolean(keyStore.GetValue(key, false)) : false };

                success = func(info);

                if (keyStore != null && success)
                {
                    keyStore.SetValue(key, true);
                }
            }
            catch (Exception e)
            {
                // Out-of-memory and retry-limit errors (the latter matched by type name) go to the
                // thread's re-queue branch.
                if (e is OutOfMemoryException || e.GetType().Name == "RetryLimitExceededException")
                {
                    throw e;
                }
                else if (e.InnerException is OutOfMemoryException || e.GetType().Name == "RetryLimitExceededException")
                {
                    throw e.InnerException;
                }
                else if (e.Message.Contains("Timeout") || (e.InnerException != null && e.InnerException.Message.Contains("Timeout")))
                {
                    throw new Exceptions.TimeoutException("Timeout", e);
                }
                else if (e.GetAllMessages(false).ToLower().Contains("optimistic concurrency"))
                {
                    throw e;
                }

                if (abortSignal != null)
                    abortSignal.Set();
                lock (exceptions)
                {
                    exceptions.Add(e);
                }
                success = false;
            }
            return success;
        }


        /// <summary>
        /// Shared by all runs and threads of this instance; every write happens under a lock on the
        /// list itself.
        /// </summary>
        protected List<Exception> exceptions = new List<Exception>();


        /// <summary>
        /// Count of threads now running; it changes under threadLock and is volatile so the polling
        /// loop reads current values.
        /// </summary>
        protected volatile int currentThreads;

        public PagedMultiThreadedWorker(int threadCount = 7, IKeyStore keyStore = null)
        {
            this.ThreadCount = threadCount;
            this.keyStore = keyStore;
        }

        /// <summary>
        /// Returns false only when a page callback returned false without throwing. The loop never
        /// sleeps, so doEvents sets the polling pace.
        /// </summary>
        public bool Execute(Func<ThreadPageInfo, bool> doFunc, Func<object> doEvents, int totalPages, int pageSize, Signal abortSignal, object tag = null, int retryCount = 0, int? minThreadCount=null)
        {
            if (totalPages == 0)
                return true;
            Queue<int> queue = new Queue<int>();
            for (int pageIndex = 0; pageIndex < totalPages; pageIndex++)
            {
                queue.Enqueue(pageIndex);
            }

            Queue<int> failedPages = new Queue<int>();
            Queue<int> retryPages = new Queue<int>();
            Dictionary<int, int> retriedPages = new Dictionary<int, int>();

            bool result = true;

            lock (exceptions)
                exceptions.Clear();

            // This local is lowered after re-queueable failures; the thread lambdas capture the
            // variable itself, so they see the lowered value.
            int threadCount = this.ThreadCount;

            object threadLock = new object();


            // The loop ends as soon as any exception is recorded, without waiting for threads
            // still running.
            while ((queue.Count > 0 || this.currentThreads > 0) && this.exceptions.Count == 0)
            {

                if (queue.Count > 0)
                {
                    // Wenn genug Threads frei sind und noch Aufgaben in der Queue.
                    if (this.currentThreads < Math.Max(minThreadCount ?? threadCount, 1) && this.exceptions.Count < 1)
                    {
                        // Threads start only after the running count drops below
                        // max(minThreadCount ?? threadCount, 1), and then fill up to threadCount.
                        // Example: threadCount 7 and minThreadCount 3: nothing starts while 3 to 6
                        // threads run, and once 2 remain, five more start.
                        while (queue.Count > 0 && this.currentThreads < threadCount && this.exceptions.Count < 1)
                        {

                            lock (threadLock)
                                this.currentThreads++;
                            // pageIndex is declared inside the loop, so each thread captures its
                            // own page number.
                            int pageIndex = queue.Dequeue();

                            //Neuen Thread starten, der die Aufgabe ausführt.
                            System.Diagnostics.Trace.WriteLine(string.Format("Start Thread {0} from {1} for page {2} - remaining: {3} / pageSize: {4}", this.currentThreads, threadCount, pageIndex, queue.Count, pageSize));

                            var t = new System.Threading.Thread((o) =>
                            {
                                try
                                {
                                    if (!this.work(doFunc, pageIndex, pageSize, abortSignal, tag, this.keyStore))
                                    {
                                        // This is only ever set to false, so concurrent writes
                                        // from several threads agree.
                                        result = false;
                                    }
                                    
                                }
                                catch (Exception e)
                                {
                                    if (e is AccessViolationException)
                                    {
                                        lock (exceptions)
                                        {
                                            exceptions.Add(e);
                                        }
                                    }
                                    else if (e is Exceptions.TimeoutException || e is OutOfMemoryException || e.GetType().Name == "RetryLimitExceededException" || e is Exceptions.HighCPUException)
                                    {
                                        lock (failedPages)
                                        {
                                            // With one thread left there is nothing more to lower,
                                            // so the error is recorded and ends the run instead of
                                            // being re-queued.
                                            if (threadCount == 1)
                                            {
                                                lock (exceptions)
                                                {
                                                    exceptions.Add(e);
                                                }
                                            }
                                            else
                                            {
                                                failedPages.Enqueue(pageIndex);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Other errors are retried here. With retryCount 0, or
                                        // once a page has used its retries, the error is recorded
                                        // and ends the run.
                                        if (retryCount > 0)
                                        {
                                            // retriedPages is read here under the lock; each
                                            // page may be retried up to retryCount times before
                                            // its error is recorded.
                                            lock (retryPages)
                                            if (!retriedPages.ContainsKey(pageIndex) || retriedPages[pageIndex] < retryCount)
                                            {
                                                lock (retryPages)
                                                {
                                                    if (!retriedPages.ContainsKey(pageIndex))
                                                    {
                                                        retriedPages[pageIndex] = 0;
                                                    }
                                                    retriedPages[pageIndex] = retriedPages[pageIndex] + 1;
                                                    retryPages.Enqueue(pageIndex);
                                                }
                                            }
                                            else
                                            {
                                                lock (exceptions)
                                                {
                                                    exceptions.Add(e);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            lock (exceptions)
                                            {
                                                exceptions.Add(e);
                                            }
                                        }
                                    }
                                }

                                // Runs after every outcome, since every exception is caught above.
                                lock (threadLock)
                                    this.currentThreads--;

                            }
                            );
                            t.Start();
                        }
                    }
                }

                // The return value is ignored; each round makes 20 calls.
                for (int dummy = 0; dummy < 20; dummy++)
                {
                    doEvents();
                }

                lock (failedPages)
                {
                    if (failedPages.Count > 0)
                    {
                        // Lowered once per polling round that found failures, however many pages
                        // failed, and never below 1. Example: three timed-out pages in one round
                        // take 7 threads to 6.
                        if (threadCount > 1)
                            threadCount -= 1;
                        foreach (var m in failedPages)
                        {
                            queue.Enqueue(m);
                            System.Diagnostics.Trace.WriteLine(string.Format("Failed Page {0} - new threadcount: {1}", m, threadCount));
                        }
                        failedPages.Clear();
                    }
                }

                if (retryCount > 0)
                {
                    lock (retryPages)
                    {
                        if (retryPages.Count > 0)
                        {
                            foreach (var m in retryPages)
                            {
                                queue.Enqueue(m);
                                System.Diagnostics.Trace.WriteLine(string.Format("Retry Page {0} - new threadcount: {1}", m, threadCount));
                            }
                            retryPages.Clear();
                        }
                    }
                }
            }

            // Only the first recorded exception is thrown, wrapped; the rest remain readable
            // through Exceptions.
            lock (exceptions)
            {
                foreach (var e in exceptions.ToList())
                    throw new Exception("Error in PagedMultiThreadedWorker", e);
            }

            // Deleting the store after success means saved Done flags survive only runs that
            // returned false or threw.
            if (result && keyStore != null)
            {
                this.keyStore.Delete();
            }

            return result;
        }

        /// <summary>
        /// Starts from maxPageSize and shrinks the size by one while that gives fewer pages than
        /// ThreadCount and the size is above minPageSize. Example: 100 items, ThreadCount 7, sizes
        /// 5 to 50 give size 16 and 7 pages, because size 17 gives only 6. With count 0 the size
        /// shrinks to minPageSize, totalPages stays 0, and the core Execute returns true at once.
        /// </summary>
        public bool Execute(Action<int, int> init, Func<ThreadPageInfo, bool> doFunc, Func<object> doEvents, int count, int minPageSize, int maxPageSize, Signal abortSignal, object tag = null, int retryCount = 0, int? minThreadCount = null)
        {
            int pageSize = maxPageSize;
            int totalPages = (int)Math.Ceiling((double)count / (double)pageSize);

            while (totalPages < this.ThreadCount && pageSize > minPageSize)
            {
                pageSize = pageSize - 1;
                totalPages = (int)Math.Ceiling((double)count / (double)pageSize);
            }
            init(totalPages, pageSize);

            return this.Execute(doFunc, doEvents, totalPages, pageSize, abortSignal, tag, retryCount, minThreadCount);
        }
    }
}
