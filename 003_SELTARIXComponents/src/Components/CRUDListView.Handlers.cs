/*
 * Event handlers and UI-state helpers for a list control that lets the user create, edit, view and
 * delete items, page through them, search, quick-filter and keep named checkbox selections.
 * updateEnabled recomputes every toolbar button's enabled and visible state from the mode checks
 * and from the IPaginatedList kept in listView1.Tag, and most handlers call it after changing
 * state. Key, click and search handlers turn user input into Create, Edit, Delete, View or
 * Populate calls. Several handlers change the PopulateParams stored in
 * breadcrumbNavigation1.Current.Tag (sort, filter, checkbox list) and pass it back to Populate.
 * The loading and inUpdate counters make handlers ignore changes the code makes itself.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SELTARIX.Library;
using SELTARIX.Locale;
using SELTARIX.Components.Interfaces;
using SELTARIX.Components.Args;
using SELTARIX.Components.Classes;
using SELTARIX.Components.Delegates;
using System.Collections.Generic;
using System.IO;
using SELTARIX.Components.Extensions;
using SELTARIX.Components.Forms;
using static System.Windows.Forms.ListView;
using static SELTARIX.Components.Classes.Types;
using System.Linq;

namespace SELTARIX.Components.Components
{
	public partial class CRUDListView : UserControl, IModifyable
	{
		/// <summary>
		/// Returns early while ButtonCreate is still null, so it is safe to call before the buttons
		/// exist.
		/// </summary>
		protected void updateEnabled()
		{
			if (ButtonCreate == null)
				return;
			// toolStrip1.Tag works as a once-only flag, so custom tool strip items are added only
			// on the first call that has a PopulateToolStrip subscriber.
			if (toolStrip1.Tag == null && PopulateToolStrip != null)
			{
				toolStrip1.Tag = 1;
				OnPopulateToolStrip(toolStrip1);
			}
			// show/hide buttons by current mode
			if (PopulateToolStrip != null)
				OnUpdateMode(CRUDMode.View,
					new ModeEventArgs
					{
						ToolStrip = toolStrip1,
						Enabled = true
					},
					SelectedDataItems);
			// Enabled and Visible come from separate checks, so a button can be shown but greyed
			// out.
			ButtonCreate.Enabled = modeIsEnabled(CRUDMode.Create);
			ButtonEdit.Enabled = modeIsEnabled(CRUDMode.Update);
			ButtonView.Enabled = modeIsEnabled(CRUDMode.View);
			ButtonDelete.Enabled = modeIsEnabled(CRUDMode.Delete);
			ButtonCreate.Visible = modeIsVisible(CRUDMode.Create);
			ButtonView.Visible = modeIsVisible(CRUDMode.View);
			ButtonEdit.Visible = modeIsVisible(CRUDMode.Update);
			ButtonDelete.Visible = modeIsVisible(CRUDMode.Delete);
			// The advanced search buttons appear only when the search panel has inputs; saving a
			// search also needs a SaveSearch subscriber.
			btnAdvancedSearch.Visible = inputTable1.Inputs.Count > 0;
			btnSaveAdvancedSearch.Visible = inputTable1.Inputs.Count > 0 && SaveSearch != null;
			btnCheckBoxesAll.Enabled = !(Filter is ListCheckboxes);
			// The default list, created in initCheckBoxes, cannot be deleted, and with no
			// selection the delete button is disabled too.
			btnDeleteCheckbox.Enabled = cbCheckBoxes.SelectedItem != null && !(cbCheckBoxes.SelectedItem as ListCheckboxes).Default;
			// Every paging control depends on this flag, and the && short-circuits below stop the
			// null casts from being dereferenced when the list is not paginated.
			var isListView = (listView1.Tag as IPaginatedList) != null;
			PagesSeparator.Visible = (modeIsVisible(CRUDMode.Create) || modeIsVisible(CRUDMode.Update) || modeIsVisible(CRUDMode.Delete)) && isListView;
			PagesSeparator2.Visible = isListView;
			PagesSeparator3.Visible = isListView;
			pagesLabel.Visible = isListView;
			totalCountLabel.Visible = isListView;
			LabelPages.Visible = isListView;
			ButtonNextPage.Visible = isListView;
			ButtonPrevPage.Visible = isListView;
			cbPageSizes.Visible = isListView;
			LabelPages.Enabled = isListView && (listView1.Tag as IPaginatedList).TotalCount > 0;
			pagesLabel.Enabled = isListView && (listView1.Tag as IPaginatedList).TotalCount > 0;
			totalCountLabel.Enabled = isListView && (listView1.Tag as IPaginatedList).TotalCount > 0;
			ButtonNextPage.Enabled = isListView && (listView1.Tag as IPaginatedList).HasNextPage;
			ButtonPrevPage.Enabled = isListView && (listView1.Tag as IPaginatedList).HasPreviousPage;
			// The whole toolbar is hidden unless ShowToolBar is set and at least one mode button,
			// custom item or pager has something to show.
			toolStrip1.Visible = ShowToolBar && (modeIsVisible(CRUDMode.Create) || modeIsVisible(CRUDMode.Update) || modeIsVisible(CRUDMode.Delete) || PopulateToolStrip != null || isListView);
			// The separator only divides Create/Update from Delete; for example, with only Delete
			// visible it stays hidden.
			deleteSeparator.Visible = (modeIsVisible(CRUDMode.Create) || modeIsVisible(CRUDMode.Update)) && modeIsVisible(CRUDMode.Delete);
			if (MarkupViewer != null)
				MarkupViewer.CanReload = SelectedDataItems.Length > 0;
			// Subscribers are notified last, so they see the final button states.
			OnUpdateEnabled();
		}

		/// <summary>
		/// Rebuilds one quick-search button per word on each call, so the old buttons are removed
		/// first.
		/// </summary>
		protected void updateSearchWords()
		{
			tsSearchWords.Items.Clear();
			if (searchWords != null)
			{
				foreach (var word in searchWords)
				{
					var button = new ToolStripButton();
					button.Text = word;
					button.Click += (s, e) =>
					{
						// On the first word click the typed text is cleared; tsSearchWords.Tag is
						// never reset here, so later clicks append to it. For example, clicking
						// "a" then "b" searches for "a b".
						if (tsSearchWords.Tag == null)
							searchTextBox.Text = "";
						tsSearchWords.Tag = true;
						searchTextBox.Text = Strings.strCombine(searchTextBox.Text, button.Text, " ");
						btnSearch.PerformClick();
					};
					tsSearchWords.Items.Add(button);
				}
			};
			// The strip is hidden both when searchWords is null and when it is empty.
			tsSearchWords.Visible = searchWords != null && searchWords.Any();
		}

		// external update (for example after an edit)
		public void UpdateButtons()
		{
			updateEnabled();
		}

		protected void initCheckBoxes()
		{
			// Raising loading stops cbCheckBoxes_SelectedIndexChanged from repopulating while the
			// initial selection is set.
			loading++;
			tsCheckBoxes.Visible = true;
			cbCheckBoxes.DropDownStyle = ComboBoxStyle.DropDownList;
			// Index 0 is the placeholder for creating a new list and index 1 is the default list;
			// other handlers fall back to index 1.
			cbCheckBoxes.Items.Add(new ListCheckboxes(Texts._("<Neu>"), null));
			// only the "Default" checkbox list is automatically created
			cbCheckBoxes.Items.Add(new ListCheckboxes(Texts._("Standard"), true, null));
			cbCheckBoxes.SelectedItem = cbCheckBoxes.Items[1];
			updateCheckBoxes();
			updateEnabled();
			loading--;
		}

		protected void updateCheckBoxes()
		{
			// The count label is maintained only when advanced checkboxes are on.
			if (!advancedCheckboxes)
				return;
			var lcb = cbCheckBoxes.SelectedItem as ListCheckboxes;
			lblCheckCount.Text = lcb.Keys.Count.ToString();
		}

		protected void updatePages()
		{
			var l = listView1.Tag as IPaginatedList;
			if (l != null)
			{
				// PageIndex is zero-based and is shown one-based; Math.Max keeps an empty result
				// from reading "0 pages", so PageIndex 0 with TotalPages 0 displays "Seite 1/1".
				pagesLabel.Text = Texts.Format("Seite {0}/{1}", (l.PageIndex + 1), Math.Max(1, l.TotalPages));
				totalCountLabel.Text = "(" + Texts.Format("{0}", l.TotalCount) + ")";
			}
		}

		private void listView1_SelectedIndexChanged(object sender, EventArgs e)
		{
			OnSelectionChanged();
			updateEnabled();
		}

		private void ButtonCreate_Click(object sender, EventArgs e)
		{
			Create(null, null);
		}

		private void ButtonEdit_Click(object sender, EventArgs e)
		{
			Edit(null, false, true);
		}

		private void ButtonDelete_Click(object sender, EventArgs e)
		{
			Delete(true);
		}

		private void listView1_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (loading > 0)
				return;
			// Every shortcut is a separate if on a distinct character, and each sets Handled so
			// the ListView's own type-ahead does not run.
			if (e.KeyChar == 'o' && hierarchical && ShowSearch)
			{
				e.Handled = true;
				diveIntoPath();
			}
			if (e.KeyChar == 'g')
			{
				var h = listView1.Tag as IPaginatedList;
				if (h != null && h.TotalCount > 1)
				{
					e.Handled = true;
					gotoPage(h);
				}
			}
			// Character 8 is Backspace, which steps back one path level.
			if (e.KeyChar == 8 && hierarchical && CurrentPath != null)
			{
				e.Handled = true;
				PrevPath();
			}
			// Enter starts an edit unless Ctrl is held; the inMode check stops a second edit from
			// starting while one is already running.
			if (e.KeyChar == '\r' && modeIsEnabled(CRUDMode.Update) && !Control.ModifierKeys.HasFlag(Keys.Control))
			{
				e.Handled = true;
				if (!inMode[(int)CRUDMode.Update])
					Edit(null, false, false);
			}
			if (e.KeyChar == '+' && listView1.Tag is IPaginatedList)
			{
				e.Handled = true;
				NextPage();
			}
			if (e.KeyChar == '-' && listView1.Tag is IPaginatedList)
			{
				e.Handled = true;
				PreviousPage();
			}
		}

		private void listView1_KeyUp(object sender, KeyEventArgs e)
		{
			if (loading > 0)
				return;
			if (e.KeyCode == Keys.Insert && modeIsEnabled(CRUDMode.Create))
				Create(null, null);
			// The focus check keeps a Delete pressed in another child control from deleting list
			// items.
			if (e.KeyCode == Keys.Delete && modeIsEnabled(CRUDMode.Delete) && SelectedItems.Length > 0 && listView1.Focused)
				Delete(true);
			// Ctrl+F jumps to the search box when the search panel is visible; otherwise it
			// toggles the quick filter bar.
			if (e.KeyCode == Keys.F && pnlSearch.Visible && e.Modifiers.HasFlag(Keys.Control))
			{
				searchTextBox.Focus();
				searchTextBox.SelectAll();
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.F && e.Modifiers.HasFlag(Keys.Control))
			{
				e.Handled = true;
				ShowFilter = !ShowFilter;
				if (ShowFilter && !filterTextBox.Focused)
					filterTextBox.Focus();
			}
			// Ctrl+C creates a new item from the copy returned by the CopyData handler for the
			// selection.
			if (e.KeyCode == Keys.C && e.Modifiers.HasFlag(Keys.Control) && CopyData != null && SelectedDatas.Length > 0)
				Create(OnCopyData(SelectedData, new CRUDEventArgs()), null);
			if (e.KeyCode == Keys.F2 && Control.ModifierKeys.HasFlag(Keys.Control) && SelectedDatas.Length > 0)
			{
				using (var frm = new SELTARIX.Components.Forms.FormPropertyGrid())
				{
					frm.Execute(SelectedDatas);
				}
			}
			if (e.KeyCode == Keys.F5 && PopulateList != null)
			{
				Repopulate();
				e.Handled = false;
			}
			if (e.KeyCode == Keys.F6)
			{
				Preview();
				e.Handled = false;
			}
			// Extra shortcuts are looked up by key name plus Ctrl state, for example "F7-True" for
			// Ctrl+F7.
			if (keyFuncs.ContainsKey(e.KeyCode.ToString() + "-" + e.Control.ToString()))
			{
				keyFuncs[e.KeyCode.ToString() + "-" + e.Control.ToString()]();
				e.Handled = false;
			}
		}

		/// <summary>
		/// Passes the current selection to the preview handler together with the path, search text
		/// and advanced search values.
		/// </summary>
		public void Preview()
		{
			OnPreviewData(this, SelectedDatas,
				new CRUDEventArgs
				{
					Path = breadcrumbNavigation1.CurrentPath,
					Pathes = breadcrumbNavigation1.Pathes,
					Search = SearchText,
					AdvancedSearch = getAdvancedSearch()
				});
		}

		/// <summary>
		/// Same as Preview(), but for caller-supplied data.
		/// </summary>
		public void Preview(object[] data)
		{
			OnPreviewData(this, data,
				new CRUDEventArgs
				{
					Path = breadcrumbNavigation1.CurrentPath,
					Pathes = breadcrumbNavigation1.Pathes,
					Search = SearchText,
					AdvancedSearch = getAdvancedSearch()
				});
		}

		public void Repopulate(Action finished = null)
		{
			// A null Tag means no PopulateParams exist yet for this path, so a fresh populate
			// starts at page 0; otherwise the stored parameters are reused.
			if (breadcrumbNavigation1.Current.Tag == null)
				Populate(0, null, true, true, finished);
			else
				Populate(breadcrumbNavigation1.Current.Tag as PopulateParams, true, finished);
		}

		private void listView1_ItemActivate(object sender, EventArgs e)
		{
			if (loading > 0)
				return;
			// Handlers are tried in priority order, and the first one that applies ends the
			// activation: open path, Activate, Edit, View, the ItemActivate event, then open path
			// again.
			if (hierarchical && modeIsEnabled(CRUDMode.Activate))
			{
				// A click within 30 pixels of the control's left edge, or Ctrl held, opens the
				// path instead of the item.
				if (PointToClient(Cursor.Position).X < 30 || Control.ModifierKeys.HasFlag(Keys.Control))
				{
					OpenPath();
					return;
				}
			}
			if (Activate(null))
				return;
			if (modeIsEnabled(CRUDMode.Update) && !Control.ModifierKeys.HasFlag(Keys.Control))
			{
				Edit(null, true, false);
				return;
			}
			if (View(null))
				return;
			if (ItemActivate != null)
				ItemActivate(this, e);
			else if (hierarchical && modeIsEnabled(CRUDMode.Activate))
			{
				OpenPath();
			}
		}

		private void btnPrevPage_Click(object sender, EventArgs e)
		{
			PreviousPage();
		}

		private void ButtonNextPage_Click(object sender, EventArgs e)
		{
			NextPage();
		}

		private void button1_Click(object sender, EventArgs e)
		{
			// With searchInRoot, a search always starts from the first breadcrumb path instead of
			// the current folder.
			if (searchInRoot)
				CurrentPath = breadcrumbNavigation1.Pathes.First();
			// OnSearchClicked can transform the typed text before it is used to populate page 0.
			Populate(0, OnSearchClicked(searchTextBox.Text), true, false);
			searchTextBox.Focus();
		}

		protected virtual void OnModified()
		{
			if (Modified != null)
				Modified(this, new ModifiedArgs());
			// After notifying listeners, each filter button is passed back to UpdateFilter with
			// its Tag as the filter, so subscribers can refresh it.
			foreach (var e in tsFilter.Items)
				if (e is ToolStripButton)
					onUpdateFilter((e as ToolStripButton).Tag, e);
		}

		public event ModifiedHandler Modified;

		private void searchTextBox_TextChanged(object sender, EventArgs e)
		{
			if (immediateSearch)
			{
				lock (tmrImmediateSearch)
				{
					// Turning the timer off and on again restarts its countdown, so the search
					// runs only after typing pauses.
					tmrImmediateSearch.Enabled = false;
					tmrImmediateSearch.Enabled = true;
				}
			}
		}

		private void searchTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			// Down arrow moves focus from the search box into the list.
			if (e.KeyCode == Keys.Down)
				listView1.Focus();
			if (e.KeyCode == Keys.F && UpdateVarSearchPanel != null && e.Modifiers.HasFlag(Keys.Control))
			{
				btnAdvancedSearch.PerformClick();
				e.Handled = true;
			}
		}

		private void ButtonView_Click(object sender, EventArgs e)
		{
			View(null);
		}

		private void listView1_DrawItem(object sender, DrawListViewItemEventArgs e)
		{
			if (DrawItem != null)
				DrawItem(this, e.Item, e.Item.Tag, e);
			// DrawDefault is set after the DrawItem subscribers run, so default drawing still
			// happens.
			e.DrawDefault = true;
		}

		private void queueWorkerFinished(object sender, FinishedEventArgs e)
		{
		}

		private void listView1_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
		{
			e.DrawDefault = true;
		}

		private void listView1_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
			// inUpdate is raised while the code sets check states itself, so those changes are not
			// reported as user checks.
			if (inUpdate > 0)
				return;
			var data = getDataFromListItem(e.Item, GetDataArgs.GetDataContext.Datas);
			OnCheckedData(data, e.Item.Checked, new CRUDEventArgs { Item = e.Item });
			// The item is re-rendered only when data could be resolved for it.
			if (data != null)
				OnListItem(e.Item, data, Filter, breadcrumbNavigation1.CurrentPath, ListItemArgs.ListItemContext.List, false);
		}

		private void tmrPreview_Tick(object sender, EventArgs e)
		{
			// The timer is one-shot; the data to preview is handed over through its Tag.
			tmrPreview.Enabled = false;
			OnPreviewData(this, tmrPreview.Tag as object[], new CRUDEventArgs());
		}

		private void breadcrumbNavigation1_PathChanged(object sender, EventArgs args)
		{
			// Same branching as Repopulate, with a different flag, when the user navigates the
			// breadcrumb.
			if (breadcrumbNavigation1.Current.Tag == null)
				Populate(0, null, true, false);
			else
				Populate(breadcrumbNavigation1.Current.Tag as PopulateParams, false);
		}

		private void listView1_DoubleClick(object sender, EventArgs e)
		{
		}

		private void CRUDListView_Load(object sender, EventArgs e)
		{
			updateMultiSelectListview();
			// The search panel is built only once; if inputs already exist, it is not rebuilt.
			if (showSearch && inputTable1.Inputs.Count == 0)
				onPopulateSearchPanel();
			updatePageSizes();
			updateListView();
		}

		private void onPopulateSearchPanel()
		{
			var path = breadcrumbNavigation1.Current.Path;
			var pathes = breadcrumbNavigation1.Pathes;
			var args = new CRUDEventArgs { Path = path, Pathes = pathes };
			// The subscriber fills inputTable1; if it adds nothing, no advanced search panel is
			// set up.
			if (PopulateSearchPanel != null)
				PopulateSearchPanel(this, inputTable1, args);
			if (inputTable1.Inputs.Count > 0)
			{
				// data is captured by the Clear button's closure and filled only by the Read step
				// below, so the button sees the current search object.
				var data = default(object[]);
				inputTable1.Inputs.AddStringWithTextBox(searchTextBox, "Search", null, null, null, null, false, null, null, true);
				// The Clear button goes into the last column, and only when the table has more
				// than one column.
				if (inputTable1.Columns.Count > 1)
					inputTable1.Inputs.AddButton("Clear", null, Texts._("Filter löschen"),
						(s, e) =>
						{
							if (data != null)
							{
								// Clearing replaces the search object with a new instance of its
								// own type, which requires a parameterless constructor, and then
								// pushes it to the inputs.
								data = new object[] { Activator.CreateInstance(data[0].GetType()) };
								onUpdateVarSearchPanel(UpdateDirection.Prepare, ref data);
								onUpdateVarSearchPanel(UpdateDirection.Read, ref data);
								searchTextBox.Text = "";
								btnSearch.PerformClick();
							}
						}
						, 20, 20, null, null, null, inputTable1.Columns.Count - 1, null, null, FlatStyle.Flat, null);
				inputTable1.Realize();
				// A Height set by the PopulateSearchPanel subscriber takes priority over the
				// measured table height plus a 12-pixel margin.
				if (args.Height == null)
					pnlAdvancedSearch.Height = inputTable1.BoundingBox.Height + 12;
				else
					pnlAdvancedSearch.Height = args.Height.Value;
				onUpdateVarSearchPanel(UpdateDirection.Prepare, ref data);
				onUpdateVarSearchPanel(UpdateDirection.Read, ref data);
				// The search object read from the inputs is kept in the panel's Tag.
				pnlAdvancedSearch.Tag = data;
				updateEnabled();
			}
		}

		private void onUpdateVarSearchPanel(UpdateDirection direction, ref object[] data)
		{
			// With no inputs there is nothing to prepare or read, so the callback is skipped.
			if (inputTable1.Inputs.Count == 0)
				return;
			if (UpdateVarSearchPanel != null)
				UpdateVarSearchPanel(this, direction, ref data, new UpdateVarArgs { InputTable = inputTable1 });
		}

		private void onUpdateFilter(object filter, object component)
		{
			if (UpdateFilter != null)
				UpdateFilter(this, filter, component);
		}

		/// <summary>
		/// Items are never removed: non-matches are greyed out in silver, and items whose sub-item
		/// text contains the term, compared case-insensitively, keep the normal colour. For
		/// example, "ab" matches "xAbc".
		/// </summary>
		private void filterList(string s)
		{
			// The term is kept in the Tag so that F3 in filterTextBox_KeyDown can find the next
			// match.
			filterTextBox.Tag = string.IsNullOrEmpty(s) ? null : s;
			filterTextBox.BackColor = SystemColors.Window;
			if (string.IsNullOrEmpty(s))
			{
				filterBuffer = null;
				// show all items
				beginUpdate();
				foreach (ListViewItem item in listView1.Items)
					item.ForeColor = listView1.ForeColor;
				endUpdate();
			}
			else
			{
				//clear selections
				beginUpdate();
				ListViewItem first = null;
				foreach (ListViewItem item in listView1.Items)
				{
					// hide by default
					item.ForeColor = Color.Silver;
					item.Selected = false;
					item.Focused = false;
					// test each sub item of current item
					foreach (ListViewItem.ListViewSubItem subItem in item.SubItems)
						if (subItem.Text.ToUpper().Contains(s.ToUpper()))
						{
							if (first == null)
								first = item;
							item.ForeColor = listView1.ForeColor;
							break;
						}
				}
				endUpdate();
				// The first match is selected and scrolled into view; if nothing matches, the box
				// turns red.
				if (first != null)
				{
					first.Selected = true;
					first.Focused = true;
					first.EnsureVisible();
				}
				else
					filterTextBox.BackColor = Color.Red;
			}
		}

		private void filterTextBox_TextChanged(object sender, EventArgs e)
		{
			filterList(filterTextBox.Text);
		}

		private void filterTextBox_KeyPress(object sender, KeyPressEventArgs e)
		{
		}

		private void filterTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyData == Keys.Escape)
			{
				e.Handled = true;
				ShowFilter = false;
			}
			else
			if (e.KeyData == Keys.F3 && filterTextBox.Tag != null)
			{
				// search next
				bool found = false;
				// Starts after the currently selected item and deselects the items it passes; the
				// search does not wrap around, and if nothing was selected, it goes straight to
				// the end message.
				foreach (ListViewItem item in listView1.Items)
				{
					if (found)
						foreach (ListViewItem.ListViewSubItem subItem in item.SubItems)
							if (subItem.Text.ToUpper().Contains(Convert.ToString(filterTextBox.Tag).ToUpper()))
							{
								item.Selected = true;
								item.Focused = true;
								item.EnsureVisible();
								return;
							}
					if (item.Selected)
						found = true;
					item.Selected = false;
				}
				MessageBox.Show(Texts._("Das Ende der Suche wurde erreicht."));
			}
		}

		private void listView1_KeyDown(object sender, KeyEventArgs e)
		{
			// Ctrl+Left/Right cycles through the filter buttons with wraparound; for example, with
			// three buttons and index 2 checked, Right selects index 0.
			if (tsFilter.Visible && !e.KeyData.HasFlag(Keys.Delete))
				if (e.KeyData.HasFlag(Keys.Right) || e.KeyData.HasFlag(Keys.Left))
					if (e.Modifiers.HasFlag(Keys.Control))
					{
						e.Handled = true;
						for (int i = 0; i < tsFilter.Items.Count; i++)
							if (((tsFilter.Items[i] as ToolStripButton)).Checked)
							{
								if (e.KeyData.HasFlag(Keys.Right))
								{
									if (i == tsFilter.Items.Count - 1)
										Filter = tsFilter.Items[0].Tag;
									else
									{
										Filter = tsFilter.Items[i + 1].Tag;
									}
								}
								else
								if (i == 0)
									Filter = tsFilter.Items[tsFilter.Items.Count - 1].Tag;
								else
								{
									Filter = tsFilter.Items[i - 1].Tag;
								}
								(breadcrumbNavigation1.Current.Tag as PopulateParams).Filter = Filter;
								Populate(breadcrumbNavigation1.Current.Tag as PopulateParams, false);
								return;
							}
					}
		}

		private void button2_Click(object sender, EventArgs e)
		{
			// If an abort signal exists, only that signal is set; otherwise the running populate
			// worker is asked to stop under its lock, and the loading indicator is hidden.
			if (abortSignal != null)
			{
				abortSignal.Set();
				return;
			}
			lock (currentPopulateWorkerLock)
			{
				currentPopulateWorker.RequestStop();
				btnAbort.Enabled = false;
			}
			hideLoading();
		}

		private void button2_Click_1(object sender, EventArgs e)
		{
			ShowFilter = false;
		}

		private void btnAdvancedSearch_Click(object sender, EventArgs e)
		{
			ShowAdvancedSearch = !ShowAdvancedSearch;
		}

		private void btnSaveAdvancedSearch_Click(object sender, EventArgs e)
		{
			OnSaveSearch();
		}

		private void listView1_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			var pp = breadcrumbNavigation1.Current.Tag as PopulateParams;
			// Clicking a new column sorts it ascending, and clicking the same column again toggles
			// the order; clicking column 2 twice gives Ascending, then Descending.
			if (pp.SortColumn == null || pp.SortColumn.DisplayIndex != e.Column)
			{
				pp.SortColumn = listView1.Columns[e.Column];
				pp.SortOrder = SortOrder.Ascending;
			}
			else
			if (pp.SortOrder == SortOrder.Ascending)
				pp.SortOrder = SortOrder.Descending;
			else
				pp.SortOrder = SortOrder.Ascending;
			listView1.SetSortIcon(e.Column, pp.SortOrder);
			Populate(pp, true);
		}

		private void toolStripButton1_Click(object sender, EventArgs e)
		{
			var lcb = cbCheckBoxes.SelectedItem as ListCheckboxes;
			// After confirmation, every key of the selected list is cleared and saved to the key
			// store if there is one, and the list is repopulated with the emptied selection.
			if (MessageBox.Show(Texts.Format("Auswahl wirklich entfernen in {0}", lcb.Name), Texts._("Frage"),
				MessageBoxButtons.YesNo) != DialogResult.Yes)
				return;
			lcb.Keys.Clear();
			if (keyStore != null)
				lcb.Save(keyStore);
			updateCheckBoxes();
			updateEnabled();
			var pp = breadcrumbNavigation1.Current.Tag as PopulateParams;
			pp.CheckBoxes = cbCheckBoxes.SelectedItem as ListCheckboxes;
			Populate(pp, false);
		}

		private void btnNewSelection_Click(object sender, EventArgs e)
		{
		}

		private void toolStripButton2_Click(object sender, EventArgs e)
		{
			var lcb = cbCheckBoxes.SelectedItem as ListCheckboxes;
			// Deletes the selected list from the store and from the combo box, then falls back to
			// index 1, the default list.
			if (MessageBox.Show(Texts.Format("Liste {0} wirklich löschen", lcb.Name), Texts._("Frage"),
				MessageBoxButtons.YesNo) != DialogResult.Yes)
				return;
			if (keyStore != null)
				lcb.Delete(keyStore);
			cbCheckBoxes.Items.Remove(lcb);

			cbCheckBoxes.SelectedIndex = 1;
			updateCheckBoxes();
			updateEnabled();
		}

		private void cbCheckBoxes_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (loading > 0)
				return;
			// A list whose Keys is null stands for "create a new list". The selection is first
			// moved back to the default with loading raised, so this handler does not run again
			// during that change.
			if ((cbCheckBoxes.SelectedItem as ListCheckboxes).Keys == null)
			{
				loading++;
				cbCheckBoxes.SelectedIndex = 1;
				loading--;
				using (var frm = new FormInputDialog(null))
				{
					var s = frm.Execute(Texts._("Name"), "");
					if (!string.IsNullOrEmpty(s))
					{
						var lcb = new ListCheckboxes(s, false, null);
						if (keyStore != null)
							lcb.Save(keyStore);
						cbCheckBoxes.Items.Add(lcb);
						// Selecting the newly added list raises this handler again, with loading
						// at zero.
						cbCheckBoxes.SelectedIndex = cbCheckBoxes.Items.Count - 1;
					}
				}
			}
			updateCheckBoxes();
			updateEnabled();
			var pp = breadcrumbNavigation1.Current.Tag as PopulateParams;
			pp.CheckBoxes = cbCheckBoxes.SelectedItem as ListCheckboxes;
			// The current filter is stored along with the list so the repopulate keeps both.
			pp.Filter = Filter;
			Populate(pp, false);
		}

		private void cbCheckBoxes_DropDown(object sender, EventArgs e)
		{
			// Saved lists are loaded from the key store lazily, on the first drop-down only;
			// "Standard" is skipped because initCheckBoxes already adds it.
			if (cbCheckBoxes.Tag != null)
				return;
			cbCheckBoxes.Tag = true;
			if (keyStore != null)
				foreach (var n in keyStore.GetValues().Where(m => m != "Standard"))
					cbCheckBoxes.Items.Add(new ListCheckboxes(n, false, keyStore));
		}

		private void btnSaveCheckboxes_Click(object sender, EventArgs e)
		{
			var lcb = cbCheckBoxes.SelectedItem as ListCheckboxes;
			var sfd = new SaveFileDialog();
			sfd.Title = Texts._("Auswahl speichern");
			// The file extension is the control's Name in lower case; for example, a control named
			// "Customers" uses "*.customers".
			sfd.Filter = Texts._("Auswahl") + "|*." + Name.ToLower();
			sfd.FileName = lcb.Name + "." + Name.ToLower();
			if (sfd.ShowDialog() != DialogResult.OK)
				return;
			lcb.Save(sfd.FileName);
		}

		private void btnLoadCheckboxes_Click(object sender, EventArgs e)
		{
			var lcb = cbCheckBoxes.SelectedItem as ListCheckboxes;
			var ofd = new OpenFileDialog();
			ofd.Title = Texts._("Auswahl laden");
			ofd.Filter = Texts._("Auswahl") + "|*." + Name.ToLower();
			ofd.FileName = lcb.Name + "." + Name.ToLower();
			if (ofd.ShowDialog() != DialogResult.OK)
				return;
			// A loaded selection replaces the current list's keys, is saved back to the key store,
			// and the list is repopulated to show it.
			lcb.Load(ofd.FileName);
			if (keyStore != null)
				lcb.Save(keyStore);
			updateCheckBoxes();
			updateEnabled();
			var pp = breadcrumbNavigation1.Current.Tag as PopulateParams;
			pp.CheckBoxes = cbCheckBoxes.SelectedItem as ListCheckboxes;
			pp.Filter = Filter;
			Populate(pp, false);
		}
	}
}
