/*
 * Provides a base dialog form whose content is read and written through the UpdateVar event, which
 * subclasses or owners handle for each step of a create, update or view cycle. Execute shows the
 * form modally after prepareExecute fires Prepare and then Clear or Read, while ExecuteShow shows
 * it modelessly and runs the loading steps through Do. Finish, which the OK button runs, fires
 * Write in one or more rounds and collects the results into the shared data array. The inLoading
 * counter keeps setModified quiet while loading, so only later user edits reported by IModifyable
 * controls mark the dialog modified. Extra buttons are laid out in the bottom panel around the OK
 * button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SELTARIX.Components.Classes.FontAwesome;
using SELTARIX.Components.Extensions;

namespace SELTARIX.Components.Forms {
    public class FormDialog : Form, Interfaces.IDialog, Interfaces.IShortcutListener {
        /// <summary>
        /// Working record set: prepareExecute fills it, Finish replaces it with the written result,
        /// and Execute returns it after OK.
        /// </summary>
        protected object[] data;
        /// <summary>
        /// Chooses which UpdateVar direction loading uses, and makes Finish skip writing entirely
        /// when left at View.
        /// </summary>
        protected Classes.Types.CRUDMode mode = Classes.Types.CRUDMode.View;
        protected bool saveRequest = true;
        /// <summary>
        /// One-shot flag that Execute and ExecuteShow set so the next Activated event focuses
        /// DialogControl; FormDialog_Activated clears it afterwards.
        /// </summary>
        protected bool activateDialogControl = false;
        /// <summary>
        /// Nesting counter rather than a bool, so paired beginLoading/endLoading calls can overlap;
        /// setModified does nothing while it is above zero.
        /// </summary>
        protected int inLoading;

        private IContainer components = null;
        private Panel panel1;
        private Button btnOKInt;
        private Button btnAbortInt;
        private Label label1;

        /// <summary>
        /// After the designer layout is built, the button captions are localized, and then the form
        /// and both buttons are passed to GuiProvider.ComponentCreated.
        /// </summary>
        public FormDialog() {
            InitializeComponent();

            TranslateComponents();
            Classes.GuiProvider.ComponentCreated(this, this);
            Classes.GuiProvider.ComponentCreated(this, ButtonOK);
            Classes.GuiProvider.ComponentCreated(this, ButtonAbort);
        }

        /// <summary>
        /// Both captions go through Locale.Texts._ with the designer captions as the second
        /// argument.
        /// </summary>
        public void TranslateComponents() {
            btnOKInt.Text = Locale.Texts._("SELTARIX.Components.Forms.FormDialog.btnOKInt.Text", "&OK");
            btnAbortInt.Text = Locale.Texts._("SELTARIX.Components.Forms.FormDialog.btnAbortInt.Text", "&Abbruch");
        }

        /// <summary>
        /// Returns null for any close other than OK. On OK it returns this.data, which Finish has
        /// replaced with the written records, not the loaded array. InModal is set around
        /// ShowDialog so the button handlers leave closing to the DialogResult.
        /// </summary>
        public virtual object[] Execute(Classes.Types.CRUDMode mode, object[] data, Win32Window parentWindow = null) {
            data = prepareExecute(mode, data);

            InModal = true;
            if (ShowDialog(parentWindow) != DialogResult.OK) {
                InModal = false;
                return null;
            }
            InModal = false;

            return this.data;
        }

        /// <summary>
        /// The dialog is shown modelessly, with only a Save button that becomes enabled on the
        /// first modification. The DialogFinished handler returns false, so a successful save
        /// resets the modified state but does not close the window.
        /// </summary>
        public virtual void ExecuteShow(Classes.Types.CRUDMode mode, object[] data, Win32Window parentWindow = null, bool bringToFront = false) {
            SetButtons(true, false);
            ButtonOK.Text = Locale.Texts._("Speichern");
            ButtonOK.Enabled = false;

            FormBorderStyle = FormBorderStyle.Sizable;
            MaximizeBox = MinimizeBox = true;

            // Bringing the window to the front is wired to Enter and only acts when bringToFront
            // was passed.
            this.Enter += (s, e) => {
                if (bringToFront) {
                    BringToFront();
                    SELTARIX.Library.MessageHelper.SetForegroundWindow((int)Handle);
                    SELTARIX.Library.MessageHelper.BringWindowToTop((int)Handle);
                }
            };
            this.DialogModified += (s, e) => ButtonOK.Enabled = true;
            this.DialogFinished += (s, e) => {
                ButtonOK.Enabled = false;
                setModified(false);
                return false;
            };

            var ba = new Args.UpdateVarArgs();
            activateDialogControl = true;
            this.mode = mode;
            beginLoading();
            Cursor.Current = Cursors.WaitCursor;
            // Populate and Preload run inside the deferred work passed to Do. Prepare, Clear or
            // Read, endLoading and storing this.data run in its Done callback, so beginLoading
            // above stays paired with the endLoading there.
            this.Do<object>(data, Locale.Texts._("Dialog wird geladen"), "tasks", (deferred) => {
                deferred.Do((d, progress) => {
                    OnUpdateVar(Classes.Types.UpdateDirection.Populate, ref data, ba);
                    OnUpdateVar(Classes.Types.UpdateDirection.Preload, ref data, ba);
                    return true;
                })
                .Done((dd, aborted) => {
                    OnUpdateVar(Classes.Types.UpdateDirection.Prepare, ref data, ba);

                    switch (mode) {
                        case Classes.Types.CRUDMode.Create: OnUpdateVar(Classes.Types.UpdateDirection.Clear, ref data, ba); break;
                        case Classes.Types.CRUDMode.Update: OnUpdateVar(Classes.Types.UpdateDirection.Read, ref data, ba); break;
                        case Classes.Types.CRUDMode.View: OnUpdateVar(Classes.Types.UpdateDirection.Read, ref data, ba); break;
                        default: throw new NotImplementedException();
                    }

                    endLoading();
                    setModified(false);
                    this.data = data;
                });
            });

            // Hide before Show, presumably so a form that is already visible is shown again on top
            // with parentWindow as its owner.
            this.Hide();
            Show(parentWindow);

            if (Cursor.Current != Cursors.Default)
                Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Fires Prepare and then Clear (Create) or Read (Update, View) against the caller's array,
        /// inside a loading bracket so edits made by handlers do not mark the form modified. Any
        /// other mode throws NotImplementedException before endLoading runs.
        /// </summary>
        private object[] prepareExecute(Classes.Types.CRUDMode mode, object[] data) {
            var ba = new Args.UpdateVarArgs();
            activateDialogControl = true;
            this.mode = mode;
            beginLoading();
            OnUpdateVar(Classes.Types.UpdateDirection.Prepare, ref data, ba);
            Cursor.Current = Cursors.WaitCursor;
            switch (mode) {
                case Classes.Types.CRUDMode.Create: OnUpdateVar(Classes.Types.UpdateDirection.Clear, ref data, ba); break;
                case Classes.Types.CRUDMode.Update: OnUpdateVar(Classes.Types.UpdateDirection.Read, ref data, ba); break;
                case Classes.Types.CRUDMode.View: OnUpdateVar(Classes.Types.UpdateDirection.Read, ref data, ba); break;
                default: throw new NotImplementedException();
            }
            endLoading();
            setModified(false);
            this.data = data;

            if (Cursor.Current != Cursors.Default) Cursor.Current = Cursors.Default;

            return data;
        }

        public Control DialogControl { get; set; }
        public bool Modified { get; internal set; }
        public bool InModal { get; internal set; }

        protected void beginLoading() { inLoading++; }
        protected void endLoading() { inLoading--; }
        /// <summary>
        /// Keeps the title in step with the state. For example, "Kunde" becomes "Kunde*" when
        /// modified, and clearing removes every asterisk and trims. DialogModified is raised only
        /// for true, and only outside loading.
        /// </summary>
        protected void setModified(bool value) {
            if (inLoading > 0) return;
            Modified = value;
            var t = Text;
            if (t.Contains("*") != Modified)
                if (Modified)
                    t += "*";
                else
                    t = t.Replace("*", null).Trim();
            Text = t;
            if (DialogModified != null && value) DialogModified(this, null);
        }

        /// <summary>
        /// With OK alone visible, OK takes the Abort button's left position so no gap is left where
        /// Abort was.
        /// </summary>
        public void SetButtons(bool ok, bool abort) {
            btnOKInt.Visible = ok;
            btnAbortInt.Visible = abort;

            if (ok && !abort) btnOKInt.Left = btnAbortInt.Left;
        }

        public virtual Boolean? CanHandle(Classes.Types.CRUDMode mode, object[] data) {
            return OnCanHandle(mode, data);
        }

        /// <summary>
        /// A dialog counts as recyclable only when some handler is attached to CanHandleVar.
        /// </summary>
        public Boolean CanRecycle() {
            return CanHandleVar != null;
        }

        // Event-Trigger
        public event Delegates.UpdateVarHandler UpdateVar;
        protected virtual void OnUpdateVar(Classes.Types.UpdateDirection direction, ref object[] data, Args.UpdateVarArgs args) {
            if (UpdateVar != null) {
                UpdateVar(this, direction, ref data, args);
            }
        }

        public event Delegates.CanHandleHandler CanHandleVar;
        /// <summary>
        /// Three-valued result: null when no handler is attached, otherwise the value the handler
        /// wrote to its out parameter (false if it leaves it unchanged).
        /// </summary>
        protected Boolean? OnCanHandle(Classes.Types.CRUDMode mode, object[] data) {
            if (CanHandleVar != null) {
                var ce = false;
                CanHandleVar(this, mode, data, out ce);
                return ce;
            }
            return null;
        }

        public event EventHandler DialogModified;

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Button ButtonOK {
            get {
                return btnOKInt;
            }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Button ButtonAbort {
            get {
                return btnAbortInt;
            }
        }

        /// <summary>
        /// Setting DialogResult ends ShowDialog for a modal dialog; a modeless one must be closed
        /// explicitly.
        /// </summary>
        private void button2_Click(object sender, EventArgs e) {
            if (Finish()) {
                DialogResult = DialogResult.OK;
                if (!InModal) Close();
            }
        }

        /// <summary>
        /// Success starts as true, and the handler sets it false to reject the data or sets
        /// Cancelled to suppress the error list. A handler that sets HasMore gets further Write
        /// rounds with Index incremented and a null array; each non-null array it returns is
        /// appended. When DialogFinished is attached, its return value decides the result.
        /// </summary>
        public virtual bool Finish() {

            if (mode == Classes.Types.CRUDMode.View) return true;

            Args.UpdateVarArgs ba = new Args.UpdateVarArgs();
            ba.Success = true;
            OnUpdateVar(Classes.Types.UpdateDirection.Write, ref data, ba);

            List<object> newData = new List<object>();
            newData.AddRange(data);
            if (!ba.Success) {
                if (!ba.Cancelled) FormUpdateVarErrors.ShowResult(ba);
            } else {
                int count = 0;
                while (ba.HasMore) {
                    ba.HasMore = false;
                    count++;
                    ba.Index++;
                    object[] tempData = null;
                    OnUpdateVar(Classes.Types.UpdateDirection.Write, ref tempData, ba);
                    if (tempData != null) newData.AddRange(tempData);
                }
                // The collected records replace the field only on success; after a failed write,
                // data keeps whatever the first Write handler left in it.
                data = newData.ToArray();
            }
            if (ba.Success && DialogFinished != null) return DialogFinished(this, null);
            return ba.Success;
        }

        /// <summary>
        /// Same Write rounds as Finish, but the result goes only to toData (null on failure). The
        /// data field is not replaced, and DialogFinished is not raised.
        /// </summary>
        public virtual bool Write(out object[] toData) {
            toData = null;

            Args.UpdateVarArgs ba = new Args.UpdateVarArgs();
            ba.Success = true;
            OnUpdateVar(Classes.Types.UpdateDirection.Write, ref data, ba);

            List<object> newData = new List<object>();
            newData.AddRange(data);
            if (!ba.Success) {
                if (!ba.Cancelled) FormUpdateVarErrors.ShowResult(ba);
            } else {
                int count = 0;
                while (ba.HasMore) {
                    ba.HasMore = false;
                    count++;
                    ba.Index++;
                    object[] tempData = null;
                    OnUpdateVar(Classes.Types.UpdateDirection.Write, ref tempData, ba);
                    if (tempData != null) newData.AddRange(tempData);
                }
            }

            if (ba.Success) {
                toData = newData.ToArray();

                return true;
            }
            return false;
        }

        private void button1_Click(object sender, EventArgs e) {
            DialogResult = DialogResult.Abort;
            if (!InModal) Close();
        }

        public event Delegates.FinishedHandler DialogFinished;

        /// <summary>
        /// Focus goes to DialogControl only on the first activation after Execute or ExecuteShow.
        /// Buttons are re-laid out on every activation.
        /// </summary>
        private void FormDialog_Activated(object sender, EventArgs e) {
            if (DialogControl != null && activateDialogControl) DialogControl.Focus();
            activateDialogControl = false;

            arrangeButtons();
        }

        /// <summary>
        /// Asks for confirmation only when SaveRequest is on, the dialog is modified, and it is not
        /// closing with OK. Any answer other than Yes cancels the close.
        /// </summary>
        private void FormDialog_FormClosing(object sender, FormClosingEventArgs e) {
            if (saveRequest && Modified && DialogResult != DialogResult.OK)
                if (MessageBox.Show(Locale.Texts._("Änderungen nicht gespeichert. Trotzdem beenden?"), Locale.Texts._("Frage"), MessageBoxButtons.YesNo) != DialogResult.Yes)
                    e.Cancel = true;
        }

        private void FormDialog_Load(object sender, EventArgs e) {
            addModifiedListeners(this);
        }

        /// <summary>
        /// Walks the whole control tree once at Load, so IModifyable controls added after Load are
        /// not watched.
        /// </summary>
        private void addModifiedListeners(Control c) {

            if (c is Interfaces.IModifyable) (c as Interfaces.IModifyable).Modified += new Delegates.ModifiedHandler(FormDialog_Modified);
            foreach (var d in c.Controls) addModifiedListeners(d as Control);
        }

        /// <summary>
        /// Every watched control's change marks the dialog modified and is then forwarded unchanged
        /// through Modifying.
        /// </summary>
        private void FormDialog_Modified(object sender, Args.ModifiedArgs args) {
            setModified(true);

            if (Modifying != null) Modifying(this, args);
        }
        public event Delegates.ModifiedHandler Modifying;

        private void FormDialog_KeyUp(object sender, KeyEventArgs e) {

            // KeyPreview lets these shortcuts fire whatever control has focus; Ctrl+F2 opens the
            // records in a property grid, and Ctrl+Alt+F8 shows the runtime type name.
            if (e.KeyCode == Keys.F2 && Control.ModifierKeys.HasFlag(Keys.Control) && data.Length > 0) {
                using (var frm = new FormPropertyGrid()) frm.Execute(data);
            }
            if (e.KeyCode == Keys.F8 && Control.ModifierKeys.HasFlag(Keys.Alt) && Control.ModifierKeys.HasFlag(Keys.Control)) {
                MessageBox.Show(GetType().Name);
            }
        }

        private void FormDialog_KeyPress(object sender, KeyPressEventArgs e) {
            if (e.KeyChar == 27) {
                e.Handled = true;
                DialogResult = DialogResult.Abort;
            }

            // Skipped when a ListView has focus. Otherwise it toggles the filter of the first
            // InputTable only, and only if focus is inside that table. When turning the filter on,
            // it focuses its filter box.
            if (e.KeyChar == 6 && Control.ModifierKeys.HasFlag(Keys.Control)) {
                if (this.GetFocusedControl() is SELTARIX.Components.Components.ListView) return;
                var fields = new List<Classes.InputField>();
                var tables = new List<Components.InputTable>();
                enumInputFields(this, fields, tables);

                if (tables.Count > 0 && tables[0].IsFocusedOrChild()) {
                    tables[0].Filter = !tables[0].Filter;
                    if (tables[0].Filter)
                        tables[0].FilterTextBox.Focus();
                    e.Handled = true;
                }
            }
            // Character code 10 together with Control triggers the OK button as if clicked.
            if (e.KeyChar == 10 && Control.ModifierKeys.HasFlag(Keys.Control)) {
                e.Handled = true;
                ButtonOK.PerformClick();
            }

        }

        /// <summary>
        /// Fields are collected only from InputTable.Inputs, so input fields outside any InputTable
        /// are not found.
        /// </summary>
        private void enumInputFields(Control c, List<Classes.InputField> fields, List<Components.InputTable> tables) {
            if (c is Components.InputTable)
                tables.Add(c as Components.InputTable);

            if (c is Components.InputTable) fields.AddRange((c as Components.InputTable).Inputs);
            foreach (var d in c.Controls) enumInputFields(d as Control, fields, tables);
        }

        public bool SaveRequest {
            get {
                return saveRequest;
            }

            set {
                saveRequest = value;
            }
        }

        /// <summary>
        /// Matching is case-insensitive via ToUpper, and items are sorted by field text; fields
        /// without text are dropped. SingleOrDefault expects each field to be in at most one table;
        /// it gives null when none holds it and throws if several do.
        /// </summary>
        public Interfaces.IShortcutItem[] GetShortcutItems(string filter, string text = null) {

            var fields = new List<Classes.InputField>();
            var tables = new List<Components.InputTable>();
            enumInputFields(this, fields, tables);

            var panel = from p in fields.OrderBy(p => p.Text)
                        where p.Text != null && (string.IsNullOrEmpty(filter) || p.Text.ToUpper().Contains(filter.ToUpper()))
                        select p;

            var items = panel.ToList().ConvertAll<Classes.InputFieldShortcutItem>(m => {
                var item = new Classes.InputFieldShortcutItem();
                item.Click += item_Click;
                item.Field = m;
                item.Table = tables.SingleOrDefault(mm => mm.Inputs.Contains(m));
                item.Text = m.Text;
                return item;
            }).ToArray();

            return items;
        }

        void item_Click(object sender, EventArgs e) {
            var si = (sender as Classes.InputFieldShortcutItem);
            si.Table.Focus(si.Field.Name);
        }

        protected List<Button> buttonsLeft = new List<Button>();
        protected List<Button> buttonsRight = new List<Button>();

        /// <summary>
        /// Left buttons are placed from x = 8 rightward, last added first. For example, adding A
        /// (80 wide) and then B (100 wide) puts B at 8 and A at 8 + 100 + 4 = 112. Right buttons
        /// stack leftward from OK, last added nearest. With OK.Left = 435 and a 90-wide button, it
        /// sits at 431 − 90 − 4 = 337.
        /// </summary>
        protected void arrangeButtons() {
            var left = 8;
            for (var a = buttonsLeft.Count - 1; a >= 0; a--) {
                var b = buttonsLeft[a];
                b.Left = left;
                b.Top = btnOKInt.Top;
                b.Height = btnOKInt.Height;
                left += b.Width;
                left += 4;
            }
            left = btnOKInt.Left - 4;
            for (var a = buttonsRight.Count - 1; a >= 0; a--) {
                var b = buttonsRight[a];
                left -= b.Width;
                left -= 4;
                b.Left = left;
                b.Top = btnOKInt.Top;
                b.Height = btnOKInt.Height;
            }
        }
        /// <summary>
        /// Auto-sized button that only grows. With a glyph, a 14-pixel black image from fa is
        /// placed before the text. The button is then added to the right-hand group.
        /// </summary>
        public Button AddButton(string text, EventHandler click, string glyph = null) {
            var btn = new Button();
            btn.Text = text;
            btn.Click += click;
            btn.AutoSizeMode = AutoSizeMode.GrowOnly;
            btn.AutoSize = true;
            if (glyph != null) {
                btn.Image = fa.GetImage(glyph, 14, Brushes.Black);
                btn.TextImageRelation = TextImageRelation.ImageBeforeText;
            }

            AddButton(btn);
            return btn;
        }
        public Button AddButtonLeft(string text, EventHandler click, string glyph = null) {
            var btn = new Button();
            btn.Text = text;
            btn.Click += click;
            btn.AutoSizeMode = AutoSizeMode.GrowOnly;
            btn.AutoSize = true;
            if (glyph != null) {
                btn.Image = fa.GetImage(glyph, 14, Brushes.Black);
                btn.TextImageRelation = TextImageRelation.ImageBeforeText;
            }

            AddButtonLeft(btn);
            return btn;
        }

        /// <summary>
        /// Adds the button to the bottom panel and to the right-hand list, then re-runs the layout
        /// so its position is set immediately.
        /// </summary>
        public void AddButton(Button button) {
            panel1.Controls.Add(button);
            buttonsRight.Add(button);

            arrangeButtons();
        }
        public void AddButtonLeft(Button button) {
            panel1.Controls.Add(button);
            buttonsLeft.Add(button);

            arrangeButtons();
        }

        private void FormDialog_Resize(object sender, EventArgs e) {
            arrangeButtons();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The bottom panel docks OK and Abort to the right with a 10-pixel label between them as a
        /// spacer. KeyPreview routes keys to the form handlers before the focused control.
        /// </summary>
        private void InitializeComponent() {
            this.panel1 = new Panel();
            this.btnOKInt = new Button();
            this.btnAbortInt = new Button();
            this.label1 = new Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnOKInt);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.btnAbortInt);
            this.panel1.Dock = DockStyle.Bottom;
            this.panel1.Location = new Point(0, 272);
            this.panel1.Margin = new Padding(4, 4, 4, 4);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new Padding(6);
            this.panel1.Size = new Size(651, 50);
            this.panel1.TabIndex = 0;
            // 
            // btnOKInt
            // 
            this.btnOKInt.Dock = DockStyle.Right;
            this.btnOKInt.Location = new Point(435, 6);
            this.btnOKInt.Margin = new Padding(0, 4, 4, 4);
            this.btnOKInt.Name = "btnOKInt";
            this.btnOKInt.Size = new Size(100, 38);
            this.btnOKInt.TabIndex = 0;
            this.btnOKInt.Text = "&OK";
            this.btnOKInt.UseVisualStyleBackColor = true;
            this.btnOKInt.Click += new EventHandler(this.button2_Click);
            // 
            // btnAbortInt
            // 
            this.btnAbortInt.Dock = DockStyle.Right;
            this.btnAbortInt.Location = new Point(545, 6);
            this.btnAbortInt.Margin = new Padding(4, 4, 4, 4);
            this.btnAbortInt.Name = "btnAbortInt";
            this.btnAbortInt.Size = new Size(100, 38);
            this.btnAbortInt.TabIndex = 1;
            this.btnAbortInt.Text = "&Abbruch";
            this.btnAbortInt.UseVisualStyleBackColor = true;
            this.btnAbortInt.Click += new EventHandler(this.button1_Click);
            // 
            // label1
            // 
            this.label1.Dock = DockStyle.Right;
            this.label1.Location = new Point(535, 6);
            this.label1.Name = "label1";
            this.label1.Size = new Size(10, 38);
            this.label1.TabIndex = 2;
            // 
            // FormDialog
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(651, 322);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.Margin = new Padding(4, 4, 4, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "FormDialog";
            this.Activated += new EventHandler(this.FormDialog_Activated);
            this.FormClosing += new FormClosingEventHandler(this.FormDialog_FormClosing);
            this.Load += new EventHandler(this.FormDialog_Load);
            this.KeyPress += new KeyPressEventHandler(this.FormDialog_KeyPress);
            this.KeyUp += new KeyEventHandler(this.FormDialog_KeyUp);
            this.Resize += new EventHandler(this.FormDialog_Resize);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
