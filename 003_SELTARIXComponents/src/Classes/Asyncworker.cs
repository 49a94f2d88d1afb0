/*
 * Runs work on thread-pool threads and hands the result back to the UI thread of a target control.
 * Execute packs the work and callback into an object array for the pool. entryQueryable unpacks
 * it, runs the work, and posts the callback through BeginInvoke on the control. Results are
 * dropped when the control is null or disposed. invokeEvents lets callers raise handlers on
 * whichever thread owns each handler's target.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

namespace SELTARIX.Components.Classes
{
    public class AsyncWorker
    {
        protected Control targetControl;

        /// <summary>
        /// Null counts as disposed, so callers skip controls that are gone or being torn down.
        /// </summary>
        public static bool hasBeenDisposed(Control myControl)
        {
            if (myControl == null)
                return true;
            if (myControl.IsDisposed)
                return true;
            if (myControl.Disposing)
                return true;
            return false;
        }
        

        protected void invokeEvents(Delegate[] delegates, object args)
        {
            foreach (Delegate d in delegates)
                invokeEvent(d, args);
        }

        protected void invokeEvent(Delegate d, object args)
        {
            // A handler whose target is a disposed control is skipped. One that needs marshalling
            // runs synchronously on its target's thread, and others run directly. Each handler
            // gets this worker as sender plus args, so it must take two parameters.
            ISynchronizeInvoke eobj = d.Target as ISynchronizeInvoke;
            if (eobj is Control && hasBeenDisposed(eobj as Control))
                return;
            if (eobj != null && eobj.InvokeRequired == true)
                eobj.Invoke(d, new Object[] { this, args });
            else
                d.DynamicInvoke(new Object[] { this, args });

        }

    

        public AsyncWorker(Control targetControl)
        {
            this.targetControl = targetControl;
        }
        protected List<string> pending = new List<string>();

        /// <summary>
        /// A false return from QueueUserWorkItem becomes an exception. The array order must match
        /// what entryQueryable reads back.
        /// </summary>
        public void Execute<T>(Func<T> doFunc, Action<T, Exception> readyFunc)
        {
            // Queue the task.
            if (!ThreadPool.QueueUserWorkItem(new WaitCallback(entryQueryable<T>), new object[] { doFunc, readyFunc }))
                throw new Exception("Could not start asynchronous worker.");
        }
        public void entryQueryable<T>(object state)
        {
            object[] args = state as object[];
            Func<T> doFunc = args[0] as Func<T>;
            Action<T, Exception> readyFunc = args[1] as Action<T, Exception>;
            try
            {
                T result = doFunc.Invoke();
                // Checked before posting, since a disposed control cannot run the callback. The
                // result is then silently discarded.
                if (hasBeenDisposed(targetControl) == true)
                    return;
                Action done = new Action(() =>
                {
                    readyFunc.Invoke(result, null);
                });
                targetControl.BeginInvoke(done);
            }
            catch (Exception err)
            {
                if (hasBeenDisposed(targetControl) == true)
                    return;
                // On failure the callback receives default(T) with the exception, and then the
                // exception is rethrown on the UI thread.
                Action done = new Action(() =>
                {
                    readyFunc.Invoke(default(T), err);
                    throw err;
                });
                targetControl.BeginInvoke(done);
            }
        }
    }
}
