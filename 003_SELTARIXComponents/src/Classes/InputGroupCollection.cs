/*
 * Observable list of input groups that can be looked up by Name and built and appended in one call
 * through Add.
 */
using System.Linq;
using System.Collections.ObjectModel;
using SELTARIX.Components.Classes.FontAwesome;
using System.Drawing;

namespace SELTARIX.Components.Classes
{
	public class InputGroupCollection : ObservableCollection<InputGroup>
	{
		public InputGroup this[string index]
		{
			get
			{
				// Returns null when no group has the name, and throws InvalidOperationException
				// when two groups share it.
				return this.SingleOrDefault(m => m.Name == index);
			}
		}
		public InputGroup Add(string name, string caption, string description, Image image = null, string glyph = null, bool collapsed = true)
		{
			InputGroup inputGroup = new InputGroup();
			inputGroup.Name = name;
			inputGroup.Caption = caption;
			inputGroup.Collapsed = collapsed;
			inputGroup.Description = description;
			inputGroup.Image = image;

			// A non-empty glyph overrides any image passed in.
			if (!string.IsNullOrEmpty(glyph))
				inputGroup.Image = fa.GetImage(glyph, Brushes.White);

			base.Add(inputGroup);
			return inputGroup;
		}
	}
}
