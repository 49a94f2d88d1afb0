using System;
using System.Xml.XPath;
using System.Linq;

namespace SELTARIX.Library
{
    using System;
   	using System.Threading;

    public class Signal
    {
        /// <summary>
        /// Volatile so a flag written by one thread is seen by the polling loop in WaitFor on
        /// another thread.
        /// </summary>
        protected volatile bool isSet = false;

        public bool IsSet
        {
            get { return isSet; }
            set { isSet = value; }
        }

        public void Set()
		{
			isSet = true;
		}
		
		public void Clear()
		{
			isSet = false;
		}
		
		public static void WaitFor(TimeSpan timeout,params Signal[] signals)
		{
			// The loop always sleeps at least once, so even a zero timeout with all signals
			// already set blocks for about 100 ms; signals are polled, not awaited.
			var targetTime = DateTime.Now + timeout;
			do
			{
				Thread.Sleep(100);
			}
			while (signals.Any(m=>!m.isSet) && targetTime > DateTime.Now);
			// A timeout is raised only when a signal is still unset after the last poll, so set
			// signals reached right at the deadline still return normally.
			if (signals.Any(m=>!m.isSet)) {
        throw new TimeoutException();
      }
		}
    }
}
