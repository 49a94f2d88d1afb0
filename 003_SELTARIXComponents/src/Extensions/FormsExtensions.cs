/*
 * Resizes a form around an InputTable, and centers a form in its screen's working area.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using SELTARIX.Library.Logging;
using SELTARIX.Components.Components;

namespace SELTARIX.Components.Extensions {
	public static class FormsExtensions {
		public static void FitToInputTable(this Form form, InputTable table, bool fitWidth = true, bool fitHeight = true, int? maxHeight = null, int? maxWidth = null, int? minHeight = null, int? minWidth = null, int marginHeight = 0, bool ignoreIsVisible = true) {
			table.BeginLoading();
			table.Relayout(ignoreIsVisible);
			Rectangle nb = table.BoundingBox;

			// ndiff is how far the table's content bounds exceed its size: bounds of 400x300 on a
			// 380x320 table give (20, -20). Only the form is clamped, and marginHeight is added
			// only to the form.
			Size ndiff = (nb.Size - table.Size);
			if (fitWidth) {
				table.Width += ndiff.Width;
				form.Width += ndiff.Width;

				if (minWidth != null && form.Width < minWidth) {
					form.Width = (int)minWidth;
				}

				if (maxWidth != null && form.Width > maxWidth) {
					form.Width = (int)maxWidth;
				}
			}

			if (fitHeight) {
				table.Height += ndiff.Height;
				form.Height += ndiff.Height + marginHeight;

				if (minHeight != null && form.Height < minHeight) {
					form.Height = (int)minHeight;
				}

				if (maxHeight != null && form.Height > maxHeight) {
					form.Height = (int)maxHeight;
				}
			}

			table.Relayout(false);
			table.EndLoading(true);
		}

		public static void FitToInputTable(this Form form, InputTable table, Size offset) {
			// Unlike the first overload, this does not relayout or clamp, and offset is added to
			// the growth of both table and form.
			Rectangle nb = table.BoundingBox;
			Size ndiff = (nb.Size - table.Size + offset);
			table.Width += ndiff.Width;
			form.Width += ndiff.Width;

			table.Height += ndiff.Height;
			form.Height += ndiff.Height;
		}

		public static void CenterToScreen(this Form form) {
			// Math.Max keeps the top-left corner inside the working area when the form is larger
			// than it.
			Rectangle workingArea = Screen.FromControl(form).WorkingArea;
			form.Location = new Point() {
				X = Math.Max(workingArea.X, workingArea.X + (workingArea.Width - form.Width) / 2),
				Y = Math.Max(workingArea.Y, workingArea.Y + (workingArea.Height - form.Height) / 2)
			};
		}
	}
}
