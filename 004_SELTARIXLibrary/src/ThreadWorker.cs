/*
 * Splits a range of item indices across several threads and runs one callback per range. Execute
 * divides the range, optionally limited to one page, into near-equal slices. ExecuteSegmented
 * hands out fixed-size segments and starts a new one when a thread finishes, while ExecuteAuto
 * lowers the thread count so no slice is empty and then calls Execute. Every thread runs work,
 * which updates counters shared under asyncLock, and callbacks report progress through
 * ThreadInfo.StepDone. The calling thread polls, calling doEvents and doLog, until no thread is
 * alive, then rethrows collected exceptions or returns the combined result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace SELTARIX.Library
{
    public class ThreadInfo
    {
        public int ThreadIndex { get; set; }
        public int StartIndex { get; set; }
        public int EndIndex { get; set; }
        public object Tag { get; set; }
        public MultiThreadedWorker Worker { get; set; }
        public ThreadInfo(MultiThreadedWorker worker)
        {
            Worker = worker;
        }

        public ThreadInfo(ThreadInfo other)
        {
            ThreadIndex = other.ThreadIndex;
            StartIndex = other.StartIndex;
            EndIndex = other.EndIndex;
            Tag = other.Tag;
            Worker = other.Worker;
        }

        public void StepClear(int index)
        {
            Worker.StepClear(index);
        }
        /// <summary>
        /// Does nothing when the info has no Worker; otherwise counts one step and, for index 0 or
        /// more, records that index as done.
        /// </summary>
        public void StepDone(int index = -1)
        {
            if (Worker == null)
                return;

            Worker.StepDone(index);
        }
        public override string ToString()
        {
            return ThreadIndex.ToString() + ": " + StartIndex.ToString() + " - " + EndIndex.ToString();   
        }
    }
    public class WorkerInfo
    {
        public int ThreadCount { get; set; }
        public int Count { get; set; }
        public int MaxCount { get; set; }
        
    }
    public class MultiThreadedWorker
    {
        
        protected int threadCount {
            get;
            set;
        }
        protected List<Thread> threads = new List<Thread>();
        public List<Exception> Exceptions
        {
            get
            {
                return exceptions;
            }
        }
        /// <summary>
        /// Progress is logged each time the done count reaches a multiple of this value.
        /// </summary>
        protected int logCount = 500;
        /// <summary>
        /// Indices reported through StepDone; reporting one twice throws until StepClear removes
        /// it.
        /// </summary>
        protected List<int> doneIndices = new List<int>();
        protected List<Exception> exceptions = new List<Exception>();

        protected bool asyncResult;
        protected bool asyncStarted;
        protected int asyncCounter;
        protected int asyncThreads;
        /// <summary>
        /// Counts finished threads; ExecuteSegmented uses it to start one new segment per free
        /// thread.
        /// </summary>
        protected int freeThreads;
        protected object asyncLock;
        protected int? pageCount;
        protected int? pageIndex;

        public MultiThreadedWorker(int threadCount = 7,int logCount = 500,int? pageCount = null,int? pageIndex = null)
        {
            this.threadCount = threadCount;
            asyncCounter = 0;
            asyncResult = true;
            asyncLock = this;
            asyncThreads = 0;
            this.pageCount = pageCount;
            this.pageIndex = pageIndex;
            this.logCount = logCount;
        }

        public void StepDone(int index = -1)
        {
            lock (asyncLock)
            {
                asyncCounter++;
                if (index > -1)
                {
                    // This throws on the worker thread inside the callback, so work records it and
                    // that thread's result counts as false.
                    if (doneIndices.Contains(index))
                        throw new Exception("Index already done. Error in worker?");
                    doneIndices.Add(index);
                }
            }
        }

        public void StepClear(int index)
        {
            lock (asyncLock)
            {
                doneIndices.Remove(index);
            }
        }

        protected virtual void work(Func<ThreadInfo, bool> func, int startIndex, int endIndex,int threadIndex, object tag)
        {
            lock (asyncLock)
            {
                asyncThreads++;
                // Execute waits for this flag before polling, so the poll loop does not end before
                // any thread is running.
                asyncStarted = true;
            }
            var result = false;
            try
            {
                result = func(new ThreadInfo(this) { StartIndex = startIndex, EndIndex = endIndex, Tag = tag,ThreadIndex = threadIndex});
            }
            catch (Exception ex)
            {
                lock(exceptions)
                {
                    exceptions.Add(ex);
                }
            }
            lock (asyncLock)
            {
                // A false or failed callback sets the shared result to false for good; true never
                // resets it.
                if (!result)
                    asyncResult = result;

                asyncThreads--;
                freeThreads++;
            }
        }

        public bool Execute(Func<ThreadInfo, bool> doFunc, Func<object> doEvents, Func<WorkerInfo, bool> doLog, int count, object tag = null)
        {
            if (count == 0) return true;
            int index = 0;
            int actualMaxCount = count;
            if (pageCount != null)
            {
                // Paging splits count into pageCount equal parts and keeps the part at pageIndex:
                // count 100, pageCount 3, pageIndex 1 gives indices 33 to 66. The last page also
                // takes the remainder (66 to 100).
                int pagecount = count / pageCount.Value;
                index = pagecount * pageIndex.Value;
                actualMaxCount = pageIndex.Value == pageCount.Value - 1 ? count : Math.Min(count, index + pagecount);   
            }
            // Slice size per thread: count 100 with 7 threads gives td 14, so six threads take
            // 0-14 up to 70-84 and the last takes 84-100. With fewer items than threads td is 0,
            // and only the last thread runs, over the whole range.
            int td = (actualMaxCount - index) / threadCount;

            if (td > 0)
            {

                for (int i = 0; i < threadCount-1; i++)
                {
                    int threadStartIndex = index;
                    int threadEndIndex = Math.Min(index + td, actualMaxCount) ;
                    // threads is never cleared, so thread indices keep counting across calls on
                    // one instance.
                    var threadIndex = threads.Count;
                    Thread thread = new Thread(delegate () {
                        work(doFunc, threadStartIndex, threadEndIndex,threadIndex, tag);
                    });
                    index += td;
                    threads.Add(thread);
                    thread.Start();
                }
            }
            int lastThreadIndex = threads.Count;
            //last thread gets all overlapping ones.
            {
                Thread thread = new Thread(delegate () {
                    work(doFunc, index, actualMaxCount,lastThreadIndex, tag);
                });
                threads.Add(thread);
                thread.Start();
            }
            while (!asyncStarted)
            {
                doEvents();
            }
            var lastLoggedCount = 0;
            var done = false;
            int? lastPercentage = null;
            while (!done)
            {
                lock (asyncLock)
                {
                    done = true;
                    foreach (Thread thread in threads)
                    {
                        if (thread.IsAlive) done = false;
                    }
                    // Percentage of the range done; the first poll always logs because
                    // lastPercentage starts null.
                    var percentage = (int)(100.0 / actualMaxCount * asyncCounter);
                    // && binds tighter than ||, so a log is written when the count reaches a new
                    // multiple of logCount or when the whole percentage changes.
                    if (asyncCounter % logCount == 0 && asyncCounter != lastLoggedCount || percentage != lastPercentage)
                    {
                        doLog(new WorkerInfo() { Count = asyncCounter, ThreadCount = threadCount, MaxCount = actualMaxCount});
                        lastLoggedCount = asyncCounter;
                        lastPercentage = percentage;
                    }
                }
                for (var i = 0; i < 20; i++)
                    doEvents();
            }
            // One exception is rethrown as it is; several are wrapped in an AggregateException.
            if (exceptions.Count == 1)
            {
                throw exceptions.First();
            }
            else if(exceptions.Count > 1)
            {
                throw new AggregateException(exceptions);
            }
            return asyncResult;
        }

        public bool ExecuteSegmented(Func<ThreadInfo, bool> doFunc, Func<object> doEvents, Func<WorkerInfo, bool> doLog, int count,int segmentCount , object tag = null)
        {
            if (count == 0) return true;
            int indexCounter = 0;
            // Starts at most threadCount segments: count 10 with segment size 3 gives 0-3, 3-6,
            // 6-9 and 9-10, and the loop breaks once indexCounter, now 12, passes count.
            for (int i = 0; i < threadCount; i++)
            {
                int threadStartIndex = indexCounter;
                int threadEndIndex = Math.Min(indexCounter + segmentCount, count) ;
                var threadIndex = threads.Count;
                Thread thread = new Thread(delegate () {
                    work(doFunc, threadStartIndex, threadEndIndex, threadIndex, tag);
                });
                indexCounter += segmentCount;
                threads.Add(thread);
                thread.Start();
                if (indexCounter > count)
                    break;
            }
            var lastLoggedCount = 0;
            var done = false;
            int? lastPercentage = null;
            while (!done)
            {
                lock (asyncLock)
                {
                    // Finished only when every segment has been handed out and no thread is alive.
                    done = indexCounter >= count;
                    foreach (Thread thread in threads)
                    {
                        if (thread.IsAlive) done = false;
                    }
                    var percentage = (int)(100.0 / count * asyncCounter);
                    if (asyncCounter % logCount == 0 && asyncCounter != lastLoggedCount || percentage != lastPercentage)
                    {
                        doLog(new WorkerInfo() { Count = asyncCounter, ThreadCount = threadCount, MaxCount = count });
                        lastLoggedCount = asyncCounter;
                        lastPercentage = percentage;
                    }
                    // At most one new segment starts per poll, even when several threads finished
                    // since the last poll.
                    if(indexCounter < count && freeThreads > 0)
                    {
                        int threadStartIndex = indexCounter;
                        int threadEndIndex = Math.Min(indexCounter + segmentCount, count);
                        var threadIndex = threads.Count;

                        Thread thread = new Thread(delegate () {
                            work(doFunc, threadStartIndex, threadEndIndex, threadIndex, tag);
                        });
                        indexCounter += segmentCount;
                        threads.Add(thread);
                        thread.Start();
                        freeThreads--; //more efficiant than iterate threads all the time - we are in lock
                        done = false;
                    }
                }
                for (var i = 0; i < 20; i++)
                    doEvents();
            }
            // Unlike Execute, only the first exception is thrown.
            foreach (var ex in exceptions)
            {
                throw ex;
            }
            return asyncResult;
        }

        public bool ExecuteAuto(int maxThreadCount,Func<ThreadInfo, bool> doFunc, Func<object> doEvents, Func<WorkerInfo, bool> doLog, int count, object tag = null)
        {
            int index = 0;
            int actualMaxCount = count;
            // This paged range only decides the thread count; Execute works out its own range from
            // count.
            if (pageCount != null)
            {
                int pagecount = count / pageCount.Value;
                index = pagecount * pageIndex.Value;
                actualMaxCount = Math.Min(count, index + pagecount);
            }
            // td is the share per thread at maxThreadCount and is recomputed while it is below 1.
            int td = (actualMaxCount - index) / maxThreadCount;
            threadCount = maxThreadCount;
            // Drops one thread at a time until each gets at least one item: count 3 with
            // maxThreadCount 7 ends at threadCount 3 and td 1. The changed threadCount stays on
            // the instance for later calls.
            while(td < 1 && threadCount > 1)
            {
                threadCount--;
                td = (actualMaxCount - index) / threadCount;
            }
            return Execute(doFunc, doEvents, doLog, count, tag);
        }
    }
}
