/*
 * Drives the list control's interactive behaviour: filter buttons and filter drop-down menus, the
 * loading overlay, the search box Enter key, the right-click context menu and the choice of edit
 * dialog. The CRUD actions are raised as events through On... methods. Subscribers report back by
 * writing into args objects (Success, Dialog, Cancel, Key), which these methods then return. With
 * no subscriber, most of them return true so the action goes ahead. The filter chosen here is
 * stored in Filter and later copied into the event args.
 */
using System;
using System.Linq;
using System.IO;
using System.Drawing;
using System.Drawing.Text;
using System.Collections.Generic;
using System.Windows.Forms;
using SELTARIX.Components.Interfaces;
using SELTARIX.Locale;
using SELTARIX.Library;
using SELTARIX.Components.Classes;
using SELTARIX.Components.Forms;
using SELTARIX.Components.Extensions;

namespace SELTARIX.Components.Components
{
	public partial class CRUDListView : UserControl, IModifyable
	{
		#region Initialization
		/// <summary>
		/// Runs when an entry of the pop-up built by button_FilterGroupClick is picked. The entry's
		/// tag dictionary holds the caption, filter and target button. Writing the filter into the
		/// button's Tag matters because button_FilterClick reads the filter from the clicked
		/// button's Tag.
		/// </summary>
		private void button_FilterGroupItemClick(object sender, EventArgs e)
		{
			// The dictionary must contain the keys caption, filter and button, as filled in by
			// button_FilterGroupClick.
			var tag = (sender as ToolStripMenuItem).Tag as Dictionary<string, object>;

			var caption = tag["caption"] as string;

			var filter = tag["filter"];

			var button = tag["button"] as ToolStripButton;

			button.Text = caption;
			button.Tag = filter;

			button.PerformClick();
		}
		/// <summary>
		/// Builds a fresh context menu with one entry per caption, paired by index with filters, so
		/// filters needs at least as many entries as captions. Each entry gets its own dictionary
		/// so its click knows its filter and target button.
		/// </summary>
		private void button_FilterGroupClick(object sender, EventArgs e)
		{
			var tag = (sender as ToolStripButton).Tag as Dictionary<string, object>;

			var captions = tag["captions"] as string[];
			var filters = tag["filters"] as object[];
			var button = tag["button"] as ToolStripButton;

			var cs = new ContextMenuStrip();

			for (var i = 0; i < captions.Length; i++)
			{
				var dict = new Dictionary<string, object>();
				dict.Add("caption", captions[i]);
				dict.Add("filter", filters[i]);
				dict.Add("button", button);

				var mi = cs.AddMenuItem(captions[i], button_FilterGroupItemClick, dict);

				// Both sides are typed object, so == compares references and a boxed value equal
				// in content to Filter is not checked.
				mi.Checked = (filters[i] == this.Filter);
			}

			// Anchors the menu at the button's lower-left corner, converted from tool strip
			// coordinates to screen coordinates.
			var point = tsFilter.PointToScreen(new Point(button.Bounds.Location.X, button.Bounds.Bottom));
			cs.Show(point, ToolStripDropDownDirection.BelowRight);
		}

		/// <summary>
		/// Makes the clicked button's Tag the active filter. With immediatePopulate set and
		/// PopulateParams on the current breadcrumb, the list is repopulated. Otherwise only Filter
		/// changes.
		/// </summary>
		private void button_FilterClick(object sender, EventArgs e)
		{
			this.Filter = (sender as ToolStripButton).Tag;

			if (this.immediatePopulate)
			{
				if (this.breadcrumbNavigation1.Current.Tag is PopulateParams)
				{
					(this.breadcrumbNavigation1.Current.Tag as PopulateParams).Filter = this.Filter;
					(this.breadcrumbNavigation1.Current.Tag as PopulateParams).Path = null;
					// Both the stored params' Path and the breadcrumb's CurrentPath are cleared,
					// so the repopulation runs with the new filter and no path.
					this.breadcrumbNavigation1.CurrentPath = null;
					this.Populate(this.breadcrumbNavigation1.Current.Tag as PopulateParams, false);
				}
			}
		}
		#endregion

