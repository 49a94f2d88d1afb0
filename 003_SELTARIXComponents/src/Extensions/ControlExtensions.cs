/*
 * Extension helpers for Windows Forms controls. Focus queries go through focused, which maps the
 * user32 focus handle to a control and otherwise walks ActiveControl chains. Async runs a function
 * on a new thread and returns its result or error through control.Invoke. Do passes each array
 * item to a ControlDeferred while a FormToast shows combined progress, then resolves the deferred
 * with the items that succeeded.
 */
using SELTARIX.Library.Classes;
using SELTARIX.Library.Logging;
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using SELTARIX.Components.Forms;

namespace SELTARIX.Components.Extensions {
	public static class ControlExtensions {
		private static ContextLog log = new ContextLog(typeof(ControlExtensions));

		[DllImport("user32.dll")]
		private static extern IntPtr GetFocus();

		// Without user32 (Mono on Linux) the innermost ActiveControl of the control's form holds the focus.
		private static Control focused(Control control) {
			try { return Control.FromChildHandle(GetFocus()); }
			catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException) {
				Control c = control.FindForm() ?? control;
				while (c is ContainerControl && (c as ContainerControl).ActiveControl != null) c = (c as ContainerControl).ActiveControl;
				return c.ContainsFocus ? c : null;
			}
		}

		public static Form GetParentForm(this Control control) {
			// Climbs Parent links until the next parent is a Form, so a control with no Form above
			// it yields null.
			while (control.Parent != null && !(control.Parent is Form)) {
				control = control.Parent;
			}

			return control.Parent as Form;
		}

		public static bool HasBeenDisposed(this Control myControl) {
			if (myControl == null) {
				return true;
			}

			if (myControl.IsDisposed) {
				return true;
			}

			if (myControl.Disposing) {
				return true;
			}

			return false;
		}

		public static void FocusNextControl(this Control control) {
			Form form = control.GetParentForm();
			if (form == null) {
				return;
			}

			// Moves forward in tab order among tab-stop controls, entering containers and wrapping
			// at the end; if focus lands on a Button, that button is clicked.
			form.SelectNextControl(control, true, true, true, true);

			if (form.ActiveControl is Button) {
				(form.ActiveControl as Button).PerformClick();
			}
		}

		public static bool IsFocusedOrChild(this Control control) {
			Control parent = focused(control);
			// Walks from the focused control up its Parent chain, so the result is true when the
			// control or any descendant has focus, and false when nothing is focused.
			while (parent != null) {
				if (parent == control) {
					return true;
				}

				parent = parent.Parent;
			}

			return false;
		}

		public static Control GetFocusedControl(this Control control) {
			return focused(control);
		}

		public static void CenterOnParent(this Control control) {
			// Needs a parent and uses integer halves: a 100x50 control in a 300x200 parent is
			// placed at (100, 75).
			control.Location = new Point(
				(control.Parent.Width / 2) - (control.Width / 2),
				(control.Parent.Height / 2) - (control.Height / 2)
			);
		}

		public static void Async<T>(this Control control, Func<T> func, Action<T> resultFunc, Action<Exception> errorFunc = null) {
			new Thread(() => {
				T result = default(T);
				Exception exception = null;
				Action action;

				try {
					result = func.Invoke();
				} catch (Exception e) {
					log.Error("Fehler", e);
					exception = e;
				}

				action = () => {
					if (exception != null) {
						if (errorFunc != null) {
							errorFunc.Invoke(exception);
						} else {
							throw exception;
						}

						return;
					}

					resultFunc.Invoke(result);
				};

				// Invoke runs action on the thread owning the control's handle and blocks the
				// worker until it returns, so resultFunc and errorFunc run on the UI thread;
				// without errorFunc the error is thrown there.
				control.Invoke(action);
			}).Start();
		}

		public class ControlDeferred<T, R> : Deferred<T, R> where R : class where T : class {
			protected Action<Action> onMainThreadFunc;

			public void OnMainThread(Action d) {
				if (onMainThreadFunc == null) {
					throw new ArgumentNullException("onMainThreadFunc");
				}

				onMainThreadFunc.Invoke(d);
			}

			public void OnMainThreadFunc(Action<Action> onMainThreadFunc) {
				this.onMainThreadFunc = onMainThreadFunc;
			}
		}

		public static void Do<T>(this Control control, object[] data, string status, string glyph, Action<ControlDeferred<T, T[]>> func, TimeSpan? maxSpeed = null, bool marquee = false) where T : class {
			ControlDeferred<T, T[]> deferred = new ControlDeferred<T, T[]>();
			func.Invoke(deferred);
			deferred.OnMainThreadFunc((Action action) => {

			});
			
			System.Collections.Generic.List<T> done = new System.Collections.Generic.List<T>();
			CombinedProgress progress = new CombinedProgress();
			// The combined "iterate" step is used only for more than one item; with four items it
			// reports 25, 50, 75 and 100 after each item.
			if (data.Length > 1) {
				progress.BeginProgress("iterate");
			}

			using (FormToast toast = new FormToast(status ?? Locale.Texts._("Vorgang wird durchgeführt"), SELTARIX.Components.Classes.FontAwesome.fa.GetImage(glyph, 30, FontStyle.Regular, Color.FromArgb(231, 234, 236)), deferred.AbortSignal)) {
				if (marquee) {
					toast.Marquee = marquee;
				}

				toast.Execute(new Win32Window(control), (m) => {
					progress.Changed += delegate {
						m.SetProgress(progress.Percent);
					};

					progress.StatusChanged += delegate {
						m.SetStatus(progress.Info);
					};

					int i = 0;
					foreach (T d in data) {
						DateTime pstart = DateTime.Now;
						if (deferred.Perform(d, progress)) {
							done.Add(d);
						}

						TimeSpan ptaken = DateTime.Now - pstart;
						// maxSpeed sets a minimum time per item: an item done in 30 ms with
						// maxSpeed 100 ms is followed by a 70 ms sleep.
						if (maxSpeed != null && ptaken < maxSpeed) {
							ptaken = (TimeSpan)(maxSpeed - ptaken);
							Thread.Sleep(((int)ptaken.TotalMilliseconds));
						}

						i++;
						if (data.Length > 1) {
							progress.Progress("iterate", (100.0 / data.Length) * i);
						}
					}
				},
				() => {
					deferred.Resolve(done.ToArray(), deferred.Aborted);
				});
			}
		}

		public static void FitToText(this TextBox textBox, int width, int height, Action<int> fitToFunc) {
			Size textSize = TextRenderer.MeasureText(textBox.Text, textBox.Font, new Size(width, height), TextFormatFlags.WordBreak);
			// mindelta can be negative, so the box also shrinks: with height 20, a measured height
			// of 52 and a current height of 23, mindelta is 29, the box becomes 52 high and
			// fitToFunc receives 29.
			int mindelta = Math.Max(height, textSize.Height) - textBox.Height;
			textBox.Height += mindelta;
			fitToFunc(mindelta);
		}

		public static void FitToText(this Label label, int width, int height, Action<int> fitToFunc, int margin = 8) {
			Size textSize = TextRenderer.MeasureText(label.Text, label.Font, new Size(width, height), TextFormatFlags.WordBreak);
			int mindelta = Math.Max(height, textSize.Height + margin) - label.Height;
			label.Height += mindelta;
			fitToFunc(mindelta);
		}

	}
}
