/*
 * Hosts a row of Breadcrumb controls whose order in Controls is the navigation path, with the last
 * one as the current location. Adding or removing a crumb lays the row out again from left to
 * right and marks only the last crumb as current. Each added crumb has its Clicked and NextClicked
 * hooked. Clicking a crumb trims every crumb after it; choosing from a crumb's menu trims and then
 * appends the chosen Next crumb; PrevPath drops the last crumb. Each of these first raises
 * PathChanging, which can cancel, and then PathChanged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SELTARIX.Locale;


using System.ComponentModel;

namespace SELTARIX.Components.Components
{
	public class BreadcrumbNavigation : UserControl
	{
		private IContainer components = null;

		protected void OnPathChanged()
		{
			if (PathChanged != null)
			{
				PathChanged(this, new EventArgs());
			}
		}

		/// <summary>
		/// Returns false only when a handler set Cancel; with no subscribers the change always goes
		/// ahead.
		/// </summary>
		protected bool OnPathChanging(object path)
		{
			if (PathChanging != null)
			{
				BreadcrumbEventArgs args = new BreadcrumbEventArgs();
				args.Path = path;
				PathChanging(this, args);
				return !args.Cancel;
			}
			return true;
		}


		public delegate void PathChangingHandler(object sender, BreadcrumbEventArgs e);
		public event EventHandler PathChanged;
		public event PathChangingHandler PathChanging;


		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public Breadcrumb Root { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public object CurrentPath
		{
			get
			{
				if (Controls.Count > 0 && Controls[Controls.Count - 1] is Breadcrumb)
				{
					return (Controls[Controls.Count - 1] as Breadcrumb).Path;
				}
				return null;
			}
			set
			{
				// Finds the first crumb whose Path matches value with ==, which is reference
				// equality for object operands. It removes every crumb after that one, starting
				// from the end so the indices stay valid. An unmatched value changes nothing, and
				// every child is cast to Breadcrumb.
				for (int i = 0; i < Controls.Count; i++)
				{
					if ((Controls[i] as Breadcrumb).Path == value)
					{
						for (int z = Controls.Count - 1; z > i; z--)
						{
							Controls.RemoveAt(z);
						}
						return;
					}
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public Breadcrumb Current
		{
			get
			{
				if (Controls.Count > 0 && Controls[Controls.Count - 1] is Breadcrumb)
				{
					return Controls[Controls.Count - 1] as Breadcrumb;
				}
				return null;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public object[] Pathes
		{
			get
			{
				// Flattens each crumb's Path followed by its own Pathes array, in control order.
				List<object> path = new List<object>();
				foreach(object c in Controls)
				{
					if (c is Breadcrumb)
					{
						path.Add((c as Breadcrumb).Path);
						if ((c as Breadcrumb).Pathes != null)
						{
							path.AddRange((c as Breadcrumb).Pathes);
						}
					}
				}

				return path.ToArray();
			}
		}





		public BreadcrumbNavigation()
		{
			InitializeComponent();

			TranslateComponents();
		}

		protected void arrange()
		{
			// Places crumbs with 2-pixel gaps and a 2-pixel margin above and below. In a 29-high
			// client area each crumb is 25 high; with widths of 64 and 50 the crumbs start at x=2
			// and x=68.
			int left = 2;
			for (int i = 0; i < Controls.Count; i++)
			{
				Control c = Controls[i];
				c.Left = left;
				c.Top = 2;
				c.Height = ClientSize.Height - c.Top * 2;

				(c as Breadcrumb).Current = (i == Controls.Count - 1);
				left += c.Width + 2;
			}
		}

		protected override void OnControlAdded(ControlEventArgs e)
		{
			// Every added child is treated as a Breadcrumb. Its PopulateMenuStrip handler should
			// already be set, because arrange sets Current and that decides whether the arrow is
			// visible.
			base.OnControlAdded(e);

			(e.Control as Breadcrumb).Clicked += BreadcrumbNavigation_Clicked;
			(e.Control as Breadcrumb).NextClicked += BreadcrumbNavigation_NextClicked;

			arrange();
		}

		private void BreadcrumbNavigation_NextClicked(object sender, EventArgs e)
		{
			// PathChanging receives the clicked crumb's own Path, not the Path of Next.
			if (!OnPathChanging((sender as Breadcrumb).Path))
			{
				return;
			}
			
			// Trimming first puts Next directly after the clicked crumb; adding it triggers
			// arrange through OnControlAdded.
			CurrentPath = (sender as Breadcrumb).Path;
			this.Controls.Add((sender as Breadcrumb).Next);

			OnPathChanged();
		}

		private void BreadcrumbNavigation_Clicked(object sender, EventArgs args)
		{
			if (!OnPathChanging((sender as Breadcrumb).Path))
			{
				return;
			}

			CurrentPath = (sender as Breadcrumb).Path;

			OnPathChanged();
		}

		protected override void OnControlRemoved(ControlEventArgs e)
		{
			base.OnControlRemoved(e);

			arrange();
		}

		private void BreadcrumbNavigation_Resize(object sender, EventArgs e)
		{
			arrange();
		}

		private void BreadcrumbNavigation_Load(object sender, EventArgs e)
		{
			if (DesignMode)
			{
				// Sample crumbs appear only in the designer, to preview the layout.
				for(int i=0; i<3; i++)
				{
					Controls.Add(new Breadcrumb() { Text = "Pfad " + i.ToString() });
				}
				arrange();
			}
		}

		public void PrevPath()
		{
			// At least two crumbs are needed, so the first crumb is never removed. PathChanging is
			// given the Path of the crumb being removed, not the Path of the crumb that becomes
			// current.
			if (Controls.Count > 1)
			{
				if (!OnPathChanging((Controls[Controls.Count-1] as Breadcrumb).Path))
				{
					return;
				}

				Controls.RemoveAt(Controls.Count - 1);

				OnPathChanged();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// BreadcrumbNavigation
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "BreadcrumbNavigation";
			this.Size = new System.Drawing.Size(428, 29);
			this.Load += new System.EventHandler(this.BreadcrumbNavigation_Load);
			this.Resize += new System.EventHandler(this.BreadcrumbNavigation_Resize);
			this.ResumeLayout(false);
		}

		public void TranslateComponents()
		{
		}

		/// <summary>
		/// A PathChanging handler sets Cancel to stop the change.
		/// </summary>
		public class BreadcrumbEventArgs : EventArgs
		{
			public bool Cancel { get; set; }
			public object Path { get; set; }
		}
	}
}