		#region Miscellaneous
		/// <summary>
		/// Returns the index of the first selected item, or null when nothing is selected;
		/// resetSelection takes the same nullable index.
		/// </summary>
		private int? saveSelection()
		{
			if (this.listView1.SelectedIndices.Count <= 0)
				return null;

			return this.listView1.SelectedIndices[0];
		}
		#endregion

		#region LoadingAnimation
		/// <summary>
		/// Switches from the marquee style set by showLoading to blocks when the first progress
		/// value arrives. The cast truncates, so 42.9 shows as 42, and the value must lie within
		/// the bar's Minimum and Maximum or the ProgressBar setter throws.
		/// </summary>
		protected void setLoadingProgress(double percent)
		{
			if (this.progressBar1.Style != ProgressBarStyle.Blocks)
			{
				this.progressBar1.Style = ProgressBarStyle.Blocks;
			}

			this.progressBar1.Value = (int)percent;
		}

		/// <summary>
		/// Invoke blocks until the action has run on the list view's UI thread; nothing runs once
		/// HasBeenDisposed reports the list view as disposed.
		/// </summary>
		protected void onMainThread(Action action)
		{
			if (!this.listView1.HasBeenDisposed())
			{
				this.listView1.Invoke(action);
			}
		}

		/// <summary>
		/// Centres the loading panel in the control: a 400-wide control with a 200-wide panel gives
		/// X = 200 - 100 = 100. The status line is cleared and the bar restarts as a marquee.
		/// </summary>
		protected void showLoading(bool abort, string text = null, Signal abortSignal = null)
		{
			if (text == null) text = Texts._("Laden.. Bitte warten");

			this.LoadingLabell.Text = text;
			this.StatusLabel.Text = null;

			this.pnlLoading.Location = new Point((this.Width / 2) - (this.pnlLoading.Width / 2), (this.Height / 2) - (this.pnlLoading.Height / 2));
			this.pnlLoading.Visible = true;
			this.progressBar1.Style = ProgressBarStyle.Marquee;
			this.btnAbort.Enabled = abort;
			// Assigned even when null, replacing any signal stored by an earlier call.
			this.abortSignal = abortSignal;
		}
		protected void setLoadingStatus(string s)
		{
			this.StatusLabel.Text = s;
		}
		protected void hideLoading()
		{
			this.pnlLoading.Visible = false;
		}
		#endregion

		#region SearchBox
		/// <summary>
		/// Enter arrives as '\r'; marking it handled stops the text box from processing the key
		/// further before the search button is clicked.
		/// </summary>
		private void searchTextBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r')
            {
				e.Handled = true;
				this.btnSearch.PerformClick();
			}
		}
		#endregion


		#region EventHandlers

		/// <summary>
		/// Does nothing without a subscriber; otherwise passes the current breadcrumb path and all
		/// breadcrumb paths.
		/// </summary>
		protected virtual void OnCreateDialogInPlace(IDialogInPlace dialog, object[] data)
		{
			if (this.CreateDialogInPlace != null)
			{
				this.CreateDialogInPlace(this, dialog, data, new Args.CreateDialogArgs { Path = this.breadcrumbNavigation1.Current.Path, Pathes = this.breadcrumbNavigation1.Pathes });
			}
		}
		/// <summary>
		/// data is passed by ref, so a subscriber can swap in a new array and the caller sees it.
		/// </summary>
		protected virtual void OnUpdateVarInPlace(Classes.Types.UpdateDirection direction, ref object[] data, Args.UpdateVarArgs args)
		{
			if (this.UpdateVarInplace != null)
			{
				this.UpdateVarInplace(this, direction, ref data, args);
			}
		}

