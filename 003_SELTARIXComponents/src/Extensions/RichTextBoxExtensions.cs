/*
 * Writes lines into a RichTextBox by assigning SelectedText. That replaces the current selection,
 * so text lands at the caret and appends only when the caret is at the end.
 */
using System.Windows.Forms;
using System.Drawing;

namespace SELTARIX.Components.Extensions {
    public static class RichTextBoxExtensions {
        public static void AppendLine(this RichTextBox richTextBox, string text = "", Font font = null) {
            if (font != null) {
                richTextBox.SelectionFont = font;
            }

            richTextBox.SelectedText = text + System.Environment.NewLine;
        }

        public static void AppendLine(this RichTextBox richTextBox, string title, string value, Font titleFont = null, Font valueFont = null) {
            if (titleFont != null) {
                richTextBox.SelectionFont = titleFont;
            }

            // Title and value are separated by one space; each gets a font only when one is
            // passed, otherwise the current selection font applies.
            richTextBox.SelectedText = title + " ";

            if (valueFont != null) {
                richTextBox.SelectionFont = valueFont;
            }

            richTextBox.SelectedText = value + System.Environment.NewLine;
        }
	    }
}
