/*
 * Subclasses the WinForms ListView to intercept left-button messages: with CheckBoxes on, a double
 * click raises CheckBoxesDblClick instead of the default handling; with MultiSelect on, pressing
 * an already selected item only focuses it, keeping the selection, and double clicks raise
 * MultiSelectDblClick. CheckBoxes is tested first, so with both on, double clicks raise only
 * CheckBoxesDblClick.
 */
namespace SELTARIX.Components.Components
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	public class ListView : System.Windows.Forms.ListView
	{
		private IContainer components = null;

		public event System.EventHandler CheckBoxesDblClick;
		private Point getPoint(System.IntPtr _xy)
		{
			// LParam holds x in its low 16 bits and y in its high 16; the short casts sign-extend,
			// so negative coordinates survive, e.g. 0x0014000A gives (10, 20).
			int _val = System.IntPtr.Size == 8 ? (int)_xy.ToInt64() : _xy.ToInt32();
			int _x = (short)_val;
			int _y = (short)(_val >> 16);
			return new Point(_x, _y);
		}
		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			if(m.Msg == (int)WM.WM_LBUTTONDBLCLK && CheckBoxes == true)
			{
				if(this.CheckBoxesDblClick != null)
					this.CheckBoxesDblClick(this, new EventArgs());
				// Returning skips base.WndProc, so the control's default double-click handling
				// never runs.
				return;
            }
			else if(m.Msg == (int)WM.WM_LBUTTONDOWN && this.MultiSelect == true)
			{
				Point _Point = this.getPoint(m.LParam);
				ListViewItem _Item = this.GetItemAt(_Point.X, _Point.Y);
				if(_Item != null && _Item.Selected == true)
				{
					if (!_Item.Focused)
					{
						_Item.Focused = true;
					}
					if(this.CanFocus)
						this.Focus();
					if(this.CheckBoxes)
						base.WndProc(ref m);
					return;
				}
			}
			else if(m.Msg == (int)WM.WM_LBUTTONDBLCLK && this.MultiSelect == true)
			{
				if(this.MultiSelectDblClick != null)
					this.MultiSelectDblClick(this, new EventArgs());
				return;
			}
			base.WndProc(ref m);
		}
		public event EventHandler MultiSelectDblClick;

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
		public void TranslateComponents()
		{
		}
		public ListView()
		{
		}
	}
}
