namespace SELTARIX.Components.Components {
    // The designer part of CRUDListView: builds the controls
    // declared in CRUDListView.cs and wires them to the handlers of the other parts.
    public partial class CRUDListView {

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.ButtonCreate = new System.Windows.Forms.ToolStripButton();
            this.ButtonEdit = new System.Windows.Forms.ToolStripButton();
            this.ButtonView = new System.Windows.Forms.ToolStripButton();
            this.deleteSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.ButtonDelete = new System.Windows.Forms.ToolStripButton();
            this.PagesSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.LabelPages = new System.Windows.Forms.ToolStripLabel();
            this.ButtonPrevPage = new System.Windows.Forms.ToolStripButton();
            this.PagesSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.pagesLabel = new System.Windows.Forms.ToolStripLabel();
            this.totalCountLabel = new System.Windows.Forms.ToolStripLabel();
            this.cbPageSizes = new System.Windows.Forms.ToolStripDropDownButton();
            this.PagesSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.ButtonNextPage = new System.Windows.Forms.ToolStripButton();
            this.listView1 = new ListView();
            this.pnlSearch = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.searchTextBox = new TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btnAdvancedSearch = new System.Windows.Forms.Button();
            this.btnSaveAdvancedSearch = new System.Windows.Forms.Button();
            this.btnSearch = new System.Windows.Forms.Button();
            this.pnlAdvancedSearch = new System.Windows.Forms.Panel();
            this.inputTable1 = new InputTable();
            this.tsFilter = new System.Windows.Forms.ToolStrip();
            this.tmrPreview = new System.Windows.Forms.Timer(this.components);
            this.breadcrumbNavigation1 = new BreadcrumbNavigation();
            this.tmrCheckAll = new System.Windows.Forms.Timer(this.components);
            this.pnlFilter = new System.Windows.Forms.Panel();
            this.filterTextBox = new TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.button2 = new System.Windows.Forms.Button();
            this.pnlLoading = new System.Windows.Forms.Panel();
            this.LoadingLabell = new System.Windows.Forms.Label();
            this.StatusLabel = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.btnAbort = new System.Windows.Forms.Button();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.tsCheckBoxes = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
            this.cbCheckBoxes = new System.Windows.Forms.ToolStripComboBox();
            this.btnDeleteCheckbox = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.lblCheckCount = new System.Windows.Forms.ToolStripLabel();
            this.toolStripLabel3 = new System.Windows.Forms.ToolStripLabel();
            this.btnCheckBoxesAll = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.btnSaveCheckboxes = new System.Windows.Forms.ToolStripButton();
            this.btnLoadCheckboxes = new System.Windows.Forms.ToolStripButton();
            this.btnImportCheckboxes = new System.Windows.Forms.ToolStripButton();
            this.tsSearchWords = new System.Windows.Forms.ToolStrip();
            this.tmrImmediateSearch = new System.Windows.Forms.Timer(this.components);
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.pnlSearch.SuspendLayout();
            this.panel1.SuspendLayout();
            this.pnlAdvancedSearch.SuspendLayout();
            this.pnlFilter.SuspendLayout();
            this.pnlLoading.SuspendLayout();
            this.tsCheckBoxes.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ButtonCreate,
            this.ButtonEdit,
            this.ButtonView,
            this.deleteSeparator,
            this.ButtonDelete,
            this.PagesSeparator,
            this.LabelPages,
            this.ButtonPrevPage,
            this.PagesSeparator2,
            this.pagesLabel,
            this.totalCountLabel,
            this.cbPageSizes,
            this.PagesSeparator3,
            this.ButtonNextPage});
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(600, 25);
            this.toolStrip1.TabIndex = 0;
            // 
            // ButtonCreate
            // 
            this.ButtonCreate.Name = "ButtonCreate";
            this.ButtonCreate.Text = "Hinzufügen";
            this.ButtonCreate.Click += new System.EventHandler(this.ButtonCreate_Click);
            // 
            // ButtonEdit
            // 
            this.ButtonEdit.Name = "ButtonEdit";
            this.ButtonEdit.Text = "Bearbeiten";
            this.ButtonEdit.Click += new System.EventHandler(this.ButtonEdit_Click);
            // 
            // ButtonView
            // 
            this.ButtonView.Name = "ButtonView";
            this.ButtonView.Text = "Ansehen";
            this.ButtonView.Click += new System.EventHandler(this.ButtonView_Click);
            // 
            // ButtonDelete
            // 
            this.ButtonDelete.Name = "ButtonDelete";
            this.ButtonDelete.Text = "Löschen";
            this.ButtonDelete.Click += new System.EventHandler(this.ButtonDelete_Click);
            // 
            // LabelPages
            // 
            this.LabelPages.Name = "LabelPages";
            this.LabelPages.Text = "Seiten:";
            // 
            // ButtonPrevPage
            // 
            this.ButtonPrevPage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.ButtonPrevPage.Name = "ButtonPrevPage";
            this.ButtonPrevPage.Text = "<< Zurück";
            this.ButtonPrevPage.Click += new System.EventHandler(this.btnPrevPage_Click);
            // 
            // cbPageSizes
            // 
            this.cbPageSizes.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.cbPageSizes.Name = "cbPageSizes";
            this.cbPageSizes.Text = "Anzahl";
            // 
            // ButtonNextPage
            // 
            this.ButtonNextPage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.ButtonNextPage.Name = "ButtonNextPage";
            this.ButtonNextPage.Text = "Weiter>>";
            this.ButtonNextPage.Click += new System.EventHandler(this.ButtonNextPage_Click);
            // 
            // listView1
            // 
            this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView1.FullRowSelect = true;
            this.listView1.HideSelection = false;
            this.listView1.Name = "listView1";
            this.listView1.TabIndex = 1;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listView1_ColumnClick);
            this.listView1.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.listView1_DrawColumnHeader);
            this.listView1.DrawItem += new System.Windows.Forms.DrawListViewItemEventHandler(this.listView1_DrawItem);
            this.listView1.ItemActivate += new System.EventHandler(this.listView1_ItemActivate);
            this.listView1.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.listView1_ItemChecked);
            this.listView1.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);
            this.listView1.DoubleClick += new System.EventHandler(this.listView1_DoubleClick);
            this.listView1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listView1_KeyDown);
            this.listView1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.listView1_KeyPress);
            this.listView1.KeyUp += new System.Windows.Forms.KeyEventHandler(this.listView1_KeyUp);
            this.listView1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listView1_MouseDown);
            // 
            // pnlSearch
            // 
            this.pnlSearch.Controls.Add(this.pnlAdvancedSearch);
            this.pnlSearch.Controls.Add(this.panel1);
            this.pnlSearch.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlSearch.Name = "pnlSearch";
            this.pnlSearch.Padding = new System.Windows.Forms.Padding(4);
            this.pnlSearch.Size = new System.Drawing.Size(600, 40);
            this.pnlSearch.TabIndex = 2;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.searchTextBox);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.btnAdvancedSearch);
            this.panel1.Controls.Add(this.btnSaveAdvancedSearch);
            this.panel1.Controls.Add(this.btnSearch);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(592, 24);
            this.panel1.TabIndex = 0;
            // 
            // searchTextBox
            // 
            this.searchTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.searchTextBox.Name = "searchTextBox";
            this.searchTextBox.NullableSelector = null;
            this.searchTextBox.TabIndex = 1;
            this.searchTextBox.TextChanged += new System.EventHandler(this.searchTextBox_TextChanged);
            this.searchTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.searchTextBox_KeyDown);
            this.searchTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.searchTextBox_KeyPress);
            this.searchTextBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.searchTextBox_KeyUp);
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Left;
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(50, 24);
            this.label1.Text = "Suche:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnAdvancedSearch
            // 
            this.btnAdvancedSearch.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnAdvancedSearch.Name = "btnAdvancedSearch";
            this.btnAdvancedSearch.Size = new System.Drawing.Size(90, 24);
            this.btnAdvancedSearch.TabIndex = 3;
            this.btnAdvancedSearch.Text = "Erweitert >";
            this.btnAdvancedSearch.UseVisualStyleBackColor = true;
            this.btnAdvancedSearch.Click += new System.EventHandler(this.btnAdvancedSearch_Click);
            // 
            // btnSaveAdvancedSearch
            // 
            this.btnSaveAdvancedSearch.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnSaveAdvancedSearch.Name = "btnSaveAdvancedSearch";
            this.btnSaveAdvancedSearch.Size = new System.Drawing.Size(90, 24);
            this.btnSaveAdvancedSearch.TabIndex = 4;
            this.btnSaveAdvancedSearch.Text = "Speichern";
            this.btnSaveAdvancedSearch.UseVisualStyleBackColor = true;
            this.btnSaveAdvancedSearch.Click += new System.EventHandler(this.btnSaveAdvancedSearch_Click);
            // 
            // btnSearch
            // 
            this.btnSearch.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(90, 24);
            this.btnSearch.TabIndex = 2;
            this.btnSearch.Text = "Suchen";
            this.btnSearch.UseVisualStyleBackColor = true;
            this.btnSearch.Click += new System.EventHandler(this.button1_Click);
            // 
            // pnlAdvancedSearch
            // 
            this.pnlAdvancedSearch.Controls.Add(this.inputTable1);
            this.pnlAdvancedSearch.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlAdvancedSearch.Name = "pnlAdvancedSearch";
            this.pnlAdvancedSearch.Size = new System.Drawing.Size(592, 2);
            this.pnlAdvancedSearch.TabIndex = 1;
            // 
            // inputTable1
            // 
            this.inputTable1.AutoConstraints = false;
            this.inputTable1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.inputTable1.FirstLabelBold = false;
            this.inputTable1.ForwardWheelMessage = true;
            this.inputTable1.Name = "inputTable1";
            this.inputTable1.Offset = 0;
            this.inputTable1.SortGroups = true;
            this.inputTable1.TabIndex = 0;
            // 
            // tsFilter
            // 
            this.tsFilter.Name = "tsFilter";
            this.tsFilter.TabIndex = 3;
            this.tsFilter.Text = "toolStrip2";
            // 
            // tmrPreview
            // 
            this.tmrPreview.Interval = 1000;
            this.tmrPreview.Tick += new System.EventHandler(this.tmrPreview_Tick);
            // 
            // breadcrumbNavigation1
            // 
            this.breadcrumbNavigation1.Dock = System.Windows.Forms.DockStyle.Top;
            this.breadcrumbNavigation1.Name = "breadcrumbNavigation1";
            this.breadcrumbNavigation1.Size = new System.Drawing.Size(600, 29);
            this.breadcrumbNavigation1.TabIndex = 4;
            this.breadcrumbNavigation1.Visible = false;
            this.breadcrumbNavigation1.PathChanged += new System.EventHandler(this.breadcrumbNavigation1_PathChanged);
            // 
            // pnlFilter
            // 
            this.pnlFilter.Controls.Add(this.filterTextBox);
            this.pnlFilter.Controls.Add(this.label2);
            this.pnlFilter.Controls.Add(this.button2);
            this.pnlFilter.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlFilter.Name = "pnlFilter";
            this.pnlFilter.Padding = new System.Windows.Forms.Padding(4);
            this.pnlFilter.Size = new System.Drawing.Size(600, 32);
            this.pnlFilter.TabIndex = 5;
            // 
            // filterTextBox
            // 
            this.filterTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.filterTextBox.Name = "filterTextBox";
            this.filterTextBox.NullableSelector = null;
            this.filterTextBox.TabIndex = 1;
            this.filterTextBox.TextChanged += new System.EventHandler(this.filterTextBox_TextChanged);
            this.filterTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.filterTextBox_KeyDown);
            this.filterTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.filterTextBox_KeyPress);
            // 
            // label2
            // 
            this.label2.Dock = System.Windows.Forms.DockStyle.Left;
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(50, 24);
            this.label2.Text = "Filter";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // button2
            // 
            this.button2.Dock = System.Windows.Forms.DockStyle.Right;
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(90, 24);
            this.button2.TabIndex = 2;
            this.button2.Text = "Schließen";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click_1);
            // 
            // pnlLoading
            // 
            this.pnlLoading.BackColor = System.Drawing.SystemColors.Window;
            this.pnlLoading.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlLoading.Controls.Add(this.LoadingLabell);
            this.pnlLoading.Controls.Add(this.StatusLabel);
            this.pnlLoading.Controls.Add(this.progressBar1);
            this.pnlLoading.Controls.Add(this.btnAbort);
            this.pnlLoading.Name = "pnlLoading";
            this.pnlLoading.Size = new System.Drawing.Size(260, 110);
            this.pnlLoading.TabIndex = 6;
            // 
            // LoadingLabell
            // 
            this.LoadingLabell.Font = new System.Drawing.Font(System.Drawing.SystemFonts.DefaultFont, System.Drawing.FontStyle.Bold);
            this.LoadingLabell.Location = new System.Drawing.Point(5, 5);
            this.LoadingLabell.Name = "LoadingLabell";
            this.LoadingLabell.Size = new System.Drawing.Size(248, 18);
            this.LoadingLabell.Text = "Laden.. Bitte warten";
            // 
            // StatusLabel
            // 
            this.StatusLabel.Location = new System.Drawing.Point(5, 25);
            this.StatusLabel.Name = "StatusLabel";
            this.StatusLabel.Size = new System.Drawing.Size(248, 18);
            this.StatusLabel.Text = "Laden.. Bitte warten";
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(8, 47);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(242, 18);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            // 
            // btnAbort
            // 
            this.btnAbort.Location = new System.Drawing.Point(85, 72);
            this.btnAbort.Name = "btnAbort";
            this.btnAbort.Size = new System.Drawing.Size(90, 26);
            this.btnAbort.Text = "Abbrechen";
            this.btnAbort.UseVisualStyleBackColor = true;
            this.btnAbort.Click += new System.EventHandler(this.button2_Click);
            // 
            // treeView1
            // 
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView1.Name = "treeView1";
            this.treeView1.Visible = false;
            // 
            // tsCheckBoxes
            // 
            this.tsCheckBoxes.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel2,
            this.cbCheckBoxes,
            this.btnDeleteCheckbox,
            this.toolStripSeparator1,
            this.toolStripLabel1,
            this.lblCheckCount,
            this.toolStripLabel3,
            this.btnCheckBoxesAll,
            this.toolStripButton2,
            this.toolStripButton1,
            this.toolStripSeparator2,
            this.btnSaveCheckboxes,
            this.btnLoadCheckboxes,
            this.btnImportCheckboxes});
            this.tsCheckBoxes.Name = "tsCheckBoxes";
            this.tsCheckBoxes.TabIndex = 7;
            this.tsCheckBoxes.Text = "toolStrip3";
            // 
            // tsCheckBoxes items
            // 
            this.toolStripLabel2.Name = "toolStripLabel2";
            this.toolStripLabel2.Text = "Liste:";
            this.cbCheckBoxes.Name = "cbCheckBoxes";
            this.cbCheckBoxes.SelectedIndexChanged += new System.EventHandler(this.cbCheckBoxes_SelectedIndexChanged);
            this.cbCheckBoxes.DropDown += new System.EventHandler(this.cbCheckBoxes_DropDown);
            this.btnDeleteCheckbox.Name = "btnDeleteCheckbox";
            this.btnDeleteCheckbox.Text = "Löschen";
            this.btnDeleteCheckbox.Click += new System.EventHandler(this.toolStripButton2_Click);
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Text = "Auswahl:";
            this.lblCheckCount.Name = "lblCheckCount";
            this.lblCheckCount.Text = "0";
            this.toolStripLabel3.Name = "toolStripLabel3";
            this.toolStripLabel3.Text = "Einträge";
            this.btnCheckBoxesAll.Name = "btnCheckBoxesAll";
            this.btnCheckBoxesAll.Text = "Alle wählen";
            this.btnCheckBoxesAll.Click += new System.EventHandler(this.toolStripButton2_Click_1);
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Text = "Umkehren";
            this.toolStripButton2.Click += new System.EventHandler(this.toolStripButton2_Click_3);
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Text = "Entfernen";
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
            this.btnSaveCheckboxes.Name = "btnSaveCheckboxes";
            this.btnSaveCheckboxes.Text = "Speichern";
            this.btnSaveCheckboxes.Click += new System.EventHandler(this.btnSaveCheckboxes_Click);
            this.btnLoadCheckboxes.Name = "btnLoadCheckboxes";
            this.btnLoadCheckboxes.Text = "Laden";
            this.btnLoadCheckboxes.Click += new System.EventHandler(this.btnLoadCheckboxes_Click);
            this.btnImportCheckboxes.Name = "btnImportCheckboxes";
            this.btnImportCheckboxes.Text = "Importieren";
            this.btnImportCheckboxes.Click += new System.EventHandler(this.toolStripButton2_Click_2);
            // 
            // tsSearchWords
            // 
            this.tsSearchWords.Name = "tsSearchWords";
            this.tsSearchWords.TabIndex = 8;
            this.tsSearchWords.Text = "toolStrip2";
            // 
            // tmrImmediateSearch
            // 
            this.tmrImmediateSearch.Interval = 500;
            this.tmrImmediateSearch.Tick += new System.EventHandler(this.tmrImmediateSearch_Tick);
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.TabIndex = 9;
            this.dataGridView1.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dataGridView1_CellFormatting);
            this.dataGridView1.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView1_CellMouseDoubleClick);
            this.dataGridView1.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView1_CellMouseDown);
            this.dataGridView1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dataGridView1_MouseDown);
            // 
            // CRUDListView
            // 
            this.Controls.Add(this.pnlLoading);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.treeView1);
            this.Controls.Add(this.breadcrumbNavigation1);
            this.Controls.Add(this.tsCheckBoxes);
            this.Controls.Add(this.tsSearchWords);
            this.Controls.Add(this.tsFilter);
            this.Controls.Add(this.pnlFilter);
            this.Controls.Add(this.pnlSearch);
            this.Controls.Add(this.toolStrip1);
            this.Name = "CRUDListView";
            this.Size = new System.Drawing.Size(600, 400);
            this.Load += new System.EventHandler(this.CRUDListView_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.pnlSearch.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.pnlAdvancedSearch.ResumeLayout(false);
            this.pnlFilter.ResumeLayout(false);
            this.pnlFilter.PerformLayout();
            this.pnlLoading.ResumeLayout(false);
            this.tsCheckBoxes.ResumeLayout(false);
            this.tsCheckBoxes.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