		/// <summary>
		/// A subscriber supplies the dialog by setting args.Dialog. Without a subscriber, or if
		/// none is set, the result is null, and getDialog then falls back to the Dialog property.
		/// </summary>
		protected virtual IDialog OnCreateDialog(object[] data, Classes.Types.CRUDMode mode, object tag = null, ListViewItem item = null)
		{
			var args = new Args.CreateDialogArgs();
			args.Path = this.breadcrumbNavigation1.Current.Path;
			args.Pathes = this.breadcrumbNavigation1.Pathes;
			args.Filter = this.filter;
			args.Tag = tag;

			if (item != null)
				args.Items = new ListViewItem[] { item };
			
			if (this.CreateDialog != null)
			{
				this.CreateDialog(this, data, mode, args);
			}

			return args.Dialog;
		}
		/// <summary>
		/// Tries sources in order: ViewDialog for view mode; then a cached dialog of the same mode
		/// whose CanHandle accepts the data; then an in-place dialog when UpdateVarInplace has
		/// subscribers and Inplace is on; then CreateDialog; then Dialog. If none applies, it
		/// throws.
		/// </summary>
		protected IDialog getDialog(object[] data, Classes.Types.CRUDMode mode, ListViewItem item = null, object tag = null)
		{
			if (this.ViewDialog != null && mode == Classes.Types.CRUDMode.View) return this.ViewDialog; 

			var cachedDialog = this.dialogCache.FirstOrDefault(m => (m.Mode == mode && m.Dialog.CanHandle(mode, data) == true));

			if (cachedDialog != null)
            {
				return cachedDialog.Dialog;
            }

			// The in-place branch reads item.Position and item.Bounds, so it needs a non-null
			// item.
			if (this.UpdateVarInplace != null && this.Inplace)
            {
				var dialog = new FormDialogInplace();
				dialog.Mode = mode;

				// Places the in-place dialog 5 pixels above the item's screen position.
				var point = listView1.PointToScreen(item.Position);
				point.Y -= 5;

				dialog.SetClientScreenPosition(point);

				this.OnCreateDialogInPlace(dialog, data);

				// Builds one rectangle per column, at y 0, 5 pixels narrower than the column and
				// 10 taller than the row. Columns 100 and 80 wide give x=0 width 95 and x=100
				// width 75.
				var rects = new List<Rectangle>();
				var x = 0;
				var y = 0;
				for (var k = 0; k < this.listView1.Columns.Count; k++)
				{				
					rects.Add(new Rectangle(x, y, this.listView1.Columns[k].Width - 5, item.Bounds.Height + 10));
					x += this.listView1.Columns[k].Width;
				}
				// Updates from the in-place dialog go through dialog_UpdateVar to the
				// UpdateVarInplace subscribers.
				dialog.UpdateVar += dialog_UpdateVar;

				if (dialog.InputTable != null)
                {
					// The bounds are added before ResumeInputs and FitToInputTable run; a dialog
					// without InputTable skips all three.
					dialog.InputTable.RowBounds.AddRange(rects);
					dialog.InputTable.ResumeInputs();
					dialog.FitToInputTable(dialog.InputTable, true, true);
				}

				return dialog;
            }
			else
            {
				var d = this.OnCreateDialog(data, mode, tag, item);
				if (d != null)
				{
					if (d.CanRecycle())
                    {
						// Trimming runs before the Add, so the cache can hold up to 11 dialogs: 11
						// entries shrink to 10, then the Add makes 11 again. Last() is the most
						// recently added entry.
						while (this.dialogCache.Count > 10)
                        {
							this.dialogCache.Remove(this.dialogCache.Last());
                        }

						this.dialogCache.Add(new CachedDialog { Dialog = d, Mode = mode });
					}

					return d;
				}
				else
				{
					if (this.Dialog != null)
						return this.Dialog;
				}
			}

			// Reached when CreateDialog yields null and no Dialog is set, or when the in-place
			// branch was not taken and no other source applies.
			throw new Exception("No Dialog given");
		}

		/// <summary>
		/// Copies the sender dialog into fresh UpdateVarArgs and raises UpdateVarInplace. Success,
		/// HasMore and Errors are then copied back into the dialog's own args, so the dialog sees
		/// the subscriber's outcome.
		/// </summary>
		private void dialog_UpdateVar(object sender, Classes.Types.UpdateDirection direction, ref object[] data, Args.UpdateVarArgs args)
		{
			var updateArgs = new Args.UpdateVarArgs { Dialog = sender as IDialog, InplaceDialog = sender as IDialogInPlace, Success = args.Success, Index = args.Index, InputTable = sender is IDialogInPlace ? (sender as IDialogInPlace).InputTable : null } ;
			this.OnUpdateVarInPlace(direction, ref data, updateArgs);

			args.Success = updateArgs.Success;
			args.HasMore = updateArgs.HasMore;
			args.Errors.AddRange(updateArgs.Errors);
		}

