/*
 * Runs queued actions on a background worker thread and hands each result back on the thread of
 * the item's control. QueueAction puts the newest item at the front, so waiting items run last-in
 * first-out, and starts a worker if none is alive. The worker takes items until the queue is empty
 * and then removes itself. AbortAll drops the waiting items of one context, and Working reports
 * whether a worker is still registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace SELTARIX.Components.Classes
{
	public class FinishedEventArgs
	{
		public object Tag { get; set; }
		public object Value { get; set; }
	}

	public class MultiThreadedQueueWorker
	{
		public List<Item> Items { get; internal set; }
		protected int maxThreadCount = 3;
		protected List<Thread> threads = new List<Thread>();

		public MultiThreadedQueueWorker()
		{
			Items = new List<Item>();
		}

		/// <summary>
		/// BeginInvoke posts the handler to the control's thread without waiting. When no invoke is
		/// needed, the handler runs directly on the calling thread.
		/// </summary>
		protected void onFinished(Item item, object value)
		{
			if (item.Control.InvokeRequired)
			{
				item.Control.BeginInvoke(item.Handler, new object[] { this, new FinishedEventArgs() { Tag = item.Tag, Value = value } });
			}
			else
				item.Handler(this, new FinishedEventArgs() { Tag = item.Tag, Value = value }    );
		}

		/// <summary>
		/// Starts at most one worker, and pumps messages until that worker is running before
		/// registering it.
		/// </summary>
		void ensureThreadsStarted()
		{
			lock (threads)
			{
				killDeadThreads();
				if (threads.Count > 0)
					return;
				Thread t = new Thread(processInThread);
				t.Start();
				while (!t.IsAlive)
				{
					Application.DoEvents();
				}
				threads.Add(t);
			}
		}

		void killDeadThreads()
		{
			foreach (var dead in threads.Where(m=>!m.IsAlive).ToList())
				threads.Remove(dead);
		}

		void processItemInThread( Item item)
		{
			try
			{
				// Exceptions from the action are traced and swallowed, so one failing item does
				// not stop the worker.
				var result = item.Action(item);
				if (!item.Aborted)
				{
					// A null tag or result is traced as empty text.
					System.Diagnostics.Trace.WriteLine("Item finished: " + item.Tag + " Result:" + result);
					onFinished(item, result);
				}
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Error downloading: " + ex.Message);
			}
		}

		void processInThread()
		{
			Item item = null;
			do
			{
				// The previous item runs outside the lock so that queueing is not blocked; the
				// loop ends once the queue is empty, and the worker leaves threads under the same
				// lock, so an item queued meanwhile starts a new one.
				if ((item != null) && (!item.Aborted))
					processItemInThread(item);
				lock ( Items )
				{
					item = Items.Count > 0 ? Items.First() : null;
					if (item != null)
						Items.Remove(item);
					else
						threads.Remove(Thread.CurrentThread);
				}
			} while (item != null);
		}

		void queueItem(object context, Item item, FinishedEventHandler handler, Control control, object tag )
		{
			System.Diagnostics.Trace.WriteLine("Queue Item " + tag);
			lock (Items)
			{
				// Both branches place the item at index 0.
				if (Items.Count == 0)
					Items.Add(item);
				else
					Items.Insert( 0, item);
				ensureThreadsStarted();
			}
		}

		public void QueueAction(object context, FinishedEventHandler handler, Control control, object tag, Func<Item,object> action )
		{
			queueItem(context, new Item() { Context = context, Control = control, Handler = handler, Action = action, Tag = tag }, handler, control, tag);
		}

		public void AbortAll(object context)
		{
			lock (Items)
			{
				// Only items still waiting in Items are marked and removed. An item a worker has
				// already taken is no longer in Items and is not marked here.
				foreach (Item i in Items.Where(m => m.Context == context).ToList())
				{
					i.Aborted = true;
					Items.Remove(i);
				}
			}
		}

		public bool Working
		{
			get
			{
				lock (Items)
				{
					killDeadThreads();
					return threads.Count > 0;
				}
			}
		}

		public class Item 
		{
			public object Context { get; set; }
			public FinishedEventHandler Handler { get; set; }
			public Control Control { get; set; }
			public object Tag { get; set; }
			public bool Aborted { get; set; }
			public Func<Item,object> Action { get; set; }
		}
	}
}
