/*
 * A combo box that moves a value between itself and a bound variable through getter and setter
 * delegates, in one of three directions: Clear, Read (variable into control) and Write (control
 * into variable). The enum, bool and month overloads build a list data source on first use and
 * then match the stored value against those items with Equals. An optional nullable selector
 * tracks whether the value is null, and on Write a set null flag wins over the current selection.
 * Selection changes raise Modified unless a BeginUpdate/EndUpdate nesting counter is above zero.
 */
namespace SELTARIX.Components.Components {
	using Args;
	using Classes;
	using static Classes.Types;
	using Delegates;
	using Extensions;
	using Interfaces;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Windows.Forms;

	public class ComboBox : System.Windows.Forms.ComboBox, IModifyable, INullableInput {
		/// <summary>
		/// Nesting depth of BeginUpdate calls; while it is above zero, selection changes raise no
		/// Modified event.
		/// </summary>
		protected int update = 0;
		public INullableSelector nullableSelector = null;

		public ComboBox() {
			InitializeComponent();
			TranslateComponents();
			DropDownStyle = ComboBoxStyle.DropDownList;
		}

		public INullableSelector NullableSelector {
			get { return nullableSelector; }
			set {
				nullableSelector = value;
				if(nullableSelector != null) {
					// Each assignment subscribes to the new selector, then runs the handler once
					// so the selector's current state is applied at once.
					nullableSelector.Modified += new ModifiedHandler(nullableSelector_Modified);
					nullableSelector_Modified(value, new ModifiedArgs());
				}
			}
		}

		public object SelectedEquals {
			get {
				return SelectedItem;
			}
			set {
				// Clearing first means a value with no equal item leaves nothing selected; the
				// loop does not break, so if several items are equal the last one is selected.
				SelectedIndex = -1;
				foreach(object item in this.Items) {
					if(item.Equals(value)) {
						SelectedItem = item;
					}
				}
			}
		}

		/// <summary>
		/// Returns the first item whose Equals accepts the value, or null when there is none.
		/// </summary>
		public object FindItem(object value) {
			foreach(object item in this.Items) {
				if(item.Equals(value)) {
					return item;
				}
			}
			return null;
		}

		public object AddItem(object value) {
			Items.Add(value);
			return value;
		}

		private void nullableSelector_Modified(object sender, ModifiedArgs args) {
		}

		protected override void OnPaint(PaintEventArgs pe) {
			base.OnPaint(pe);
		}

		protected override void OnKeyPress(KeyPressEventArgs e) {
			// Enter is marked handled and moves focus to the next control; the base handler still
			// runs, but with Handled already true.
			if(e.KeyChar == '\x0D') {
				e.Handled = true;
				this.FocusNextControl();
			}
			base.OnKeyPress(e);
		}

		protected void initEnumDataSource<T>() where T : struct {
			// An existing data source is kept, including one set by the caller, so repeated Read
			// and Write calls do not rebuild the list and lose the selection.
			if(DataSource != null) { return; }
			List<EnumItem<T>> list = new List<EnumItem<T>>();
			foreach(T value in Enum.GetValues(typeof(T))) {
				list.Add(new EnumItem<T>(value));
			}
			DataSource = list;
		}

		protected void initBoolDataSource() {
			if(DataSource != null) { return; }
			List<BoolItem> list = new List<BoolItem>();
			list.Add(new BoolItem(true));
			list.Add(new BoolItem(false));
			DataSource = list;
		}

		protected void initMonthDataSource() {
			if(DataSource != null) { return; }
			List<MonthItem> list = new List<MonthItem>();
			// Builds one item for each month number from 1 through 12.
			for(short i = 1; i <= 12; i++) {
				list.Add(new MonthItem(i));
			}
			DataSource = list;
		}