		/// <summary>
		/// Clears the selection, then selects, focuses and scrolls to one item. A null index picks
		/// the first item; otherwise the index is clamped to the last item, so index 7 with 5 items
		/// left picks item 4. An empty list ends with no selection.
		/// </summary>
		protected void resetSelection(int? index)
		{
			this.listView1.SelectedIndices.Clear();

			if (index == null)
			{
				//wenn nichts ausgewaehlt mach den ersten
				if (this.listView1.Items.Count > 0)
				{
					this.listView1.Items[0].Selected = true;
					this.listView1.Items[0].Focused = true;
					this.listView1.Items[0].EnsureVisible();
				}
			}
			else
			{
				//eins ueber dem geloeschten
				int? index2 = this.listView1.Items.Count > 0 && index != null ?  Math.Min(this.listView1.Items.Count - 1, index.Value) : (int?)null;

				if (index2 != null)
				{
					this.listView1.Items[index2.Value].Selected = true;
					this.listView1.Items[index2.Value].Focused = true;
					this.listView1.Items[index2.Value].EnsureVisible();
				}
			}
		}

		/// <summary>
		/// Multi-select is on when multiSelect is set, or when multiDelete is set and delete mode
		/// is visible.
		/// </summary>
		protected void updateMultiSelectListview()
		{
			this.listView1.MultiSelect = this.multiSelect || (this.multiDelete && this.modeIsVisible(Classes.Types.CRUDMode.Delete));
		}

		/// <summary>
		/// With advanced checkboxes outside design mode, adds an "&lt;Alle&gt;" filter only if no
		/// filters exist yet. It then adds a "&lt;Auswahl&gt;" filter carrying the selected
		/// checkbox list, and loads that list's stored keys from keyStore when one is set.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			this.updateEnabled();
			this.updateCheckBoxes();

