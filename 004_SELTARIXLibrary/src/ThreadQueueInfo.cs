/*
 * Keeps a fixed set of threads fed from per-thread queues. Execute starts threadCount threads,
 * each running doFunc with its own ThreadQueueInfo. Enqueue adds an item to the shortest queue,
 * and WaitFinished polls until every queue is empty with no Current item, then sets the abort
 * signal and rethrows the first error. The worker never dequeues; doFunc takes items from
 * info.Queue, and the idle check depends on doFunc clearing Current. Execute must run before
 * Enqueue and WaitFinished.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELTARIX.Library
{
    public class ThreadQueueInfo
    {
        public object Tag { get; set; }
        public object Current { get; set; }
        public Queue<object> Queue { get; set; }
        public Signal AbortSignal { get; set; }
        public QueuedMultiThreadedWorker Worker { get; set; }

        public ThreadQueueInfo(QueuedMultiThreadedWorker worker)
        {
            this.Worker = worker;
            this.Queue = new Queue<object>();
        }
    }

    public class QueuedMultiThreadedWorker
    {
        protected Signal abortSignal;

        protected int threadCount { get; set; }

        public List<Exception> Exceptions
        {
            get { return exceptions; }
        }


        protected virtual void work(Func<ThreadQueueInfo, bool> func, ThreadQueueInfo info)
        {

            try
            {
                func(info);

            }
            catch (Exception e)
            {
                // Any error sets the shared signal, which also ends WaitFinished; the bool result
                // of func is ignored.
                this.abortSignal.Set();
                lock (exceptions)
                {
                    exceptions.Add(e);
                }
            }
        }


        protected List<Exception> exceptions = new List<Exception>();
        protected List<ThreadQueueInfo> threads = new List<ThreadQueueInfo>();

        public QueuedMultiThreadedWorker(int threadCount = 7)
        {
            this.threadCount = threadCount;
        }

        public void Execute(Func<ThreadQueueInfo, bool> doFunc, Signal abortSignal, object tag = null)
        {
            this.abortSignal = abortSignal;

            for (int i = 0; i < this.threadCount; i++)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("Start Thread {0}", i));

                ThreadQueueInfo info = new ThreadQueueInfo(this) { AbortSignal = abortSignal, Tag = tag };
                var t = new System.Threading.Thread((o) =>
                {
                    this.work(doFunc, info);
                });
                t.Start();

                this.threads.Add(info);

            }
        }

        public void WaitFinished(Func<object> doEvents)
        {
            while (!abortSignal.IsSet && exceptions.Count == 0)
            {
                doEvents();

                if (this.threads.All(m => m.Queue.Count == 0 && m.Current == null))
                    break;
            }
            abortSignal.Set();
            foreach (var e in exceptions.ToList())
                throw e;
        }

        public void Enqueue(object item)
        {
            ThreadQueueInfo i = this.threads.OrderBy(m => m.Queue.Count).First();
            // The shortest queue is picked without locking, and the item is added under a lock on
            // that Queue object.
            lock (i.Queue)
            {
                i.Queue.Enqueue(item);
            }
        }

    }
}
