/*
 * Runs several boolean functions at once, each on its own thread, and combines their results.
 * Execute starts the threads and pumps the caller's doEvents callback while it waits. Every thread
 * goes through work, which updates the result and the exception list that Execute reads. ForkInfo
 * is what a function receives so it can report steps through StepDone.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace SELTARIX.Library
{
    public class ForkInfo
    {
        public object Tag { get; set; }
        public ForkWorker Worker { get; set; }
        public ForkInfo(ForkWorker worker)
        {
            Worker = worker;
        }
        public void StepDone()
        {
            Worker.StepDone();
        }
    }

    public class ForkWorker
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
        protected List<Exception> exceptions = new List<Exception>();

        /// <summary>
        /// Starts true and is only ever set to false, so one failing function makes Execute return
        /// false.
        /// </summary>
        protected bool asyncResult;
        protected int asyncCounter;
        protected int asyncThreads;
        protected object asyncLock;

        public ForkWorker()
        {
            threadCount = threadCount;
            asyncCounter = 0;
            asyncResult = true;
            asyncLock = this;
            asyncThreads = 0;
        }

        public void StepDone()
        {
            lock(asyncLock)
            {
                asyncCounter++;
            }
        }

        /// <summary>
        /// An exception from func leaves result at false, so it counts as a failure; the exception
        /// is stored for Execute to rethrow.
        /// </summary>
        protected void work(Func<ForkInfo,bool> func)
        {
            lock (asyncLock)
            {
                asyncThreads++;
            }

            var result = false;
            try
            {
                result = func(new ForkInfo(this));
            }
            catch (Exception ex)
            {
                lock (exceptions)
                {
                    exceptions.Add(ex);
                }
            }
            lock (asyncLock)
            {
                if (!result)
                    asyncResult = result;

                asyncThreads--;
            }
        }

        public bool Execute(TimeSpan timeout,Func<object> doEvents,params Func<ForkInfo, bool>[] doFuncs)
        {
            Thread thr = null;
            foreach (var doFunc in doFuncs)
            {
                var threadFunc = doFunc;
                Thread thread = new Thread(delegate (object g) {
                    work(threadFunc);
                });
                threads.Add(thread);
                thread.Start();
                thr = thread;
            }
            // The deadline only covers the wait until the last started thread leaves the Unstarted
            // state; the wait for all threads below has no deadline.
            DateTime tout = DateTime.Now + timeout;
            while ((thr.ThreadState & ThreadState.Unstarted) != 0 && DateTime.Now < tout)
            {
                doEvents();
            }
            if (DateTime.Now > tout)
            {
                throw new Exception("Fork Timeout");
            }
            var done = false;
            // Loops until no thread is alive, calling doEvents twenty times between checks.
            while (!done)
            {
                lock (asyncLock)
                {
                    done = true;
                    foreach (Thread thread in threads)
                    {
                        if (thread.IsAlive) done = false;
                    }
                    
                }
                for (var i = 0; i < 20; i++)
                    doEvents();
            }
            // Only the first stored exception is thrown; the rest stay in Exceptions.
            foreach(var ex in exceptions)
            {
                throw ex;
            }
            return asyncResult;
        }
    }
}