			if (this.advancedCheckboxes && !this.DesignMode)
            {
				if (!this.filters.Any())
                {
					this.AddFilter(Texts._("<Alle>"), null, false, null, null, null, null, true);
				}

				this.AddFilter(Texts._("<Auswahl>"), this.cbCheckBoxes.SelectedItem, false, null, null, null, null, false);

				if (this.keyStore != null)
				{
					(this.cbCheckBoxes.SelectedItem as ListCheckboxes).Load(this.keyStore);
				}
			}
		}

		/// <summary>
		/// Calls showLoading again to re-centre the panel while the label is visible. This also
		/// resets the default text, clears the status, restores the marquee, enables abort and sets
		/// abortSignal to null.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);

			if (this.LoadingLabell.Visible)
				this.showLoading(true);
		}
		/// <summary>
		/// With a subscriber, the result is args.Success as the handler left it; without one, it is
		/// true.
		/// </summary>
		protected virtual bool OnCreateData(object data, Args.CRUDEventArgs args)
		{
			if (this.CreateData != null)
			{
				this.CreateData(this, data, args);

				return args.Success;
			}

			return true;
		}
		/// <summary>
		/// Without a CheckedData subscriber and with advanced checkboxes, the item's key is added
		/// to the selected checkbox list, with no duplicates, or removed from it. The list is then
		/// saved to keyStore when set. Checkbox state is refreshed either way.
		/// </summary>
		protected virtual bool OnCheckedData(object data, bool isChecked, Args.CRUDEventArgs args)
		{
			if (this.CheckedData != null)
			{
				this.CheckedData(this, data, isChecked, args);

				return args.Success;
			}
			else
			{
				if (this.AdvancedCheckboxes && data != null)
				{
					var lc = this.cbCheckBoxes.SelectedItem as ListCheckboxes;

					var dl = new ListViewItem();
					// A throwaway item is built only to get its key; OnListItem still sets its Tag
					// and raises ListItem for it.
					var li = this.OnListItem(dl, data, this.Filter, args.Path, Args.ListItemArgs.ListItemContext.List);

					if (isChecked)
                    {
						if (!lc.Keys.Contains(li.Key))
                        {
							lc.Keys.Add(li.Key);
                        }
                    }
					else
                    {
						lc.Keys.Remove(li.Key);
                    }

					if (this.keyStore != null)
					{
						lc.Save(this.keyStore);
					}
				}

				this.updateCheckBoxes();
			}

			return true;
		}
		protected virtual bool OnUpdateData(object[] data, Args.CRUDEventArgs args)
		{
			if (this.UpdateData != null)
			{
				this.UpdateData(this, data, args);

				return args.Success;
			}

			return true;
		}

		/// <summary>
		/// Returns whatever the CopyData handler returns, or null when nobody subscribes.
		/// </summary>
		protected virtual object OnCopyData(object data, Args.CRUDEventArgs args)
		{
			if (this.CopyData != null)
			{
				return this.CopyData(this, data, args);
			}

			return null;
		}

		protected virtual bool OnViewData(object[] data, Args.CRUDEventArgs args)
		{
			if (this.ViewData != null)
			{
				this.ViewData(this, data, args);

				return args.Success;
			}

			return true;
		}
		protected virtual bool OnDeleteData(object[] data, Args.CRUDEventArgs args)
		{
			if (this.DeleteData != null)
			{
				this.DeleteData(this, data, args);

				return args.Success;
			}

			return true;
		}
		protected virtual bool OnUndoData(object[] data, Args.CRUDEventArgs args)
		{
			if (this.UndoData != null)
			{
				this.UndoData(this, data, args);

				return args.Success;
			}

			return true;
		}

		/// <summary>
		/// The context dictionary goes into the args; a subscriber setting Cancel makes this return
		/// false.
		/// </summary>
		protected virtual bool OnBeginMode(Classes.Types.CRUDMode mode, object[] data, Dictionary<object, object> context, bool activated = false, bool explcit = false)
		{
			var args = new Args.BeginModeArgs(context);
			args.Path = this.breadcrumbNavigation1.Current.Path;

			args.Filter = this.Filter;
			args.Pathes = breadcrumbNavigation1.Pathes;

			args.Activated = activated;
			args.Explcit = explcit;

			if (this.BeginMode != null)
			{
				this.BeginMode(this, mode, data, args);
			}

			return !args.Cancel;
		}

		/// <summary>
		/// Unlike OnBeginMode, also passes the current advanced search to subscribers.
		/// </summary>
		protected virtual bool OnEndMode(Classes.Types.CRUDMode mode, object[] data, Dictionary<object, object> context)
		{
			var args = new Args.EndModeArgs(context);
			args.Path = this.breadcrumbNavigation1.Current.Path;

			args.Filter = this.Filter;
			args.AdvancedSearch = this.getAdvancedSearch();
			args.Pathes = breadcrumbNavigation1.Pathes;

			if (this.EndMode != null)
			{
				this.EndMode(this, mode, data, args);
			}

			return !args.Cancel;
		}
		#endregion

		#region SmallImageList
		/// <summary>
		/// Creates the small image list lazily, on first request.
		/// </summary>
		protected ImageList getImageList()
		{
			if (this.listView1.SmallImageList != null)
				return this.listView1.SmallImageList;

			this.listView1.SmallImageList = new ImageList();

			return this.listView1.SmallImageList;
		}

		/// <summary>
		/// Remembers an image's index in its own Tag, so reusing one Image object adds it only
		/// once. With 3 images already present, a new one is appended and gets index 3. Any
		/// non-null Tag is read as an index, so such images are never added.
		/// </summary>
		protected int getImageIndex(Image image)
		{
			if (image.Tag != null)
			{
				return Convert.ToInt16(image.Tag);
			}
			else
			{
				var il = this.getImageList();

				il.Images.Add(image);

				image.Tag = (il.Images.Count - 1);

				return il.Images.Count - 1;
			}
		}
		#endregion

		#region Misc
		protected virtual void OnSaveSearch()
		{
			if (this.SaveSearch != null)
			{
				this.SaveSearch(this, this.inputTable1, this.getAdvancedSearch());
			}
		}
		/// <summary>
		/// Stores the converted data in item.Tag and raises ListItem so subscribers fill the item.
		/// In hierarchical mode it shows an arrow when OpenPath is enabled for the item.
		/// WorksheetRow tags fill the columns themselves. The returned args let callers read values
		/// such as Key.
		/// </summary>
		protected virtual Args.ListItemArgs OnListItem(ListViewItem item, object o, object filter, object path, Args.ListItemArgs.ListItemContext context = Args.ListItemArgs.ListItemContext.List, bool recent = false)
		{
			//Parameter erzeugen

			var args = new Args.ListItemArgs
			{
				ForeColor = this.ForeColor,
				Filter = filter,
				Context = context,
				Path = path,
				Recent = recent
			};

			item.Tag = this.getDataToListItem(o);

			//Elemente des Kontrols fuellen

			if (this.ListItem != null)
			{
				this.ListItem(this, item, item.Tag, args);
			}

			//Fuer den Breadcrumb/PopUp pruefen fuellen

			//sind wir hierarchisch?
			if (this.hierarchical)
			{
				//ist darunter eine Hierarchie?

				var a = new Args.ModeEventArgs();
				// Enabled starts false, so the arrow appears only if an OpenPath handler enables
				// it for this item.
				a.Enabled = false;
				this.OnUpdateMode(Classes.Types.CRUDMode.OpenPath, a, new object[] { item.Tag });

				//den Pfeil einblenden
				if (a.Enabled && item.ImageIndex < 0)
				{
					// The arrow is only set when the subscriber left the item without an image.
					item.ImageIndex = this.getImageIndex(arrowRightImage);
				}
			}

			if (item.Tag is WorksheetRow)
            {
				// Column i of the row is written to subitem i, using each column's ToString.
				var i = 0;

				foreach (var column in (item.Tag as WorksheetRow).Columns)
                {
					item.SetText(i, column.ToString());
					i++;
                }

				// In breadcrumb context, a non-empty drill-down text of the active column replaces
				// the item text.
				if (args.Context == Args.ListItemArgs.ListItemContext.Breadcrumb)
				{
					if ((item.Tag as WorksheetRow).ActiveColumn?.DrillDown?.Text != null && (item.Tag as WorksheetRow).ActiveColumn?.DrillDown?.Text != string.Empty)
					{
						item.Text = (item.Tag as WorksheetRow).ActiveColumn?.DrillDown?.Text;
					}
				}
			}

			return args;
		}

		/// <summary>
		/// Queues a background fill at most once per item.Tag, tracked in asyncQueued, and shows
		/// "..." as a placeholder meanwhile. A repeated call with the same tag does nothing.
		/// </summary>
		protected virtual void QueueOnListItem(ListViewItem item, object o)
		{
			if (!this.asyncQueued.ContainsKey(item.Tag))
			{
				this.asyncQueued.Add(item.Tag, true);
				item.Text = "...";
				// The delegate builds a new ListViewItem tagged with o for the queue worker;
				// queueWorkerFinished is registered as the completion callback.
				this.queueWorker.QueueAction(this, queueWorkerFinished, this, o, (x) => { return new ListViewItem { Tag = o }; });
			}
		}

		/// <summary>
		/// Raises SearchClicked with null args and returns the string unchanged.
		/// </summary>
		protected virtual String OnSearchClicked(String s)
		{
			if (this.SearchClicked != null)
			{
				this.SearchClicked(this, null);
			}

			return s;
		}
		#endregion

		#region List implementation
		/// <summary>
		/// Wires status and progress callbacks that marshal onto the UI thread. Status goes to
		/// LoadingLabell, not StatusLabel. The args are then stored on the abort button and
		/// PopulateList is raised.
		/// </summary>
		protected virtual void OnPopulateList(Args.PopulateListEventArgs args)
		{
			args.StatusFunc += delegate (string status)
			{
				//den Statustext callen
				Action action = delegate
				{
					this.LoadingLabell.Text = status;
				};

				if (!this.listView1.HasBeenDisposed())
				{
					this.listView1.Invoke(action);
				}
			};

			args.ProgressFunc += delegate (double percent)
			{
				Action action = delegate
				{
					if (this.progressBar1.Style != ProgressBarStyle.Blocks)
					{
						this.progressBar1.Style = ProgressBarStyle.Blocks;
					}

					this.progressBar1.Value = (int)percent;
				};

				if (!this.listView1.HasBeenDisposed())
				{
					this.listView1.Invoke(action);
				}
			};

			// Keeps the running population's args reachable from the abort button.
			this.btnAbort.Tag = args;

			//hi.. hier passierd die eigentliche Arbeit
			if (this.PopulateList != null)
			{
				this.PopulateList(this, args);
			}
		}
		#endregion

		#region ListView
		protected virtual void OnPreviewData(object sender, object[] data, Args.CRUDEventArgs args)
		{
			if (this.PreviewData != null)
			{
				// The wait cursor is shown only while the PreviewData subscriber runs.
				Cursor.Current = Cursors.WaitCursor;
				this.PreviewData(this, data, args, this.MarkupViewer);
				Cursor.Current = Cursors.Default;
			}
		}

		protected void schedulePreview(object[] data)
		{
		}

		/// <summary>
		/// Sums are recalculated after the event, whether or not anyone subscribes.
		/// </summary>
		protected virtual void OnSelectionChanged()
		{
			if (SelectionChanged != null)
			{
				this.SelectionChanged(this);
			}

			this.updateSums();
		}

		/// <summary>
		/// Right-clicking outside the selection replaces it with the clicked item, or clears it on
		/// empty space, so the menu acts on what was clicked. Right-clicking an already selected
		/// item keeps a multi-selection. The menu is shown only if it has entries.
		/// </summary>
		private void listView1_MouseDown(object sender, MouseEventArgs e)
		{
			base.OnMouseDown(e);

			if (e.Button == MouseButtons.Right)
			{
				var item = listView1.GetItemAt(e.X, e.Y);
				if (item == null || item.Selected == false)
				{
					listView1.SelectedIndices.Clear();
					if (item != null)
						item.Selected = true;
				}

				var cm = this.createContextMenu(e.Location);

				if (cm.Items.Count > 0)
				{
					cm.Show(sender as Control, e.Location);
				}
			}
		}

		private ContextMenuStrip createContextMenu(Point location, bool clipBoard = true)
		{
			var contextMenu = new ContextMenuStrip();

			this.pouplateContextMenu(contextMenu, location, clipBoard);

			return contextMenu;
		}

		/// <summary>
		/// Adds sections in a fixed order: open, check all, select, CRUD modes, clipboard, delete,
		/// visible tool strip commands, export, refresh, subscriber items, favourites.
		/// updateEnabled runs first so the copied tool strip entries reflect current Enabled
		/// states.
		/// </summary>
		private void pouplateContextMenu(ContextMenuStrip cm, Point location, bool clipBoard = true)
		{
			if (this.hierarchical == true && this.modeIsEnabled(Classes.Types.CRUDMode.OpenPath))
			{
				cm.AddMenuItem(Texts._("Öffnen"), contextOpenPath_Click);
			} 

			if (this.CheckBoxes && this.listView1.Items.Count > 0)
			{
				cm.AddMenuItem(Texts._("Alle markieren"), contextSelectAll_Click);
				cm.AddMenuItem(Texts._("Alle entmarkieren"), contextSelectNone_Click);
			}

			if (this.DataActivated != null)
			{
				if (this.SelectedItems.Length > 0)
				{
					cm.AddMenuItem(Texts._("Auswählen"), contextSelect_Click, image: Properties.Resources.btn_select);
				}
			}

			if (this.modeIsEnabled(Classes.Types.CRUDMode.View))
			{
				cm.AddMenuItem(Texts._("Ansehen"), contextView_Click, image: Properties.Resources.Zooms);
			}

			if (this.modeIsEnabled(Classes.Types.CRUDMode.Create))
			{
				cm.AddMenuItem(Texts._("Hinzufügen"), contextCreate_Click, image: Properties.Resources.btn_add);
			}

			if (this.modeIsEnabled(Classes.Types.CRUDMode.Update))
			{
				cm.AddMenuItem(Texts._("Bearbeiten"), contextUpdate_Click, image: Properties.Resources.btn_edit);
			}

			if (this.CopyData != null && this.modeIsEnabled(Classes.Types.CRUDMode.Update))
			{
				cm.AddMenuItem(Texts._("Kopieren"), contextCopy_Click);
				cm.AddMenuItem(Texts._("Kopieren in Zwischenablage"), copyClipboard_Click);
			}

			if (copyClipboard != null && this.modeIsEnabled(Classes.Types.CRUDMode.Create))
			{
				cm.AddMenuItem(Texts._("Einfügen aus Zwischenablage"), pasteClipboardCopy_Click);
			}

			if (this.modeIsEnabled(Classes.Types.CRUDMode.Delete))
			{
				cm.AddSeparator();

				cm.AddMenuItem(Texts._("Löschen"), contextDelete_Click, image: Properties.Resources.btn_delete);
			}

			this.updateEnabled();

			foreach (var item in this.toolStrip1.Items)
			{
				// Enabled buttons with text are mirrored into the menu, except those whose Tag
				// converts to 123456. Drop-down items must also be visible.
				if (item is ToolStripButton && Convert.ToInt64((item as ToolStripButton).Tag) != 123456 && (item as ToolStripButton).Enabled)
				{
					var tsb = item as ToolStripButton;
					if (!string.IsNullOrEmpty(tsb.Text))
					{
						cm.AddMenuItem(tsb.Text, toolStripItem_Click, tsb, tsb.Image);
					}
				}
				else
					if (item is ToolStripDropDownItem && Convert.ToInt64((item as ToolStripDropDownItem).Tag) != 123456 && (item as ToolStripDropDownItem).Enabled && (item as ToolStripDropDownItem).Visible)
				{
					var tsb = item as ToolStripDropDownItem;
					if (!string.IsNullOrEmpty(tsb.Text))
					{
						var mi = cm.AddMenuItem(tsb.Text, toolStripItem_Click, tsb, tsb.Image);
					}
				}
			}

			// Export entries appear only when the list is not empty, AutoExport is on and at least
			// one exporter exists.
			if (!this.Empty && AutoExport && Exporter.Count > 0)
			{
				cm.AddSeparator();
				cm.AddMenuItem(Texts._("Exportieren"), contextExport_Click);

				if (this.listView1.Tag is IPaginatedList)
				{
					cm.AddMenuItem(Texts._("Alle exportieren"), contextExportAll_Click);
				}

				if (this.Hierarchical)
                {
					cm.AddMenuItem(Texts._("Exportieren(inkl. Hierarchie)"), contextExport_Hierachical_Click);
				}

				foreach (var export in this.Exports)
				{
					// Each extra export shares contextExportAll_Click and passes its value as the
					// entry's tag.
					cm.AddMenuItem(export.Key, contextExportAll_Click, export.Value);
				}
			}

			//refresh Icon
			if (this.PopulateList != null)
			{
				cm.AddSeparator();
				cm.AddMenuItem(Texts._("Aktualisieren"), refreshExport_Click);
			}

			this.OnPopulateContextMenu(cm, this.SelectedDatas);

			// Offers removal when the first selected item is recent. Otherwise it offers adding
			// only if OnListItem gives that item a non-null Key, which re-sets its Tag and raises
			// ListItem again.
			if (this.Recents == true && this.KeyStore != null && this.SelectedItems.Any())
			{
				if (this.SelectedItems.First().GetRecent() == true)
				{
					cm.AddSeparatorIfNeeded();
					cm.AddMenuItem(Texts._("Aus Favoriten entfernen"), removeRecents_Click, this.SelectedDatas, null, null, false, "star_o");
				}
				else if (this.OnListItem(this.SelectedItems.First(), this.getDataFromListItem(this.SelectedItems.First(), Args.GetDataArgs.GetDataContext.Datas), this.Filter, this.breadcrumbNavigation1.CurrentPath, Args.ListItemArgs.ListItemContext.List).Key != null)
				{
					cm.AddSeparatorIfNeeded();
					cm.AddMenuItem(Texts._("Zu Favoriten hinzufügen"), addRecents_Click, this.SelectedDatas, null, null, false, "star");
				}
			}
		}
		#endregion

		/// <summary>
		/// Checks every item in the list.
		/// </summary>
		private void contextSelectAll_Click(object sender, EventArgs e)
		{
			this.CheckAll();
		}

		/// <summary>
		/// Opens the path of the current selection through OpenPath.
		/// </summary>
		private void contextOpenPath_Click(object sender, EventArgs e)
		{
			this.OpenPath();
		}
	}
}
