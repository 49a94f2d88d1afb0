/*
 * Hosts WidgetControl children under a tool strip and lays them out in rows from left to right,
 * wrapping when the next widget would cross the right margin. Layout runs again on resize and when
 * children are added or removed, unless a BeginLoading/EndLoading bracket is open, and on every
 * widget collapse change. Delete and settings clicks on widgets and the tool strip button are only
 * forwarded as container events.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SELTARIX.Components.Components {
  public partial class WidgetsContainer: UserControl {
    /// <summary>
    /// Nesting depth of BeginLoading calls; layout on resize, add and remove is held while it is
    /// above zero.
    /// </summary>
    protected int loading = 0;

    public event EventHandler AddWidgetDialog;
    public event WidgetDialogHandler DeleteWidgetDialog;
    public event WidgetDialogHandler SettingsWidgetDialog;

    public int Columns { get; set; }
    public int ColumnMargin { get; set; }
    public int ColumnPadding { get; set; }
    public int MinColumnWidth { get; set; }

    public void Clear() {
      // Walks backwards so RemoveAt does not shift indexes not yet visited; the tool strip is
      // kept. Each removal arranges again unless loading.
      for (int i = this.Controls.Count - 1; i >= 0; i--) {
        if (this.Controls[i] is WidgetControl) {
          this.Controls.RemoveAt(i);
        }
      }
    }

    public void BeginLoading() {
      this.loading++;
    }

    /// <summary>
    /// Extra EndLoading calls clamp the counter at zero, and each one arranges again.
    /// </summary>
    public void EndLoading() {
      this.loading--;

      if (this.loading <= 0) {
        this.loading = 0;
        this.arrange();
      }
    }

    protected virtual void OnAddWidgetDialog() {
      if (this.AddWidgetDialog != null) {
        this.AddWidgetDialog(this, new EventArgs());
      }
    }

    protected virtual void OnDeleteWidgetDialog(WidgetControl widgetControl) {
      if (this.DeleteWidgetDialog != null) {
        this.DeleteWidgetDialog(this, widgetControl, new EventArgs());
      }
    }

    protected virtual void OnSettingsWidgetDialog(WidgetControl widgetControl) {
      if (this.SettingsWidgetDialog != null) {
        this.SettingsWidgetDialog(this, widgetControl, new EventArgs());
      }
    }

    protected virtual void arrange() {
      // Columns acts only as a switch here: zero turns layout off.
      if (this.Columns == 0) {
        return;
      }

      // Scrolling back to the origin makes the positions below relative to the unscrolled area.
      this.AutoScrollPosition = new Point(0, 0);
      this.SuspendLayout();

      int left = this.ColumnMargin;
      int top = this.ColumnMargin;
      int highestCell = 0;

      foreach (var c in this.Controls) {
        Control con = c as Control;

        if (con is WidgetControl) {
          // Example with client width 500, margin 10, padding 5 and widgets 200 wide: the first
          // goes at 10, the second at 215 (215+200 ≤ 490), the third would end at 620, so it wraps
          // to left 10, one row lower by the tallest height plus 5.
          if (left + con.Width > this.ClientSize.Width - this.ColumnMargin) {
            top += highestCell + this.ColumnPadding;
            highestCell = 0;
            left = this.ColumnMargin;
          }

          con.Left = left;
          // Rows start below the tool strip.
          con.Top = top + this.toolStrip1.Height;

          left += con.Width + this.ColumnPadding;
          highestCell = Math.Max(highestCell, con.Height);
        }
      }

      
      this.ResumeLayout();
    }

    public WidgetsContainer() {
      this.InitializeComponent();
      this.TranslateComponents();
    }

    protected override void OnResize(EventArgs e) {
      base.OnResize(e);

      if (this.loading == 0) {
        this.arrange();
      }
    }

    protected override void OnControlAdded(ControlEventArgs e) {
      base.OnControlAdded(e);

      if (this.loading == 0) {
        this.arrange();
      }

      // The widget is arranged before its handlers are attached; arranging does not depend on
      // them.
      if (e.Control is WidgetControl) {
        (e.Control as WidgetControl).DeleteClicked += this.WidgetsContainer_DeleteClicked;
        (e.Control as WidgetControl).SettingsClicked += this.WidgetsContainer_SettingsClicked;
        (e.Control as WidgetControl).CollapsedChanged += this.WidgetsContainer_CollapsedChanged;
      }
      
    }

    private void WidgetsContainer_CollapsedChanged(object sender, EventArgs e) {
      // Runs even while loading, as it does not check the counter.
      this.arrange();
    }

    private void WidgetsContainer_SettingsClicked(object sender, EventArgs e) {
      // A sender that is not a WidgetControl is passed on as null.
      this.OnSettingsWidgetDialog(sender as WidgetControl);
    }

    private void WidgetsContainer_DeleteClicked(object sender, EventArgs e) {
      this.OnDeleteWidgetDialog(sender as WidgetControl);
    }

    protected override void OnControlRemoved(ControlEventArgs e) {
      base.OnControlRemoved(e);

      if (this.loading == 0) {
        this.arrange();
      }
    }

    private void toolStripButton1_Click(object sender, EventArgs e) {
      this.OnAddWidgetDialog();
    }

    

    /// <summary>
    /// Builds a new list on each call, in Controls order, which is also layout order; changing the
    /// list does not change the container.
    /// </summary>
    public List<WidgetControl> WidgetControls {
      get {
        List<WidgetControl> li = new List<WidgetControl>();

        foreach (var c in this.Controls) {
          if (c is WidgetControl) {
            li.Add(c as WidgetControl);
          }
        }

        return li;
      }
    }

    public void TranslateComponents() {
      this.toolStripButton1.Text = SELTARIX.Locale.Texts._("SELTARIX.Components.Components.WidgetsContainer.toolStripButton1.Text", "Hinzufügen");
    }
  }
}
