/*
 * Sets a label's text to the string returned by Library.Measures.MeasureMmStr.
 */
using System.Windows.Forms;

namespace SELTARIX.Components.Extensions {
	public static class LabelExtensions {
		public static void SetCmExtension(this Label label) {
			label.Text = Library.Measures.MeasureMmStr();
		}

	}
}
