/*
 * Declares shared contracts and enums: shortcut items and the listener that looks them up, a
 * paginated list, input layout and state choices, and the modes the component delegates take. The
 * CRUD, data-direction and update-direction modes are short-backed enums nested in the static
 * Types class, so code names them as Types.CRUDMode and so on.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using SELTARIX.Components.Args;
using SELTARIX.Components.Components;
using SELTARIX.Components.Delegates;
using SELTARIX.Components.Interfaces;
using SELTARIX.Library;
using SELTARIX.Library.Classes;
using SELTARIX.Library.Extensions;
using SELTARIX.Locale;


namespace SELTARIX.Components.Interfaces
{
    #region Features Types

    public interface IShortcutItem
    {
        string Text { get; set; }
        bool Bold { get; set; }
        Image Image { get; set; }
        bool CanFavorite { get; }
        bool Favorite { get; }

        void PerformClick();
    }


    public interface IShortcutListener
    {
        /// <summary>
        /// text defaults to null, so callers may pass only the filter.
        /// </summary>
        IShortcutItem[] GetShortcutItems(string filter, string text = null);
    }

    #endregion Features Types
}
namespace SELTARIX.Components.Classes
{
    public delegate void FinishedEventHandler(object sender, FinishedEventArgs e);

    public interface IPaginatedList : IEnumerable
    {
        int PageIndex { get; set; }
        int PageSize { get; set; }
        int TotalCount { get; set; }
        int TotalPages { get; set; }

        bool HasPreviousPage { get; }

        bool HasNextPage { get; }
    }

    public enum InputMode
    {
        /// <summary>
        /// The Description attribute supplies the display text for each value, and that text can
        /// differ from the member name.
        /// </summary>
        [Texts.Description("Standard")]
        Standard,

        [Texts.Description("Erweitert")]
        Advanced
    }

    public enum InputOrientation
    {
        Horizontal,
        Vertical
    }

    public enum InputState
    {
        Primary,
        Secondary,
        Success,
        Danger,
        Warning,
        Info,
        Dark
    };

    public enum InputType
    {
        TextBox,
        CheckBox,
        RadioButton,
        ComboBox,
        DropDown,
        Custom,
        MarkupDropDown,
        Label,
        ListView,
        DropDownListView,
        Hidden,
        Separator,
        Button,
        InputTable,
        AttachedControl,
        Optional,
        Table,
        DateTimePicker
    }

    public static class Types
    {
        /// <summary>
        /// Backed by short, the values run from Create = 0 to Count = 7. Count therefore equals the
        /// number of members declared before it.
        /// </summary>
        public enum CRUDMode: short
        {
            Create,
            Update,
            Delete,
            View,
            OpenPath,
            None,
            Activate,
            Count
        }

        public enum DataDirection: short
        {
            FromListItem,
            ToListItem
        }

        public enum UpdateDirection: short
        {
            Read,
            Write,
            Clear,
            Prepare,
            Populate,
            Preload
        }
    }
}
