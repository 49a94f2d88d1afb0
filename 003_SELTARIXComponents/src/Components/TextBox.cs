namespace SELTARIX.Components.Components {
	using Args;
	using static Classes.Types;
	using Delegates;
	using Interfaces;
	using System;

	/// <summary>
	/// A text box that raises Modified and can be tied to a "no value" selector, like the other
	/// nullable inputs.
	/// </summary>
	public class TextBox : System.Windows.Forms.TextBox, IModifyable, INullableInput {
		public INullableSelector nullableSelector = null;

		public INullableSelector NullableSelector {
			get { return nullableSelector; }
			set {
				nullableSelector = value;
				if(nullableSelector != null) {
					nullableSelector.Modified += new ModifiedHandler(nullableSelector_Modified);
					nullableSelector_Modified(value, new ModifiedArgs());
				}
			}
		}

		private void nullableSelector_Modified(object sender, ModifiedArgs args) {
		}

		public bool UpdateVar(UpdateDirection dir, Func<string> get, Action<string> set, UpdateVarArgs args) {
			switch(dir) {
			case UpdateDirection.Clear:
				Text = "";
				if(nullableSelector != null) { nullableSelector.IsNull = true; }
				break;
			case UpdateDirection.Read:
				Text = get() ?? "";
				// Set after the text, because changing the text raises OnModified, which clears
				// IsNull.
				if(nullableSelector != null) { nullableSelector.IsNull = get() == null; }
				break;
			case UpdateDirection.Write:
				if(nullableSelector != null && nullableSelector.IsNull) {
					set(null);
				} else {
					set(Text);
				}
				break;
			}
			return true;
		}

		protected virtual void OnModified() {
			if(Modified != null) { Modified(this, new ModifiedArgs()); }
			// Typing counts as entering a value, so the "no value" toggle is switched off.
			if(nullableSelector != null) {
				nullableSelector.IsNull = false;
			}
		}

		protected override void OnTextChanged(EventArgs e) {
			base.OnTextChanged(e);
			OnModified();
		}

		public event ModifiedHandler Modified;
	}
}
