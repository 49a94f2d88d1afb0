using System;
using System.Windows.Forms;

namespace SELTARIX.Components.Extensions {
	public static class TimerExtensions {
		/// <summary>
		/// Runs action once after timeout milliseconds. The Tick handler removes itself, so
		/// reusing the same timer does not fire earlier actions again.
		/// </summary>
		public static Timer SetTimeout(this Timer timer, Action action, int timeout) {
			timer.Interval = timeout;

			EventHandler tick = null;
			tick = (object sender, EventArgs args) => {
				timer.Tick -= tick;
				timer.Stop();
				action();
			};
			timer.Tick += tick;

			timer.Start();

			return timer;
		}
	}
}
