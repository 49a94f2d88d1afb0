/*
 * Carries both the request and the results of filling a list or running an import: paging, search,
 * sort column, path, the produced items and an empty-list message. A private CombinedProgress
 * merges one or more keyed progress parts into one percentage. Each Progress call pushes that
 * percentage to ProgressFunc when the callback is set. The parameterless Begin, End and Progress
 * calls use a key built from the current part count. The keyed overloads let a populator track
 * named parts, and Status simply forwards text to StatusFunc.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SELTARIX.Components.Classes;
using SELTARIX.Library;
using SELTARIX.Library.Classes;

namespace SELTARIX.Components.Args
{
    public class PopulateListEventArgs
    {
        /// <summary>
        /// Public field rather than property; it starts as Ascending unless a caller changes it.
        /// </summary>
        public SortOrder SortOrder = SortOrder.Ascending;

        public enum PopulateContext
        {
            List,
            Import
        }

        public PopulateContext Context { get; set; }
        public bool InThread { get; set; }

        public bool Aborted { get; set; }
        public bool Refresh { get; set; }
        public bool OpenPath { get; set; }

        public int PageIndex { get; set; }
        public int PageSize { get; set; }

        public string Search { get; set; }
        public object AdvancedSearch { get; set; }
        public ColumnHeader SortColumn { get; set; }
        public Worksheet Worksheet { get; set; }
        public IEnumerable<object> Items { get; set; }
        public List<ListViewItem> ListViewItems { get; set; }
        public object Selected { get; set; }

        /// <summary>
        /// Gets or sets the empty message to display.
        /// </summary>
        /// <value>The empty message.</value>
        public string EmptyMessage { get; set; }

        /// <summary>
        /// Gets or sets the index of the column where the empty message should appear.
        /// </summary>
        /// <value>The index of the empty column.</value>
        public int? EmptyColumnIndex { get; set; }

        public bool ClearAdvancedSearch { get; set; }
        public object Filter { get; set; }
        public object Path { get; set; }
        public object[] Pathes { get; set; }
        public Action<double> ProgressFunc { get; set; }
        public Action<string> StatusFunc { get; set; }
        public Signal AbortSignal { get; set; }
        public ListCheckboxes Recents { get; set; }
        public bool Recent { get; set; }

        /// <summary>
        /// Created and held only by this instance; its merged Percent is the only progress value
        /// reported outward.
        /// </summary>
        private CombinedProgress combinedProgress = new CombinedProgress();

        /// <summary>
        /// The first part's key is the part count converted to text, which is the same scheme the
        /// parameterless BeginProgress uses.
        /// </summary>
        public PopulateListEventArgs()
        {
            // Always have at least one progress bar!
            combinedProgress.BeginProgress(combinedProgress.Count.ToString());
        }

        /// <summary>
        /// Updates the part keyed by Count minus one, which is the same key EndProgress() closes.
        /// It then reports the merged Percent rather than the raw value. With no ProgressFunc set,
        /// the value is only recorded.
        /// </summary>
        public void Progress(double value)
        {
            combinedProgress.Progress((combinedProgress.Count - 1).ToString(), value);
            if (ProgressFunc != null)
                ProgressFunc(combinedProgress.Percent);
        }

        public void Status(string s)
        {
            if (StatusFunc != null)
                StatusFunc(s);
        }

        /// <summary>
        /// Opens a new part keyed by the current count as text. Pair it with EndProgress() so that
        /// later unkeyed Progress calls reach the intended part.
        /// </summary>
        public void BeginProgress()
        {
            combinedProgress.BeginProgress(combinedProgress.Count.ToString());
        }

        public void EndProgress()
        {
            combinedProgress.EndProgress((combinedProgress.Count - 1).ToString());
        }

        public void BeginProgress(string key)
        {
            combinedProgress.BeginProgress(key);
        }

        public void ClearProgress()
        {
            combinedProgress.Clear();
        }

        public void EndProgress(string key)
        {
            combinedProgress.EndProgress(key);
        }

        /// <summary>
        /// Updates the named part, then reports the merged Percent of all parts to ProgressFunc
        /// when it is set.
        /// </summary>
        public void Progress(string key, double value)
        {
            combinedProgress.Progress(key, value);
            if (ProgressFunc != null)
                ProgressFunc(combinedProgress.Percent);
        }

        /// <summary>
        /// Reads the merged percentage without invoking ProgressFunc.
        /// </summary>
        public double CalcTotalProgress()
        {
            return combinedProgress.Percent;
        }

        /// <summary>
        /// Scans Pathes and returns the last element that is a T, or null if none is. Pathes must
        /// be set first, since LastOrDefault throws on a null sequence.
        /// </summary>
        public T FindPath<T>() where T : class
        {
            return Pathes.LastOrDefault(m => m is T) as T;
        }
    }
}
