using System;
using System.Windows.Forms;

namespace SELTARIX.Components.Extensions {
	public static class TimerExtensions {
		/// <summary>
		/// Runs action once after timeout milliseconds. Each call adds another Tick handler, so
		/// reusing the same timer fires every earlier action as well.
		/// </summary>
		public static Timer SetTimeout(this Timer timer, Action action, int timeout) {
			timer.Interval = timeout;

			timer.Tick += (object sender, EventArgs args) => {
				timer.Stop();
				action();
			};

			timer.Start();

			return timer;
		}
	}
}