		/// <summary>
		/// Read wraps the value in a new EnumItem, so a match depends on EnumItem equality
		/// comparing the wrapped value rather than the instance.
		/// </summary>
		public bool UpdateVar<T>(UpdateDirection dir, Func<T> get, Action<T> set, UpdateVarArgs args) where T : struct {
			switch(dir) {
			case UpdateDirection.Clear:
				initEnumDataSource<T>();
				break;
			case UpdateDirection.Read:
				initEnumDataSource<T>();
				SelectedEquals = new EnumItem<T>(get());
				// When nothing matches, the first item is selected, so the control never shows an
				// empty choice while it has items.
				if(SelectedItem == null && Items.Count > 0) {
					SelectedItem = Items[0];
				}
				break;
			case UpdateDirection.Write:
				initEnumDataSource<T>();
				if(SelectedItem != null) {
					set((SelectedItem as EnumItem<T>).Value);
				}
				break;
			}
			return true;
		}
		/// <summary>
		/// A null value selects nothing, so Read falls back to the first item, but the selector's
		/// IsNull is set to true, so a later Write still sends null.
		/// </summary>
		public bool UpdateVar<T>(UpdateDirection dir, Func<T?> get, Action<T?> set, UpdateVarArgs args) where T : struct {
			switch(dir) {
			case UpdateDirection.Clear:
				initEnumDataSource<T>();
				if(nullableSelector != null) { nullableSelector.IsNull = true; }
				break;
			case UpdateDirection.Read:
				initEnumDataSource<T>();
				SelectedEquals = (get() == null ? null : new EnumItem<T>(get().Value));
				if(SelectedItem == null && Items.Count > 0) {
					SelectedItem = Items[0];
				}
				if(nullableSelector != null) { nullableSelector.IsNull = (get() != null) == false; }
				break;
			case UpdateDirection.Write:
				initEnumDataSource<T>();
				// The null flag takes precedence: with IsNull set, null is written even when an
				// item is selected.
				if(nullableSelector != null && nullableSelector.IsNull) {
					set(null);
				} else if(SelectedItem != null) {
					set((SelectedItem as EnumItem<T>).Value);
				}
				break;
			}
			return true;
		}
		public bool UpdateVar(UpdateDirection dir, Func<bool?> get, Action<bool?> set, UpdateVarArgs args) {
			switch(dir) {
			case UpdateDirection.Clear:
				initBoolDataSource();
				if(nullableSelector != null) { nullableSelector.IsNull = true; }
				break;
			case UpdateDirection.Read:
				initBoolDataSource();
				SelectedEquals = (get() == null ? null : new BoolItem(get().Value));
				if(SelectedItem == null && Items.Count > 0) {
					SelectedItem = Items[0];
				}
				if(nullableSelector != null) { nullableSelector.IsNull = (get() != null) == false; }
				break;
			case UpdateDirection.Write:
				initBoolDataSource();
				if(nullableSelector != null && nullableSelector.IsNull) {
					set(null);
				} else if(SelectedItem != null) {
					set((SelectedItem as BoolItem).Value);
				}
				break;
			}
			return true;
		}
		public bool UpdateVar(UpdateDirection dir, Func<string> get, Action<string> set, UpdateVarArgs args) {
			switch(dir) {
			case UpdateDirection.Clear:
				if(nullableSelector != null) { nullableSelector.IsNull = true; }
				break;
			case UpdateDirection.Read:
				if(DropDownStyle == ComboBoxStyle.DropDownList) {
					// In DropDownList style, setting Text can only select an existing item, so the
					// selection is cleared first to avoid keeping the previous item when the text
					// has no match.
					SelectedIndex = -1;
				}
				this.Text = (get() != null ? get() : null);
				if(SelectedItem == null && Items.Count > 0) {
					SelectedItem = Items[0];
				}
				if(nullableSelector != null) { nullableSelector.IsNull = get() == null; }
				break;
			case UpdateDirection.Write:
				// Write sends the displayed Text, not the selected item, so in editable styles
				// free-typed text is written.
				if(nullableSelector != null && nullableSelector.IsNull) {
					set(null);
				} else {
					set(Text);
				}
				break;
			}
			return true;
		}
		public bool UpdateVarMonth(UpdateDirection dir, Func<short?> get, Action<short?> set, UpdateVarArgs args) {
			switch(dir) {
			case UpdateDirection.Clear:
				initMonthDataSource();
				if(nullableSelector != null) { nullableSelector.IsNull = true; }
				break;
			case UpdateDirection.Read:
				initMonthDataSource();
				SelectedEquals = (get() == null ? null : new MonthItem(get().Value));
				if(SelectedItem == null && Items.Count > 0) {
					SelectedItem = Items[0];
				}
				if(nullableSelector != null) { nullableSelector.IsNull = (get() != null) == false; }
				break;
			case UpdateDirection.Write:
				initMonthDataSource();
				// Same logic as the enum overload, but the month value is cast to short before it
				// is passed to the setter.
				if(nullableSelector != null && nullableSelector.IsNull) {
					set(null);
				} else if(SelectedItem != null) {
					set((short)(SelectedItem as MonthItem).Value);
				}
				break;
			}
			return true;
		}
		public bool UpdateVarMonth(UpdateDirection dir, Func<int?> get, Action<int?> set, UpdateVarArgs args) {
			switch(dir) {
			case UpdateDirection.Clear:
				initMonthDataSource();
				if(nullableSelector != null) { nullableSelector.IsNull = true; }
				break;
			case UpdateDirection.Read:
				initMonthDataSource();
				SelectedEquals = (get() == null ? null : new MonthItem(get().Value));
				if(SelectedItem == null && Items.Count > 0) {
					SelectedItem = Items[0];
				}
				if(nullableSelector != null) { nullableSelector.IsNull = (get() != null) == false; }
				break;
			case UpdateDirection.Write:
				initMonthDataSource();
				if(nullableSelector != null && nullableSelector.IsNull) {
					set(null);
				} else if(SelectedItem != null) {
					set((SelectedItem as MonthItem).Value);
				}
				break;
			}
			return true;
		}


		public void BeginUpdate() {
			update++;
		}
		/// <summary>
		/// The counter is clamped at zero, so extra EndUpdate calls cannot make it negative. For
		/// example, Begin, Begin, End(true) leaves it at 1 and raises nothing; a further End(true)
		/// brings it to 0 and raises Modified.
		/// </summary>
		public void EndUpdate(bool modified) {
			update = Math.Max(0, update - 1);
			if(modified && update == 0) { OnModified(); }
		}
		/// <summary>
		/// After Modified is raised, a non-null selection clears the selector's null flag, so
		/// picking an item turns the value back to non-null.
		/// </summary>
		protected virtual void OnModified() {
			if(Modified != null) { Modified(this, new ModifiedArgs()); }
			if(nullableSelector != null && SelectedItem != null) {
				nullableSelector.IsNull = false;
			}
		}
		protected override void OnSelectedIndexChanged(EventArgs e) {
			base.OnSelectedIndexChanged(e);
			// Changes made while update is above zero are not reported here; only EndUpdate(true)
			// reports them.
			if(update == 0) { OnModified(); }
		}
		public event ModifiedHandler Modified;


		protected override void Dispose(bool disposing) {
			// Disposes the designer container before the base control.
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#region Windows Form Designer generated
		private System.ComponentModel.IContainer components;
		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
		}

		public void TranslateComponents() {

		}
		#endregion
	}
}
