/*
 * Provides a small callback holder. Deferred carries an abort signal whose state Aborted reads.
 * Deferred<T, R> adds a work function set by Do, a success callback set by Done and a failure
 * callback set by Fail, and each setter returns the instance for chaining. Perform runs the work
 * function with the input and a CombinedProgress, while Resolve and Reject invoke the stored
 * callbacks.
 */
using System;



namespace SELTARIX.Library.Classes
{
    public class Deferred
    {
        public bool Aborted {get {return abortSignal.IsSet;}}

        public Signal AbortSignal { get { return abortSignal; } }

        public void Abort()
        {
            abortSignal.Set();
        }

        protected Signal abortSignal = new Signal();

        protected Action<Exception,object> fail;
    }

    public class Deferred<T> : Deferred<T, object> where T : class
    {
       
    }

   


    public class Deferred<T, R> : Deferred where T : class where R : class
    {
        public Deferred()
        {
        }

        /// <summary>
        /// Each setter replaces the previous callback, so only one of each is kept.
        /// </summary>
        public Deferred<T, R> Done(Action<R, bool> done)
        {
            this.done = done;
            return this;
        }

        public Deferred<T, R> Fail(Action<Exception, object> fail)
        {
            this.fail = fail;
            return this;
        }

        public Deferred<T, R> Do(Func<T, CombinedProgress, bool> doFunc)
        {
            this.doFunc = doFunc;
            return this;
        }

        public void Resolve(R data, bool aborted = false)
        {
            if (done != null)
            {
                done(data, aborted);
            }
        }

        /// <summary>
        /// Without a Fail callback the exception is thrown again; if e is also null, throw null
        /// raises NullReferenceException.
        /// </summary>
        public void Reject(object data, Exception e = null)
        {
            if (fail != null)
            {
                fail(e, data);
            }
            else
            {
                throw e;
            }
        }

        public bool Perform(T data, CombinedProgress progress)
        {
            if (doFunc == null)
            {
                throw new ArgumentNullException("doFunc");
            }
            return doFunc(data, progress);
        }

        protected Action<R, bool> done;
        protected Func<T, CombinedProgress, bool> doFunc;
    }
}
