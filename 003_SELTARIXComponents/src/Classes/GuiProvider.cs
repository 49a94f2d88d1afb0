/*
 * Adapts Windows Forms components to the global Mode and Theme each time ComponentCreated is
 * called for one of them. In Touch mode it auto-sizes buttons, raises fonts to at least size 12,
 * widens list view columns by half, and walks the form's main menu and every child control
 * recursively. In Dark theme it then paints the control and its whole subtree with
 * ColorScheme.Black(), choosing colors by control type. Both settings are static, so they apply to
 * every component handled after they are set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using SELTARIX.Components.Components;

namespace SELTARIX.Components.Classes
{
	public enum GuiMode { Desktop, Touch };
	public enum GuiTheme { Default, Dark };

	public static class GuiProvider
	{
		public static GuiMode Mode { get; set; }
		public static GuiTheme Theme { get; set; }
		/// <summary>
		/// Caches the scaled width per column header, so repeated calls for the same header return
		/// the first result instead of widening the column again.
		/// </summary>
		static Dictionary<object, int> widths = new Dictionary<object, int>();
		/// <summary>
		/// Records which wrapped list views already have the header drawing handlers attached;
		/// because the table is weak, it does not keep those list views alive.
		/// </summary>
		static ConditionalWeakTable<object, object> themedLists = new ConditionalWeakTable<object, object>();

		/// <summary>
		/// Example: a column of width 100 gets 150 on the first call, and a later call made with
		/// the new width of 150 still returns 150.
		/// </summary>
		static int scaleWidth(object context, int n)
		{
			if (!widths.ContainsKey(context))
				widths.Add(context, (int)(n * 1.5));
			return widths[context];
		}

		/// <summary>
		/// Never shrinks a font: size 9 becomes 12, and size 14 stays 14.
		/// </summary>
		static float scaleFontSize(float n)
		{
			return Math.Max(n, 12f);
		}
		/// <summary>
		/// Builds a new font with the same family, style and unit; only the size changes.
		/// </summary>
		static Font scale(Font f)
		{
			return new Font(f.FontFamily, scaleFontSize(f.Size), f.Style, f.Unit);
		}

		/// <summary>
		/// The type checks run in this order, so a control that matches an earlier type, such as a
		/// Form subclass, gets only that branch's colors.
		/// </summary>
		static void changeTheme(ColorScheme scheme, Control component)
		{
			if (component is Form)
			{
				changeTheme(scheme, component.Controls);
				component.BackColor = scheme.FormBG;
				component.ForeColor = scheme.FormFG;
			}
			else
			if (component is Panel)
			{
				changeTheme(scheme, component.Controls);
				component.BackColor = scheme.PanelBG;
				component.ForeColor = scheme.PanelFG;
			}
			else
			if (component is Button)
			{
				// FlatStyle is set to Flat below because the FlatAppearance colors are only drawn
				// in that style.
				component.BackColor = scheme.ButtonBG;
				component.ForeColor = scheme.ButtonFG;
				(component as Button).FlatAppearance.MouseDownBackColor = scheme.ButtonHover;
				(component as Button).FlatAppearance.BorderColor = scheme.ButtonFG;
				(component as Button).FlatStyle = FlatStyle.Flat;
			}
			else
			if (component is System.Windows.Forms.TextBox)
			{
				component.BackColor = scheme.TextBoxBG;
				component.ForeColor = scheme.TextBoxFG;
			}
			else
			if (component is CRUDListView)
			{

				// With OwnerDraw on, the handlers below paint only the column headers, and
				// DrawItem hands item drawing back to the default renderer.
				component.BackColor = scheme.ControlBG;
				component.ForeColor = scheme.ControlFG;
				(component as CRUDListView).Wrapped().GridLines = false;
				(component as CRUDListView).Wrapped().OwnerDraw = true;
				object themed;
				// Handlers are attached once per wrapped list view, so later theme passes do not
				// stack them. They keep the colors of the scheme passed on that first pass.
				if (!themedLists.TryGetValue((component as CRUDListView).Wrapped(), out themed))
				{
				themedLists.Add((component as CRUDListView).Wrapped(), new object());
				(component as CRUDListView).Wrapped().DrawColumnHeader += (s, e) =>
				{
					using (SolidBrush brush = new SolidBrush(scheme.ColumnBG ))
					{
						e.Graphics.FillRectangle(brush, e.Bounds);
					}
					using (SolidBrush foreBrush = new SolidBrush(scheme.ColumnFG ))
					{
						e.Graphics.DrawString(e.Header.Text, e.Font, foreBrush, e.Bounds);
					}
					// Stops the default header painting from drawing over the custom fill and
					// text.
					e.DrawDefault = false;
				};
				(component as CRUDListView).Wrapped().DrawItem += (s, e) =>
				{
					e.DrawDefault = true;
				};
				}
			}
			else
			if (component != null)
			{
				component.BackColor = scheme.ControlBG;
				component.ForeColor = scheme.ControlFG;
				if (component is ToolStrip)
				{
					(component as ToolStrip).GripStyle = ToolStripGripStyle.Hidden;
					(component as ToolStrip).Padding = new Padding(0);
				}
			}
			if (component != null)
				changeTheme(scheme, component.Controls);
		}

		static void changeTheme(ColorScheme scheme, Control.ControlCollection container)
		{
			foreach (Control c in container)
				changeTheme(scheme, c);
		}

		/// <summary>
		/// level counts the depth of recursion into child controls; it is only passed along.
		/// </summary>
		public static void ComponentCreated(object sender, System.ComponentModel.Component component, int level = 0)
		{
			if (Mode == GuiMode.Touch)
			{
				if (component is Button)
					(component as Button).AutoSize = true;
				if (component is ToolStrip)
					(component as ToolStrip).Font = scale((component as ToolStrip).Font );
				// The main menu goes through the same path as any other component, so its font is
				// scaled too.
				if (component is Form && (component as Form).MainMenuStrip != null)
					GuiProvider.ComponentCreated(sender, (component as Form).MainMenuStrip, 0);
				if (component is CRUDListView)
					foreach (ColumnHeader c in (component as CRUDListView).Columns.Cast<ColumnHeader>())
						c.Width = scaleWidth(c, c.Width);
				if (component is Control)
				{
					(component as Control).Font = scale((component as Control).Font);
					foreach (object o in (component as Control).Controls)
						ComponentCreated(sender, o as Component, level + 1);
				}
			}
			// Theming is applied in either mode, after any touch scaling.
			if (Theme == GuiTheme.Dark)
				if (component is Control)
					changeTheme(ColorScheme.Black(), component as Control);
		}
	}
}
