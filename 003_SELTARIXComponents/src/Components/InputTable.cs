/*
 * Generates an edit form from a list of field descriptors and keeps it in step with a data object.
 * Realize turns each field into a control, gathers controls into rows keyed by group and row name,
 * and places grouped rows inside collapsible group rows. Relayout then stacks the visible rows
 * below the optional filter box. UpdateVar walks every realized field for Read, Clear or Write,
 * routing values through the field's hooks or the default getValue, setValue and convert. On Write
 * it checks constraints before storing. A loading counter, raised while the code itself fills
 * controls, stops refresh and resize layout and keeps nullable selectors from being cleared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using SELTARIX.Components.Args;
using SELTARIX.Components.Classes;
using SELTARIX.Components.Classes.FontAwesome;
using SELTARIX.Components.Collections;
using SELTARIX.Components.Delegates;
using SELTARIX.Components.Interfaces;
using SELTARIX.Locale;
using static SELTARIX.Components.Classes.Types;

namespace SELTARIX.Components.Components
{
    /// <summary>
    /// Builds a form from InputField descriptors (EditFormGenerator SDK). Realize creates one
    /// control per field and puts it into a row (fields with the same Row share one) and rows of
    /// a group into a collapsible section; Relayout stacks them. UpdateVar moves the values
    /// between a data object and the controls, through the fields' Bind, UpdateVar and ConvertVar,
    /// and checks their constraints on Write. The filter box narrows the rows to matching fields.
    /// </summary>
    public partial class InputTable : UserControl, IModifyable
    {
        /// <summary>
        /// Top-level rows in display order: control rows without a group, plus one group row per
        /// group. Rows that belong to a group live in that group row's Controls, not here. Realize
        /// disposes and rebuilds this list.
        /// </summary>
        protected List<InputTableRow> rows = new List<InputTableRow>();
        /// <summary>
        /// Nesting counter raised by BeginLoading and lowered by EndLoading. While it is above
        /// zero, refresh returns at once, OnResize skips Relayout, and onModified leaves the
        /// nullable selector alone.
        /// </summary>
        protected int loading;
        /// <summary>
        /// Backing field of Filter. applyFilter and Relayout read it directly.
        /// </summary>
        protected bool filter;
        protected bool mouseHover;
        /// <summary>
        /// Runs only while MouseHover is on, and is disposed in Dispose.
        /// </summary>
        protected Timer statesTimer;

        public InputTable()
        {
            Inputs = new InputFieldCollection();
            Inputs.InputTable = this;
            Groups = new InputGroupCollection();
            AutoScroll = true;
            AutoConstraints = true;
            FirstLabelBold = true;
            // Default spacing of 4 pixels around each control of a row.
            Offset = 4;

            // Always created and docked on top, but hidden until Filter is set. Every text change
            // reruns applyFilter, which relays out the rows.
            FilterTextBox = new System.Windows.Forms.TextBox();
            FilterTextBox.Dock = DockStyle.Top;
            FilterTextBox.Visible = false;
            FilterTextBox.TextChanged += (s, e) => applyFilter();
            Controls.Add(FilterTextBox);

            // The rows' hover colour follows the mouse by polling, as InputTableRow.UpdateStates
            // expects.
            statesTimer = new Timer();
            // At 100 ms the rows are polled up to ten times a second. The timer starts disabled,
            // and only the MouseHover setter turns it on.
            statesTimer.Interval = 100;
            statesTimer.Tick += (s, e) => rows.ForEach(m => m.UpdateStates(this));
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public InputFieldCollection Inputs { get; private set; }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public InputGroupCollection Groups { get; private set; }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.Windows.Forms.TextBox FilterTextBox { get; private set; }

        /// <summary>
        /// The area the rows cover after the last Relayout.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Rectangle BoundingBox { get; protected set; }

        public bool AlternateBackground { get; set; }

        /// <summary>
        /// When set, UpdateVar checks the fields' Constraints on Write.
        /// </summary>
        public bool AutoConstraints { get; set; }

        public bool FirstLabelBold { get; set; }

        public bool ForwardWheelMessage { get; set; }

        /// <summary>
        /// When a list is given, every field the user modifies is added to it.
        /// </summary>
        public List<InputField> ModifiedInputs { get; set; }

        /// <summary>
        /// Rows change their background while the mouse is over them.
        /// </summary>
        public new bool MouseHover
        {
            get { return mouseHover; }
            set
            {
                mouseHover = value;
                // Enabling the timer is what starts the polling; clearing MouseHover stops it.
                statesTimer.Enabled = value;
            }
        }

        /// <summary>
        /// The space around each control of a row.
        /// </summary>
        public int Offset { get; set; }

        /// <summary>
        /// Group sections follow the ungrouped rows, sorted by caption.
        /// </summary>
        public bool SortGroups { get; set; }

        /// <summary>
        /// Rows that are lower than the table are centred vertically.
        /// </summary>
        public bool VerticalCenter { get; set; }

        /// <summary>
        /// Shows the filter box; its text narrows the rows to the fields and groups whose texts
        /// contain it.
        /// </summary>
        public bool Filter
        {
            get { return filter; }
            set
            {
                filter = value;
                FilterTextBox.Visible = value;
                // Rerun even when hiding the box: with filter false the filter text counts as
                // empty, so every field matches again.
                applyFilter();
            }
        }

        public event ModifiedHandler Modified;

        /// <summary>
        /// The control of a realized field.
        /// </summary>
        public object this[InputField field]
        {
            // Null before Realize, and for fields that got no control.
            get { return field.Control; }
        }

        public void BeginLoading()
        {
            // Calls nest and must be paired with EndLoading, which also pairs SuspendLayout with
            // ResumeLayout.
            loading++;
            SuspendLayout();
        }

        public void EndLoading(bool performLayout)
        {
            // Clamped so an unmatched EndLoading leaves the counter at zero. A negative value
            // would make the loading == 0 checks in onModified and OnResize fail.
            loading = Math.Max(0, loading - 1);
            ResumeLayout(performLayout);
        }

        /// <summary>
        /// Creates the controls, rows and group sections for the fields in Inputs, replacing
        /// those of an earlier call.
        /// </summary>
        public void Realize()
        {
            // Paired with EndLoading(false) near the end, so no layout runs until applyFilter
            // positions the rows.
            BeginLoading();
            // Attached controls belong to the caller. They are taken out of their old rows before
            // those rows are disposed, because disposing a WinForms control also disposes its
            // child controls.
            foreach (var field in Inputs.Where(m => m.InputType == InputType.AttachedControl && m.AttachedControl != null && m.AttachedControl.Parent is InputTableRow))
                field.AttachedControl.Parent.Controls.Remove(field.AttachedControl);
            foreach (var row in rows)
            {
                Controls.Remove(row);
                row.Dispose();
            }
            // groupRows and namedRows are local, so rows are shared only among fields of this one
            // call.
            rows.Clear();

            var groupRows = new Dictionary<InputGroup, InputTableGroupRow>();
            var namedRows = new Dictionary<string, InputTableControlRow>();
            foreach (var field in Inputs)
            {
                Control control = createControl(field);
                field.Control = control;
                field.Realized = true;
                // A field without a control, or an attached control that is not visible, is still
                // marked Realized but gets no row.
                if (control == null || (field.InputType == InputType.AttachedControl && !field.Visible))
                    continue;

                InputTableControlRow row = null;
                // Row names are scoped by group. For example, group "A" with row "x" gives "A|x",
                // and an ungrouped row "x" gives "|x", so the same row name in two groups makes
                // two rows.
                string rowKey = (field.Group != null ? field.Group.Name : null) + "|" + field.Row;
                // A field with no Row always gets a row of its own. Otherwise the first field with
                // a key creates the row and later fields with that key join it.
                if (field.Row == null || !namedRows.TryGetValue(rowKey, out row))
                {
                    row = new InputTableControlRow();
                    if (field.Row != null)
                    {
                        row.Name = field.Row;
                        namedRows[rowKey] = row;
                    }
                    if (field.Group != null)
                    {
                        InputTableGroupRow groupRow;
                        if (!groupRows.TryGetValue(field.Group, out groupRow))
                        {
                            // A group row is created by the first field of its group that gets a
                            // row, and it is added to rows at that point. Without SortGroups, the
                            // sections follow the order of their first fields.
                            groupRow = createGroupRow(field.Group);
                            groupRows[field.Group] = groupRow;
                            rows.Add(groupRow);
                        }
                        row.ParentRow = groupRow;
                        // A grouped control row goes only into its group row, never into rows.
                        groupRow.Controls.Add(row);
                    }
                    else
                    {
                        rows.Add(row);
                    }
                    // Every row gets a first label, empty or not, so the inputs line up.
                    if (field.InputType != InputType.Separator)
                        row.AddFirstTextLabel(field, field.RowText ?? field.Text ?? "", FirstLabelBold);
                }
                else if (field.Text != null && field.InputType != InputType.Separator)
                {
                    // A field joining an existing row gets its Text as a label in front of its
                    // control, not as the row's first label.
                    row.AddTextLabel(field, field.Text);
                }
                row.Inputs.Add(field);

                if (field.Nullable)
                {
                    // One MultiNullableSelect per row is shared by all its nullable fields.
                    // FieldNames lists them, and setNullableSelector links each supported control
                    // to it.
                    MultiNullableSelect selector = row.NullableSelector;
                    if (selector == null)
                    {
                        selector = row.AddNullableSelector();
                        // Selector changes skip onModified, so ModifiedInputs and field.Modified
                        // are not touched; only refresh and the table's Modified run.
                        selector.Modified += (s, a) => onSelectorModified(a);
                    }
                    selector.FieldNames.Add(field.Name);
                    setNullableSelector(control, selector);
                }
                // The order of the Add calls fixes the left-to-right order in the row: space,
                // separator caption, control, extension label, then hint label.
                if (field.SpaceBefore > 0)
                    row.AddSpace(field, field.SpaceBefore);
                if (field.InputType == InputType.Separator && field.Text != null)
                    row.AddControl(field, new InputTableSeparatorCaption { Text = field.Text });
                row.AddControl(field, control);
                if (field.Extension != null)
                    row.AddExtensionLabel(field, field.Extension);
                if (field.Hint != null)
                {
                    field.HintLabel = row.AddHintLabel(field, field.Hint);
                    if (field.HintColor.HasValue)
                        field.HintLabel.ForeColor = field.HintColor.Value;
                }
            }
            // Handlers are hooked and ControlCreated is called only after every control sits in
            // its row, so a callback sees the control already parented.
            foreach (var field in Inputs.Where(m => m.Control != null))
            {
                hookModified(field);
                if (field.ControlCreated != null)
                    field.ControlCreated(field.Control);
            }

            // The Where keeps control rows in creation order. OrderBy is stable, so groups with
            // equal captions keep their creation order.
            if (SortGroups)
                rows = rows.Where(m => !(m is InputTableGroupRow)).Concat(rows.OfType<InputTableGroupRow>().OrderBy(m => m.Caption)).ToList();
            // Rows join Controls only after sorting, behind the filter box that the constructor
            // added.
            foreach (var row in rows)
                Controls.Add(row);

            // Loading must end first, because refresh returns while loading is above zero.
            // applyFilter then does the layout through Relayout.
            EndLoading(false);
            applyFilter();
            refresh();
        }

        /// <summary>
        /// The rows of tables (ListView, DropDownListView, Table fields) are made by
        /// TableViewInputField's part of this class, which builds with CRUDListView.
        /// </summary>
        partial void createTableControl(InputField field, ref Control control);
        /// <summary>
        /// Partial methods without an implementation are dropped by the compiler along with their
        /// calls. The value then stays null and done stays false, so the default handling below
        /// runs.
        /// </summary>
        partial void getTableValue(Control control, ref object value);
        partial void setTableValue(Control control, object value, ref bool done);

        protected virtual Control createControl(InputField field)
        {
            Control control = null;
            // Check boxes, radio buttons, labels and separators keep their own size. All other
            // controls get field.Width by field.Height.
            bool sized = true;
            switch (field.InputType)
            {
                case InputType.TextBox:
                    var textBox = new TextBox();
                    textBox.Multiline = field.MultiLine;
                    if (field.MultiLine)
                        textBox.ScrollBars = ScrollBars.Vertical;
                    textBox.PasswordChar = field.PasswordChar;
                    textBox.TextAlign = field.TextAlignment;
                    control = textBox;
                    break;
                case InputType.CheckBox:
                    control = new CheckBox { AutoSize = true, Text = field.Caption };
                    sized = false;
                    break;
                case InputType.RadioButton:
                    control = new RadioButton { AutoSize = true, Text = field.Caption };
                    sized = false;
                    break;
                case InputType.ComboBox:
                    var comboBox = new ComboBox();
                    comboBox.DropDownStyle = field.DropDownStyle;
                    // For a Nullable<T> bound type the items come from T, so a field bound to a
                    // nullable enum lists that enum's values. An enumerable DataSource takes
                    // precedence over the enum.
                    Type enumType = field.BoundType == null ? null : (System.Nullable.GetUnderlyingType(field.BoundType) ?? field.BoundType);
                    if (field.DataSource is IEnumerable)
                        foreach (var item in (IEnumerable)field.DataSource)
                            comboBox.Items.Add(item);
                    else if (enumType != null && enumType.IsEnum)
                        foreach (var item in Enum.GetValues(enumType))
                            comboBox.Items.Add(item);
                    control = comboBox;
                    break;
                case InputType.DropDown:
                    var dropDown = new DropDownControl();
                    if (field.ButtonText != null)
                        dropDown.ButtonText = field.ButtonText;
                    dropDown.Readonly = field.Readonly;
                    dropDown.ClearButton = field.CanClear;
                    dropDown.MultiLine = field.MultiLine;
                    dropDown.ButtonClickOnTextBoxEnter = field.ButtonClickOnTextBoxEnter;
                    dropDown.ButtonClicked += (s, e) => onButtonClicked(field, s, e);
                    control = dropDown;
                    break;
                case InputType.MarkupDropDown:
                    var markupDropDown = new MarkupDropDownControl();
                    if (field.ButtonText != null)
                        markupDropDown.ButtonText = field.ButtonText;
                    markupDropDown.Readonly = field.Readonly;
                    markupDropDown.ButtonClicked += (s, e) => onButtonClicked(field, s, e);
                    control = markupDropDown;
                    break;
                case InputType.Label:
                    control = new Label { AutoSize = true, Text = field.Caption };
                    sized = false;
                    break;
                case InputType.DateTimePicker:
                    control = new DateTimePicker { Format = DateTimePickerFormat.Short };
                    break;
                case InputType.Button:
                    var button = new Button { Text = field.ButtonText ?? field.Caption, UseVisualStyleBackColor = true };
                    if (field.Glyph != null)
                    {
                        button.Image = fa.GetImage(field.Glyph, 14, Brushes.Black);
                        button.TextImageRelation = TextImageRelation.ImageBeforeText;
                    }
                    button.Click += (s, e) => onButtonClicked(field, s, e);
                    control = button;
                    break;
                case InputType.Separator:
                    control = new InputTableSeparator();
                    sized = false;
                    break;
                case InputType.AttachedControl:
                    // Attached and custom controls are returned as they are: they are neither
                    // resized nor renamed.
                    return field.AttachedControl;
                case InputType.Custom:
                    return field.CreateCustomControl != null ? field.CreateCustomControl() : null;
                default:
                    // Hidden and Optional fields have no control.
                    createTableControl(field, ref control);
                    return control;
            }
            // The control name falls back to the field's Name when ControlName is null.
            if (sized)
                control.Size = new Size(field.Width, field.Height);
            control.Name = field.ControlName ?? field.Name;
            return control;
        }

        private InputTableGroupRow createGroupRow(InputGroup group)
        {
            var groupRow = new InputTableGroupRow();
            // Relayout reads Group.Visible through this reference.
            groupRow.Group = group;
            groupRow.Name = group.Name ?? "";
            groupRow.Caption = group.Caption;
            groupRow.Description = group.Description;
            groupRow.Image = group.Image;
            groupRow.LinkText = group.LinkText;
            groupRow.Collapsed = group.Collapsed;
            groupRow.CollapsedChanged += (s, e) =>
            {
                // The collapsed state is written back to the group, and the table relays out so
                // the rows below move up or down.
                group.setCollapsed(groupRow.Collapsed);
                Relayout(false);
            };
            groupRow.LinkClicked += (s, e) =>
            {
                if (group.LinkClicked != null)
                    group.LinkClicked(s, e);
            };
            return groupRow;
        }

        private static void setNullableSelector(Control control, INullableSelector selector)
        {
            // Only these types take a selector. Other controls in a nullable row are listed in
            // FieldNames but are not linked to it.
            if (control is TextBox) (control as TextBox).NullableSelector = selector;
            else if (control is ComboBox) (control as ComboBox).NullableSelector = selector;
            else if (control is RadioButton) (control as RadioButton).NullableSelector = selector;
            else if (control is DropDownControl) (control as DropDownControl).NullableSelector = selector;
            else if (control is MarkupDropDownControl) (control as MarkupDropDownControl).NullableSelector = selector;
        }

        private void hookModified(InputField field)
        {
            Control control = field.Control;
            // IModifyable controls report changes themselves. Check boxes and date pickers are
            // hooked through their change events with empty ModifiedArgs. Any other control raises
            // nothing here.
            if (control is IModifyable)
                (control as IModifyable).Modified += (s, a) => onModified(field, a);
            else if (control is CheckBox)
                (control as CheckBox).CheckedChanged += (s, e) => onModified(field, new ModifiedArgs());
            else if (control is DateTimePicker)
                (control as DateTimePicker).ValueChanged += (s, e) => onModified(field, new ModifiedArgs());
        }

        protected virtual void onButtonClicked(InputField field, object sender, EventArgs e)
        {
            if (field.ButtonClicked != null)
                field.ButtonClicked(sender, field.Control, field, e);
        }

        protected virtual void onModified(InputField field, ModifiedArgs args)
        {
            // The inputs that raise Modified themselves clear their selector; for the others a
            // change by the user counts as entering a value.
            var selector = selectorOf(field);
            // loading == 0 keeps values set by Read or Clear from clearing the selector that
            // defaultUpdateVar has just set.
            if (loading == 0 && selector != null && !(field.Control is INullableInput))
                selector.IsNull = false;
            // Each field is listed once, in the order of its first change.
            if (ModifiedInputs != null && !ModifiedInputs.Contains(field))
                ModifiedInputs.Add(field);
            if (field.Modified != null)
                field.Modified(field.Control, args);
            // refresh runs before the table's Modified event, so handlers see the updated enabled
            // states.
            refresh();
            if (Modified != null)
                Modified(this, args);
        }

        private void onSelectorModified(ModifiedArgs args)
        {
            refresh();
            if (Modified != null)
                Modified(this, args);
        }

        /// <summary>
        /// Updates the enabled states, and the layout where visibility depends on values.
        /// </summary>
        protected void refresh()
        {
            // Realize and UpdateVar call this again after EndLoading, so skipped updates are
            // caught up.
            if (loading > 0)
                return;
            rows.ForEach(m => m.UpdateEnabled(this));
            // Relayout happens only when some field or group has an IsVisible callback, because
            // only then can visibility change with the values.
            if (Inputs.Any(m => m.IsVisible != null) || Inputs.Any(m => m.Group != null && m.Group.IsVisible != null))
                Relayout(false);
        }

        private MultiNullableSelect selectorOf(InputField field)
        {
            if (!field.Nullable || field.Control == null)
                return null;
            // The selector is found through the control's parent row, so a control that was never
            // placed in an InputTableControlRow has none.
            var row = field.Control.Parent as InputTableControlRow;
            return row != null ? row.NullableSelector : null;
        }

        private IEnumerable<InputTableControlRow> controlRows()
        {
            // Ungrouped control rows come first, then the rows inside each group row. UpdateVar
            // uses this to set each row's error mark.
            return rows.OfType<InputTableControlRow>().Concat(rows.OfType<InputTableGroupRow>().SelectMany(m => m.Rows.OfType<InputTableControlRow>()));
        }

        /// <summary>
        /// Lays out the rows for the current width. With ignoreVisible every field's controls are
        /// shown, as when measuring the full size of the form.
        /// </summary>
        public void Relayout(bool ignoreVisible)
        {
            int width = ClientSize.Width;
            // Filtering starts with the first letter in the filter box.
            bool filtered = filter && FilterTextBox.Text.Trim() != "";
            // Only top-level control rows get VisibleInt here. A group row's visibility is set
            // below from its rows' VisibleInt.
            var topRows = rows.OfType<InputTableControlRow>().ToList();
            // Visible are the rows with a visible field, and while filtering a matched one.
            topRows.ForEach(m => m.VisibleInt = m.Inputs.Any(mm => mm.Visible && (!filtered || mm.Matched)));
            // The widest first label among visible top-level rows sets where all inputs start, and
            // group rows get the same width so their inputs line up too. With labels of 80 and 120
            // pixels it is 120; with none it is 0.
            int labelWidth = topRows.Where(m => m.VisibleInt && m.TextLabel != null).Select(m => m.TextLabel.Width).DefaultIfEmpty(0).Max();
            // Only the first top-level row's selector is passed to every AlignInputControls call.
            var selectorRow = topRows.FirstOrDefault(m => m.NullableSelector != null);
            MultiNullableSelect nullableSelect = selectorRow != null ? selectorRow.NullableSelector : null;

            // Rows start below the filter box when it is shown, since the box is docked on top.
            int top = (filter ? FilterTextBox.Height : 0);
            int y = top;
            int right = 0;
            bool alternate = false;
            foreach (var row in rows)
            {
                Rectangle r;
                if (row is InputTableGroupRow)
                {
                    var groupRow = row as InputTableGroupRow;
                    groupRow.Width = width;
                    r = groupRow.AlignInputControls(width, labelWidth, Offset, filtered, nullableSelect, ignoreVisible);
                    // Height is the content height plus the non-client part. For example, content
                    // 200 with Height 210 and ClientSize.Height 206 gives 204.
                    groupRow.Height = r.Height + (groupRow.Height - groupRow.ClientSize.Height);
                    // A group is hidden when its Group is not visible or none of its rows is.
                    groupRow.VisibleInt = groupRow.Group.Visible && groupRow.Rows.Any(m => m.VisibleInt);
                }
                else
                {
                    r = row.AlignInputControls(width, labelWidth, Offset, filtered, nullableSelect, ignoreVisible);
                    row.ClientSize = new Size(width, r.Height);
                }
                // EffectiveBounds is set even for rows that end up hidden.
                row.EffectiveBounds = r;
                if (!row.VisibleInt)
                    continue;
                // AutoScrollPosition is negative when the table is scrolled. With the content
                // scrolled by 50, a row at y = 100 is placed at 50.
                row.Left = AutoScrollPosition.X;
                row.Top = y + AutoScrollPosition.Y;
                y += row.Height;
                // right tracks the widest content plus the row's border width.
                right = Math.Max(right, r.Width + (row.Width - row.ClientSize.Width));
                if (AlternateBackground && row is InputTableControlRow)
                {
                    // The alternation counts only visible control rows. Group rows are neither
                    // coloured nor toggle the shade.
                    row.BackColor = alternate ? Color.FromArgb(240, 240, 240) : BackColor;
                    alternate = !alternate;
                }
            }
            // For example, with a table 400 high and rows totalling 300, every visible row moves
            // down 50.
            if (VerticalCenter && y < ClientSize.Height)
                rows.Where(m => m.VisibleInt).ToList().ForEach(m => m.Top += (ClientSize.Height - y) / 2);
            // The box is in content coordinates and includes the filter box's height.
            BoundingBox = new Rectangle(0, 0, right, y);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Nothing is laid out before Realize has made rows, or while loading.
            if (rows.Count > 0 && loading == 0)
                Relayout(false);
        }

        private void applyFilter()
        {
            // Matching is case-insensitive and ignores surrounding blanks, so "  name " matches
            // "Last Name".
            string text = filter ? FilterTextBox.Text.Trim().ToUpper() : "";
            // An empty text matches everything; a null field text matches only then.
            Func<string, bool> matches = s => text == "" || (s != null && s.ToUpper().Contains(text));
            var groups = Inputs.Where(m => m.Group != null).Select(m => m.Group).Distinct().ToList();
            // Groups are first matched on their own caption and description, so a group match
            // makes all its fields match in the next loop.
            groups.ForEach(m => m.Matched = matches(m.Caption) || matches(m.Description));
            // A field matches on its text, caption, row text or hint, or through its group.
            foreach (var field in Inputs)
                field.Matched = matches(field.Text) || matches(field.Caption) || matches(field.RowText) || matches(field.Hint) || (field.Group != null && field.Group.Matched);
            // A group with a matching field is shown, even when collapsed.
            groups.ForEach(m => m.Matched = m.Matched || Inputs.Any(f => f.Group == m && f.Matched));
            // Before Realize there are no rows to lay out.
            if (rows.Count > 0)
                Relayout(false);
        }

        /// <summary>
        /// Focuses the control of the named field, opening its group first.
        /// </summary>
        public bool Focus(string fieldName)
        {
            var field = Inputs.FirstOrDefault(m => m.Name == fieldName);
            if (field == null || field.Control == null)
                return false;
            // A control outside an InputTableControlRow has no group row to open.
            var row = field.Control.Parent as InputTableControlRow;
            var groupRow = row != null ? row.ParentRow as InputTableGroupRow : null;
            // A collapsed group is expanded first, since a hidden control cannot take the focus;
            // the result is that of Control.Focus.
            if (groupRow != null && groupRow.Collapsed)
                groupRow.Toggle();
            return field.Control.Focus();
        }

        /// <summary>
        /// True when the value (or the control of a field, see this[]) holds nothing: null, an
        /// empty text, an unchecked box, or a field marked as empty by its selector.
        /// </summary>
        public bool IsEmpty(object value)
        {
            Control control = value as Control;
            if (control != null)
            {
                // A field in the control's Tag decides through its IsEmpty callback, or else
                // through its current value, which honours the selector. Without such a Tag the
                // raw control value is checked.
                InputField field = control.Tag as InputField;
                if (field != null && field.IsEmpty != null)
                    return field.IsEmpty(control);
                value = field != null ? currentValue(field) : getValue(control);
            }
            // An unchecked box (false) counts as empty, but 0 or a blank that is not empty (" ")
            // does not.
            return value == null || (value is string && (string)value == "") || (value is bool && !(bool)value);
        }

        /// <summary>
        /// The field's current value converted to T, or T's default when it does not convert.
        /// </summary>
        public T TryGetValueOrDefault<T>(InputField field)
        {
            try
            {
                // Any conversion failure is swallowed, so "abc" read as int gives 0.
                return (T)convert(currentValue(field), typeof(T));
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        protected object currentValue(InputField field)
        {
            var selector = selectorOf(field);
            // A selector marked null overrides whatever the control shows.
            if (selector != null && selector.IsNull)
                return null;
            return getValue(field.Control);
        }

        protected virtual object getValue(Control control)
        {
            object tableValue = null;
            // The table handling gets the first try; a null result falls through to the checks
            // below.
            getTableValue(control, ref tableValue);
            if (tableValue != null)
                return tableValue;
            if (control is CheckBox)
                return (control as CheckBox).Checked;
            if (control is System.Windows.Forms.RadioButton)
                return (control as System.Windows.Forms.RadioButton).Checked;
            if (control is System.Windows.Forms.ComboBox)
            {
                var comboBox = control as System.Windows.Forms.ComboBox;
                // A selected item wins. An editable combo falls back to its typed text, while a
                // DropDownList without a selection gives null.
                return comboBox.SelectedItem ?? (comboBox.DropDownStyle == ComboBoxStyle.DropDownList ? null : comboBox.Text);
            }
            if (control is DropDownControl)
                return (control as DropDownControl).Value;
            if (control is MarkupDropDownControl)
                return (control as MarkupDropDownControl).Value;
            if (control is DateTimePicker)
                return (control as DateTimePicker).Value;
            // Text boxes, labels and any other control give their Text.
            return control.Text;
        }

        protected virtual void setValue(Control control, object value)
        {
            bool tableSet = false;
            setTableValue(control, value, ref tableSet);
            if (tableSet)
                return;
            // Formatted in the current culture, the same culture convert reads back with.
            string text = value == null ? "" : Convert.ToString(value, CultureInfo.CurrentCulture);
            // Null unchecks the box. Other values go through Convert.ToBoolean, which accepts only
            // "True" or "False" for strings.
            if (control is CheckBox)
                (control as CheckBox).Checked = value != null && Convert.ToBoolean(value);
            else if (control is System.Windows.Forms.RadioButton)
                (control as System.Windows.Forms.RadioButton).Checked = value != null && Convert.ToBoolean(value);
            else if (control is ComboBox)
            {
                var comboBox = control as ComboBox;
                // When the value selects no item, an editable combo shows it as text instead.
                comboBox.SelectedEquals = value;
                if (comboBox.SelectedItem == null && comboBox.DropDownStyle != ComboBoxStyle.DropDownList)
                    comboBox.Text = text;
            }
            else if (control is DropDownControl)
            {
                (control as DropDownControl).Value = value;
                control.Text = text;
            }
            else if (control is MarkupDropDownControl)
            {
                (control as MarkupDropDownControl).Value = value;
                control.Text = text;
            }
            else if (control is DateTimePicker)
            {
                // Null leaves the picker unchanged, since a DateTimePicker always holds a date.
                // Separators are left out of the Label case below, so a value never replaces their
                // text.
                if (value != null)
                    (control as DateTimePicker).Value = Convert.ToDateTime(value);
            }
            else if (control is TextBoxBase || (control is Label && !(control is InputTableSeparator)))
                control.Text = text;
        }

        /// <summary>
        /// Converts a control's value to the bound type: an empty text becomes null, enums are
        /// parsed, numbers and dates are read in the current culture. Null for a value type that
        /// is not nullable throws.
        /// </summary>
        protected static object convert(object value, Type type)
        {
            // The value is returned as it is when there is no bound type, when it is null and the
            // type accepts null, or when it already has the type. A null for a plain value type
            // falls through to ChangeType, which throws.
            if (type == null || (value == null && (!type.IsValueType || System.Nullable.GetUnderlyingType(type) != null)) || type.IsInstanceOfType(value))
                return value;
            Type target = System.Nullable.GetUnderlyingType(type) ?? type;
            // An empty text becomes null for int? or string. For a plain int it falls through to
            // ChangeType and throws.
            if (value is string && (string)value == "" && (target != type || !target.IsValueType))
                return null;
            // Enum text is parsed by member name, and numbers go through ToObject, so 2 gives the
            // member whose value is 2.
            if (target.IsEnum)
                return value is string ? Enum.Parse(target, (string)value) : Enum.ToObject(target, value);
            // Numbers and dates in text are read with the current culture's separators and
            // formats.
            return Convert.ChangeType(value, target, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Moves the values between data and the inputs: Read fills the controls of the bound
        /// fields from data, Clear empties every control, Write stores the controls' values in
        /// data. A field's UpdateVarWith or UpdateVar, when set, replaces the default handling
        /// and gets every direction. On Write a value that does not convert, or that breaks one
        /// of the field's constraints (with AutoConstraints), is reported through args and not
        /// written. Returns args.Success.
        /// </summary>
        public bool UpdateVar(UpdateDirection direction, object data, UpdateVarArgs args)
        {
            // Gives field hooks and the error reports access to this table.
            args.InputTable = this;
            // While loading, values set on controls neither clear selectors nor trigger refresh.
            // The finally block restores the counter even when a field hook throws.
            BeginLoading();
            try
            {
                foreach (var field in Inputs.Where(m => m.Control != null))
                    updateField(field, direction, data, args);
            }
            finally
            {
                EndLoading(false);
            }
            // Every row's Error is reassigned on each Write, so marks from an earlier Write
            // disappear once its controls pass.
            if (direction == UpdateDirection.Write)
                foreach (var row in controlRows())
                    row.Error = row.HasControl(args.Errors);
            refresh();
            return args.Success;
        }

        protected virtual void updateField(InputField field, UpdateDirection direction, object data, UpdateVarArgs args)
        {
            Control control = field.Control;
            object value = null;
            // Read and Write start from the bound value in data; Clear always starts from null.
            if (direction != UpdateDirection.Clear && data != null && field.BoundGet)
                value = field.Get<object, object>(data);
            // On Read and Clear, ConvertVar prepares the data value for the control. On Write it
            // runs later, on the control's value instead.
            if (field.ConvertVar != null && direction != UpdateDirection.Write)
                value = field.ConvertVar(direction, value, args, field.Name, field.BoundType);

            // UpdateVarWith takes precedence over UpdateVar, which takes precedence over the
            // default handling.
            if (field.UpdateVarWith != null)
                value = field.UpdateVarWith(field, direction, value, control, args, field.Name);
            else if (field.UpdateVar != null)
                value = field.UpdateVar(direction, value, control, args, field.Name);
            else
                value = defaultUpdateVar(field, direction, value, args);

            // Read and Clear end here; only Write goes on to store a value.
            if (direction != UpdateDirection.Write)
                return;
            if (field.ConvertVar != null)
            {
                value = field.ConvertVar(direction, value, args, field.Name, field.BoundType);
            }
            else
            {
                try
                {
                    // Conversion to BoundType uses the current culture; see convert.
                    value = convert(value, field.BoundType);
                }
                catch (Exception)
                {
                    // The error names the field by Text, or by Name when Text is null, and the
                    // value is not stored.
                    args.AddError(this, control, Texts.Format("{0}: Der Wert ist ungültig.", field.Text ?? field.Name));
                    return;
                }
            }
            if (AutoConstraints)
            {
                // A constraint without a Condition always applies. Only the first failing
                // constraint is reported, and the value is not stored.
                foreach (var constraint in field.Constraints.Where(m => m.Condition == null || m.Condition()))
                {
                    if (!constraint.Check(value))
                    {
                        args.AddError(this, control, constraint.Message);
                        return;
                    }
                }
            }
            // Reached only without an error, and only for fields that can be written back to data.
            if (field.BoundSet && data != null)
                field.Set<object, object>(data, value);
        }

        protected virtual object defaultUpdateVar(InputField field, UpdateDirection direction, object value, UpdateVarArgs args)
        {
            Control control = field.Control;
            switch (direction)
            {
                // Read and Clear share the path. Clear passes null, which empties the control.
                case UpdateDirection.Read:
                case UpdateDirection.Clear:
                    // A field that is not bound keeps what its control holds.
                    if (direction == UpdateDirection.Read && !field.BoundGet)
                        return value;
                    // Text boxes use their own UpdateVar with a getter that returns the value as
                    // current-culture text, or null.
                    if (control is TextBox)
                    {
                        (control as TextBox).UpdateVar(direction, () => value == null ? null : Convert.ToString(value, CultureInfo.CurrentCulture), null, args);
                    }
                    else
                    {
                        setValue(control, value);
                    }
                    // Set last, because setting a value clears the selector.
                    var selector = selectorOf(field);
                    // For example, a Read of null marks the row's selector as null, and a Read of
                    // "x" clears it.
                    if (selector != null)
                        selector.IsNull = value == null;
                    return value;
                case UpdateDirection.Write:
                    if (control is TextBox)
                    {
                        // The text box hands its text to the setter lambda, which stores it here.
                        string text = null;
                        (control as TextBox).UpdateVar(direction, null, (s) => text = s, args);
                        return text;
                    }
                    // Other controls go through currentValue, so a selector marked null yields
                    // null whatever the control shows.
                    return currentValue(field);
            }
            return value;
        }

        protected override void Dispose(bool disposing)
        {
            // Child controls are disposed by the base class, but the timer is not a control and is
            // disposed here.
            if (disposing)
                statesTimer.Dispose();
            base.Dispose(disposing);
        }
    }
}
