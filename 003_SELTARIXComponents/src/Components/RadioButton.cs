/*
 * A WinForms radio button that binds its Checked state to a plain or nullable bool through
 * UpdateVar, which clears the button, reads a value into it, or writes it out. An optional
 * nullable selector carries a separate null flag. When the selector reports null, the button is
 * unchecked. When the button becomes checked, the selector's flag is cleared. Each Checked change
 * raises Modified, and Enter moves focus to the next control.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using SELTARIX.Components.Args;
using SELTARIX.Components.Classes;
using static SELTARIX.Components.Classes.Types;
using SELTARIX.Components.Delegates;
using SELTARIX.Components.Extensions;
using SELTARIX.Components.Interfaces;

using SELTARIX.Library;

namespace SELTARIX.Components.Components {
	
	public class RadioButton : System.Windows.Forms.RadioButton, IModifyable, INullableInput {

		// Nullable State Selector (optional)

		public INullableSelector nullableSelector;

		public INullableSelector NullableSelector {
			get {
				return this.nullableSelector;
			}
			set {
				this.nullableSelector = value;
				if (this.nullableSelector != null) {

					this.nullableSelector.Modified += this.nullableSelector_Modified;
					// Passing the new selector as sender syncs the button at once, so a selector
					// that is already null unchecks it.
					this.nullableSelector_Modified(value, new SELTARIX.Components.Args.ModifiedArgs());

				}
			}
		}

		// Package IO Handling

		public bool UpdateVar(UpdateDirection dir, Func<bool> get, Action<bool> set, UpdateVarArgs args) {

			switch (dir) {
				case UpdateDirection.Clear: {
					this.Checked = false;
					break;
				}

				case UpdateDirection.Read: {
					this.Checked = get();
					break;
				}

				case UpdateDirection.Write: {
					set(this.Checked);
					break;
				}
			}

			return true;
		}

		public bool UpdateVar(UpdateDirection dir, Func<bool?> get, Action<bool?> set, UpdateVarArgs args) {
			switch (dir) {
				
				case UpdateDirection.Clear: {
					this.Checked = false;
					if (this.nullableSelector != null) {
						this.nullableSelector.IsNull = true;
					}
					break;
				}

				case UpdateDirection.Read: {
					bool? value = get();
					if (this.nullableSelector != null) {

						// For example, a null value sets IsNull true and unchecks the button,
						// while true clears IsNull and checks it.
						this.nullableSelector.IsNull = !value.HasValue;
						if (value.HasValue) {
							this.Checked = value.Value;
						}
						else {
							this.Checked = false;
						}

					}
					else {
						// With no selector, a null value cannot be shown, so it reads as
						// unchecked.
						this.Checked = value.HasValue ? value.Value : false;
					}
					break;
				}

				case UpdateDirection.Write: {
					// Null is written only when the selector flags it; otherwise the checked state
					// is written, even if false.
					if (this.nullableSelector != null && this.nullableSelector.IsNull) {
						set(null);
					}
					else {
						set(this.Checked);
					}
					break;
				}
			}

			return true;

		}

		// Handlers

		private void nullableSelector_Modified(object sender, ModifiedArgs args) {

			// Only the null case acts here, so a selector turned non-null leaves Checked
			// unchanged.
			if ((sender as INullableSelector).IsNull) {
				this.Checked = false;
			}

		}

		// Other

		protected override void OnKeyPress(KeyPressEventArgs e) {

			// Enter is marked handled and moves focus instead of being passed on as a key press.
			if (e.KeyChar == '\r') {
				e.Handled = true;
				this.FocusNextControl();
			}

			base.OnKeyPress(e);
		}

		protected override void OnCheckedChanged(EventArgs e) {
			base.OnCheckedChanged(e);
			this.OnModified();
		}

		protected virtual void OnModified() {

			// Checking the button implies a real value, so the null flag is cleared; unchecking
			// leaves the flag as it was.
			if (this.nullableSelector != null && this.Checked) {
				this.nullableSelector.IsNull = false;
			}

			if (this.Modified != null) {
				this.Modified(this, new ModifiedArgs());
			}
		}

		// Events

		public event ModifiedHandler Modified;

		#region Component Designer generated code

		private IContainer components = null;

		public RadioButton() {
			this.InitializeComponent();
		}
		
		protected override void Dispose(bool disposing) {
			if (disposing && (this.components != null)) {
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
		}

		public void TranslateComponents() {
		}

		#endregion

	}

}
