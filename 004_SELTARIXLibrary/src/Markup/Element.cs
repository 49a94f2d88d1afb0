/*
 * Builds a tree of markup elements: an observable collection whose helper methods create
 * headlines, text, links, raw HTML snippets, lists and tables and append them. Each Element
 * creates its own ElementCollection and listens to its change events, so anything added to that
 * collection gets the owning element as Parent; this is how parent links in the tree are kept. The
 * table helpers turn arrays of cell values into Table, TableRow and TableCol elements. Plain
 * values are wrapped in Text, and TableCol or Element values are used as given. Find walks the
 * tree recursively, and Wrap moves existing elements under a new parent.
 */
using System.Linq;
using SELTARIX.Library.Extensions;

namespace SELTARIX.Library.Markup
{
    /// <summary>
    /// A collection created on its own has no owner and sets no Parent on add; only collections
    /// created by the Element constructor update Parent.
    /// </summary>
    public class ElementCollection : System.Collections.ObjectModel.ObservableCollection<Element>
    {
        public ElementCollection ()
        {
        }

        /// <summary>
        /// Index and the text are stored on the Headline itself, unlike AddHeadlineAndTable, which
        /// puts the text in a child Text element.
        /// </summary>
        public Headline AddHeadline (int index, string s)
        {
            Headline e = new Headline () { Index = index, Value = s };
            Add (e);

            return e;
        }

        public void AddHref (string source, string target = null)
        {
            Add (new Href () { Source = source, Target = target });
        }

        /// <summary>
        /// Wraps a single element in a new Span; the Span's own collection handler makes the Span
        /// that element's Parent.
        /// </summary>
        public Span AddSpan (Element element)
        {
            Span e = new Span () {
                Elements = { element }
            };
            Add (e);

            return e;
        }

        /// <summary>
        /// A null or empty s yields an empty paragraph rather than one holding an empty Text.
        /// </summary>
        public Element AddParagraph (string s = null)
        {
            Paragraph e = new Paragraph ();
            if (!string.IsNullOrEmpty (s)) {
                e.Elements.AddText (s);
            }
            Add (e);

            return e;
        }

        public Element AddDiv (string s = null)
        {
            Div e = new Div ();
            if (!string.IsNullOrEmpty (s)) {
                e.Elements.AddText (s);
            }
            Add (e);

            return e;
        }

        /// <summary>
        /// With insideSpan the Text goes inside a new Span, so this collection receives the Span
        /// while the method still returns the inner Text.
        /// </summary>
        public Text AddText (string s, bool small = false, bool bold = false, bool italic = false, bool insideSpan = false)
        {
            Text t = new Text () {
                Value = s,
                Small = small,
                Bold = bold,
                Italic = italic,
            };

            if (!insideSpan) {
                Add (t);
            } else {
                AddSpan (t);
            }

            return t;
        }

        /// <summary>
        /// Builds an icon tag with the fa classes: underscores in css become hyphens and the prefix
        /// 'fa fa-' is added, so 'check_circle' gives class 'fa fa-check-circle'. A null or empty
        /// css adds nothing and returns null.
        /// </summary>
        public HtmlContainer AddFaGlyph (string css)
        {
            if (string.IsNullOrEmpty (css)) {
                return null;
            }

            Add (new HtmlContainer (System.String.Format ("<i class=\"{0}\"></i>", "fa fa-" + css.Replace ("_", "-"))));
            // Add appends, so Last is the container just created.
            return this.Last () as HtmlContainer;
        }

        /// <summary>
        /// Same as AddFaGlyph but without the prefix, so css is taken as the whole class list after
        /// the underscore replacement.
        /// </summary>
        public HtmlContainer AddGlyph (string css)
        {
            if (string.IsNullOrEmpty (css)) {
                return null;
            }

            Add (new HtmlContainer (System.String.Format ("<i class=\"{0}\"></i>", css.Replace ("_", "-"))));
            return this.Last () as HtmlContainer;
        }

        /// <summary>
        /// glyph fills the class of the idle icon and btnclass the btn- suffix, so the default
        /// gives 'btn btn-primary btn-xs'; a second spinner icon carries the loading-indicator
        /// role. The gs-click and gs-role attributes are written out as they stand.
        /// </summary>
        public HtmlContainer AddButton (string title, string glyph = null, string btnclass = "primary")
        {
            Add (new HtmlContainer (System.String.Format ("\r\n                <button type=\"button\" title=\"{0}\" class=\"btn btn-{1} btn-xs\" gs-click=\"click-edit\">\r\n                    <i class=\"{2}\" gs-role=\"not-loading-indicator\"></i>\r\n                    <i class=\"fa fa-spinner fa-spin\" gs-role=\"loading-indicator\"></i>\r\n                </button>\r\n            ", title, btnclass, glyph)));
            return this.Last () as HtmlContainer;
        }

        /// <summary>
        /// Emits a bold label Text, a plain value Text and then a line break, e.g. 'Size:' in bold,
        /// then '12', then a break.
        /// </summary>
        public void AddTextValue (string text, string value)
        {
            Add (new Text () { Value = text, Small = false, Bold = true, Italic = false });
            Add (new Text () { Value = value, Small = false, Bold = false, Italic = false });
            AddLineBreak ();
        }

        /// <summary>
        /// Escapes only &lt; and &gt; before creating the Text, so 'a&lt;b&gt;' is stored as
        /// 'a&amp;lt;b&amp;gt;'. s must not be null.
        /// </summary>
        public void AddTextHtml (string s, bool small = false, bool bold = false, bool italic = false)
        {
            AddText (s.Replace ("<", "&lt;").Replace (">", "&gt;"), small, bold, italic);
        }

        /// <summary>
        /// Null or empty text adds nothing and returns null. Otherwise the parsed document's
        /// top-level elements are appended here and the Document itself is returned.
        /// </summary>
        public Document AddMarkupText (string text)
        {
            if (string.IsNullOrEmpty (text)) {
                return null;
            }

            MarkupParser parser = new MarkupParser ();
            Document doc = parser.Parse (text);

            AddDocument (doc);
            return doc;
        }

        public void AddTextLine (string s, bool small = false, bool bold = false, bool italic = false)
        {
            AddText (s, small, bold, italic);
            AddLineBreak ();
        }

        /// <summary>
        /// Splits on the platform newline and drops empty entries, so blank lines vanish: on
        /// Windows 'a\r\n\r\nb' yields a, break, b, break. A newline of another form stays inside
        /// its part.
        /// </summary>
        public void AddTextLines(string s) {
            foreach(var part in s.Split(new string[] { System.Environment.NewLine }, System.StringSplitOptions.RemoveEmptyEntries)) {
                AddTextLine(part);
            }
        } 

        /// <summary>
        /// Platform newlines become &lt;br/&gt;, and the result is wrapped in a monospaced div and
        /// added as one raw HTML container.
        /// </summary>
        public void AddTextLog (string s)
        {
            var sb = new System.Text.StringBuilder ();

            sb.Append ("<div style=\"font-family:Courier New;font-size:12px;\">");
            sb.Append (s.Replace (System.Environment.NewLine, "<br/>"));
            sb.Append ("</div>");

            AddHtmlContainer (sb.ToString ());
        }

        /// <summary>
        /// The list is added to this collection before its items are filled; each string becomes
        /// one ListItem holding a Text.
        /// </summary>
        public UnorderedList AddUnorderedList(string[] ss)
        {
            var list = new UnorderedList();
            Add(list);

            foreach (var s in ss)
            {
                var item = new ListItem();
                list.Elements.Add(item);

                item.Elements.AddText(s);
            }

            return list;
        }

        public UnorderedList AddUnorderedList()
        {
            var list = new UnorderedList();
            Add(list);

            return list;
        }

        public ListItem AddListItem()
        {
            var item = new ListItem();
            Add(item);

            return item;
        }

        public ListItem AddListItem(string text)
        {
            var item = new ListItem();
            item.Elements.AddText(text);

            Add(item);

            return item;
        }

        public void AddLineBreak ()
        {
            Add (new LineBreak ());
        }

        /// <summary>
        /// A count of zero or less adds nothing.
        /// </summary>
        public void AddLineBreak (int count)
        {
            for (int i = 0; i < count; i++) {
                AddLineBreak ();
            }
        }

        public void AddHorizontalLine ()
        {
            Add (new HorizontalLine ());
        }

        /// <summary>
        /// A break is added only when the collection is not empty and its last element is not
        /// already a LineBreak. Repeated calls therefore leave at most one trailing break, and an
        /// empty collection never starts with one.
        /// </summary>
        public void AddLineBreakOnce ()
        {
            if ((this.Count > 0 && this.Last () is LineBreak) || this.Count == 0) {
                return;
            }

            Add (new LineBreak ());
        }

        /// <summary>
        /// Appends each top-level element of document without removing it from document.Elements,
        /// so both collections hold it. Parent changes only if this collection belongs to an
        /// Element.
        /// </summary>
        public void AddDocument(Document document)
        {
            foreach(var e in document.Elements) {
                Add(e);
            }
        }

        public void AddHtmlContainer (string code)
        {
	        Add(new HtmlContainer (code));
        }

        /// <summary>
        /// target gets an underscore prefix, so the default 'blank' becomes '_blank'. caption and
        /// link are placed into the HTML as given.
        /// </summary>
        public void AddLink(string caption, string link, string target = "blank") {
            Add(new HtmlContainer(System.String.Format(@"<a href=""{1}"" target=""_{2}"">{0}</a>", caption, link, target)));
        }

        /// <summary>
        /// Each argument becomes one cell. A TableCol is used as is, an Element is wrapped in a new
        /// TableCol, any other non-null value becomes a Text of its ToString, and null leaves an
        /// empty TableCol. The row is added to this collection directly, not to a Table.
        /// </summary>
        public TableRow AddTableRow(params object[] cols)
        {
            var row = new TableRow() { };
            Add(row);

            foreach (var item in cols)
            {
                if (item is TableCol)
                    row.Elements.Add(item as TableCol);
                else
                {
                    var col = new TableCol();
                    row.Elements.Add(col);

                    if (item is Element)
                        col.Elements.Add(item as Element);
                    else if (item != null)
                        col.Elements.Add(new Text() { Value = item.ToString() });
                }
            }

            return row;
        }

        /// <summary>
        /// Lays elements out left to right, starting a new row after every colCount cells. The last
        /// row is padded with empty cells to colCount. For example, 5 elements and colCount 2
        /// give rows of 2, 2 and 1 plus 1 padding cell.
        /// </summary>
        public Element AddTable(Element[] elements, int colCount, bool responsive = false, bool mobile = false)
        {
            var table = new Table();
            Add(table);
            var row = new TableRow();
            table.Elements.Add(row);

            int i = 0;

            foreach (var item in elements)
            {
                var col = new TableCol();
                row.Elements.Add(col);

                col.Elements.Add(item);

                i++;

                // Once colCount cells are filled, a fresh row is started at once, even if no
                // elements follow.
                if (i >= colCount)
                {
                    i = 0;
                    row = new TableRow();
                    table.Elements.Add(row);
                }
            }

            // When the count is a multiple of colCount (4 elements, colCount 2), that fresh row
            // stays empty and is removed here. With no elements at all, the table ends up with no
            // rows.
            if (i == 0)
                table.Elements.Remove(row);
            // Pads the partial last row: 5 elements and colCount 3 leave i at 2 and the row with 2
            // cells, so one empty TableCol is added.
            while(i > 0 && row.Elements.Count < colCount) {
                row.Elements.Add(new TableCol());
            }

            if (responsive) throw new System.NotSupportedException();

            return table;
        }

        /// <summary>
        /// The headline is added before the table so that it precedes it. firstRowBold is always
        /// passed to AddTable as false here.
        /// </summary>
        public bool AddHeadlineAndTable(int index, string text, object[][] rows, bool firstColBold = true, bool addSeparator = true, bool removeEmpty = true, bool headlineAlways = false, object htmlAttributes = null, bool responsive = false)
        {
            Headline headline = null;

            if (text != null)
            {
                headline = new Headline();
                headline.Index = index;
                headline.Elements.AddText(text);

                Add(headline);
            }

            // AddTable adds nothing and returns false when removeEmpty filters out every row; the
            // method then returns false without a separator.
            if (!AddTable(rows, firstColBold, false, removeEmpty, null, htmlAttributes, responsive))
            {
                // headlineAlways keeps the headline even though no table follows it.
                if (!headlineAlways && headline != null)
                    Remove(headline);

                return false;
            }

            if (addSeparator)
                AddHorizontalLine();

            return true;
        }

        /// <summary>
        /// Converts rows to a jagged array first. mobile switches to the text layout of
        /// AddHeadlineAndBoldTitlesWithTexts instead of a table.
        /// </summary>
        public bool AddHeadlineAndTable(int index, string text, object[,] rows, bool firstColBold = true, bool addSeparator = true, bool removeEmpty = false, bool headlineAlways = false, bool responsive = false, bool mobile = false)
        {
            var jagged = ToJaggedArray(rows);

            if (!mobile)
                return AddHeadlineAndTable(index, text, jagged, firstColBold, addSeparator, removeEmpty, headlineAlways, null, responsive);

            return AddHeadlineAndBoldTitlesWithTexts(index, text, jagged, firstColBold, addSeparator, removeEmpty, headlineAlways, responsive);
        }

        public bool AddHeadlineAndTableAlways(int index, string text, object[,] rows, bool firstColBold = true, bool addSeparator = true, bool removeEmpty = false)
        {
            var jagged = ToJaggedArray(rows);
            return AddHeadlineAndTableAlways(index, text, jagged, firstColBold, addSeparator, removeEmpty);
        }

		/// <summary>
		/// For some reason when html code contain colon the text is generated incorrectly, that's why
		/// the mobile stream uses text colums instead of a table
		/// </summary>
		public bool AddHeadlineAndBoldTitlesWithTexts(int index, string text, object[][] nrows, bool firstColBold = true, bool addSeparator = true, bool removeEmpty = false, bool headlineAlways = false, bool responsive = false)
        {
            Headline headline = null;

            if (text != null)
            {
                headline = new Headline();
                headline.Index = index;
                headline.Elements.AddText(text);

                Add(headline);
            }

            // If no row has every cell filled, the method returns true at once, leaving the
            // headline in place and adding no separator.
            if (removeEmpty)
            {
                var result = nrows.Any(m => m.All(mm => mm != null && !string.IsNullOrEmpty(mm.ToString())));
                if (!result)
                {
                    return true;
                }
            }

            // With removeEmpty only fully filled rows pass. Item2 of each WithIndex pair decides
            // the spacing: when it is not 0, two line breaks precede the row.
            foreach(var item in nrows.Where(m => !removeEmpty || m.All(mm => mm != null && !string.IsNullOrEmpty(mm.ToString()))).WithIndex())
            {
				var row = item.Item1;
				var c = item.Item2;

				if (c != 0)
				{
					AddLineBreak();
					AddLineBreak();
				}

                // Only the first two cells of a row are read: the first as a bold line, and the
                // second as the value written beneath it.
                var firstCol = row[0].ToString();
                AddTextLine(firstCol, false, true);
                
                if (row[1] is TableCol)
                {
                    var tc = row[1] as TableCol;
                    // A TableCol cell must hold exactly one Text element, otherwise Single throws.
                    // Other elements are not supported; other values are written as text, null as
                    // an empty one.
                    Add(tc.Elements.OfType<Text>().Single());
                }
                else if (!(row[1] is Element))
                {
                    var s = row[1] != null ? row[1].ToString() : "";
                    AddText(s);
                }
                else
                {
                    throw new System.NotImplementedException(row[1].GetType().Name)  ;
                }
            }

            if (addSeparator)
                AddHorizontalLine();

            return true;
        }

        public static object[][] ToJaggedArray(object[,] rows)
        {
            return rows.ToJaggedArray<object>();
        }

        /// <summary>
        /// Forwards with headlineAlways set to true, so the headline stays even when the table is
        /// dropped.
        /// </summary>
        public bool AddHeadlineAndTableAlways(int index, string text, object[][] rows, bool firstColBold = true, bool addSeparator = true, bool removeEmpty = false)
        {
            return AddHeadlineAndTable(index, text, rows, firstColBold, addSeparator, removeEmpty, true);
        }

        /// <summary>
        /// Builds a Table without adding it anywhere. Returns null when removeEmpty is set and no
        /// row has every cell non-null with a non-empty ToString.
        /// </summary>
        public Table CreateTable(object[][] rows, bool firstColBold = true, bool firstRowBold = false, bool removeEmpty = true, string cssClass = null, object htmlAttributes = null, bool responsive = false)
        {
            if (removeEmpty)
            {
                var result = rows.Any(m => m.All(mm => mm != null && !string.IsNullOrEmpty(mm.ToString())));
                if (!result)
                {
                    return null;
                }
            }

            var table = new Table();

            // A row is kept only if all its cells are filled, e.g. {'Size', ''} is dropped while
            // {'Size', '12'} stays. Without removeEmpty every row passes.
            foreach (var row in rows.Where(m => !removeEmpty || m.All(mm => mm != null && !string.IsNullOrEmpty(mm.ToString()))))
            {
                var tr = new TableRow();

                bool first = true;
                foreach (var i in row)
                {
                    if (i is TableCol)
                        tr.Elements.Add(i as TableCol);
                    else
                    {
                        var col = new TableCol();
                        tr.Elements.Add(col);

                        // Bold applies to the first cell of each row when firstColBold is set.
                        // With firstRowBold it applies to every cell of the first kept row,
                        // because the table holds no rows until that row is added after this loop.
                        // A null value gives an empty Text.
                        if (i is Element)
                            col.Elements.Add(i as Element);
                        else
                            col.Elements.Add(new Text() { Value = i != null ? i.ToString() : "", Bold = firstColBold && first || firstRowBold && table.Elements.Count == 0 });
                    }

                    first = false;
                }

                // Responsive mode gives every cell the class hidden-xs and appends one visible-xs
                // column that gathers the contents of all cells, separated by line breaks. The
                // same elements then sit in two columns, and their Parent becomes the extra
                // column.
                if (responsive)
                {
                    var smallScreenCol = new TableCol();
                    smallScreenCol.HtmlAttributes = new j<string>("visible-xs");

                    foreach (var col in tr.Elements)
                    {
                        col.HtmlAttributes = new j<string>("hidden-xs");

                        foreach (var ee in col.Elements)
                        {
                            if (smallScreenCol.Elements.Any())
                            {
                                smallScreenCol.Elements.AddLineBreak();
                            }

                            smallScreenCol.Elements.Add(ee);
                        }
                    }

                    tr.Elements.Add(smallScreenCol);
                }

                table.Elements.Add(tr);
            }

            // Class list: 'content' when firstRowBold is set, then cssClass. For example,
            // firstRowBold with cssClass 'wide' gives 'content wide'.
            var classesList = new System.Collections.Generic.List<string>(3);

            if (firstRowBold)
                classesList.Add("content");

            if ((cssClass ?? "").Length > 0)
                classesList.Add(cssClass);

            if (classesList.Count > 0)
                table.HtmlAttributes = new j<string>(string.Join(" ", classesList));

            // A non-null htmlAttributes replaces the class list set above instead of merging with
            // it.
            if (htmlAttributes != null)
                table.HtmlAttributes = htmlAttributes;

            return table;
        }

        /// <summary>
        /// Converts to a jagged array and always passes responsive as false.
        /// </summary>
        public bool AddTable(object[,] rows, bool firstColBold = true, bool firstRowBold = false, bool removeEmpty = true, string cssClass = null, object htmlAttributes = null)
        {
            return AddTable(ToJaggedArray(rows), firstColBold, firstRowBold, removeEmpty, cssClass, htmlAttributes, false);
        }

        /// <summary>
        /// Returns false and adds nothing when CreateTable returns null.
        /// </summary>
        public bool AddTable(object[][] rows, bool firstColBold = true, bool firstRowBold = false, bool removeEmpty = true, string cssClass = null, object htmlAttributes = null, bool responsive = false, bool mobile = false)
        {
            var data = CreateTable(rows, firstColBold, firstRowBold, removeEmpty, cssClass, htmlAttributes, responsive);
            if (data == null)
            {
                return false;
            }

            Add(data);
            return true;
        }

        /// <summary>
        /// Builds a table with a header row from getHeader, then one row per item from getRow, with
        /// an optional separator row after each item. The table is added to this collection before
        /// it is filled.
        /// </summary>
        public Table AddTable<T>(System.Func<object[]> getHeader, System.Func<T, object[]> getRow, System.Collections.Generic.IEnumerable<T> items, bool firstColBold = true, bool firstRowBold = false, object htmlAttributesRow = null, object htmlAttributesCol = null, object htmlAttributesHeader = null, object[] separator = null, System.Func<T, object> getRowHtmlAttributes = null, bool responsive = false)
        {
            var table = new Table();

            Add(table);

            var tr = new TableRow();
            // The header row is added even when getHeader returns null; it is then left without
            // cells.
            tr.Headline = true;

            table.Elements.Add(tr);

            var header = getHeader();

            if (header != null)
            {
                foreach (var hc in header)
                {
                    if (hc is TableCol)
                        tr.Elements.Add(hc as TableCol);
                    else
                    {
                        var col = new TableCol();
                        tr.Elements.Add(col);

                        if (hc is Element)
                            col.Elements.Add(hc as Element);
                        else
                            col.Elements.Add(new Text() { Value = hc.ToString(), Bold = firstRowBold });
                    }
                }

                // Header attributes only fill cells that have none, so a TableCol passed with its
                // own attributes keeps them.
                if (htmlAttributesHeader != null)
                {
                    foreach (var ee in tr.Elements.Where(m => m.HtmlAttributes == null))
                    {
                        ee.HtmlAttributes = htmlAttributesHeader;
                    }
                }

                // Responsive header: every header cell gets hidden-xs, and an empty visible-xs
                // column is appended so that the header has as many cells as the item rows.
                if (responsive)
                {
                    var smallScreenCol = new TableCol();
                    smallScreenCol.HtmlAttributes = new j<string>("visible-xs");

                    foreach (var ee in tr.Elements)
                    {
                        ee.HtmlAttributes = new j<string>("hidden-xs");
                    }

                    tr.Elements.Add(smallScreenCol);
                }
            }

            foreach (var item in items)
            {
                var tr2 = new TableRow();

                if (htmlAttributesRow != null)
                    tr2.HtmlAttributes = htmlAttributesRow;

                // When getRowHtmlAttributes is given, its result overrides htmlAttributesRow, even
                // if that result is null.
                if (getRowHtmlAttributes != null)
                    tr2.HtmlAttributes = getRowHtmlAttributes(item);

                table.Elements.Add(tr2);

                var row = getRow(item);

				// Only the first cell of each item row is bold, and only when firstColBold is set;
				// null values give an empty TableCol.
				var first = true;
                foreach (var i in row)
                {
                    if (i is TableCol)
                        tr2.Elements.Add(i as TableCol);
                    else
                    {
                        var col = new TableCol();
                        tr2.Elements.Add(col);

                        if (i is Element)
                            col.Elements.Add(i as Element);
                        else if (i != null)
                            col.Elements.Add(new Text() { Value = i.ToString(), Bold = firstColBold && first });
                    }

					first = false;
                }

                // Column attributes likewise only fill cells that have no attributes of their own.
                if (htmlAttributesCol != null)
                {
                    foreach (var ee in tr2.Elements.Where(m => m.HtmlAttributes == null))
                    {
                        ee.HtmlAttributes = htmlAttributesCol;
                    }
                }

                // One separator row follows each item row, built from the same separator values
                // each time.
                if (separator != null)
                {

                    var tr3 = new TableRow();
                    table.Elements.Add(tr3);

                    foreach (var i in separator)
                    {
                        if (i is TableCol)
                            tr3.Elements.Add(i as TableCol);
                        else
                        {
                            var col = new TableCol();
                            tr3.Elements.Add(col);

                            if (i is Element)
                                col.Elements.Add(i as Element);
                            else if (i != null)
                                col.Elements.Add(new Text() { Value = i.ToString(), Bold = firstColBold && first });
                        }
                    }
                }

                // Responsive item row: each cell gets hidden-xs. For each cell, the visible-xs
                // column lists the contents of the header cell at the same position, then ': ',
                // then the cell's contents, and it ends with a horizontal line. A header 'Size'
                // over a cell '12' reads 'Size: 12'. The header needs at least as many cells as
                // the row, since it is indexed by cell position.
                if (responsive)
                {
                    var smallScreenCol = new TableCol();
                    smallScreenCol.HtmlAttributes = new j<string>("visible-xs");
                    int i = 0;

                    foreach (var col in tr2.Elements)
                    {
                        col.HtmlAttributes = new j<string>("hidden-xs");

                        if (smallScreenCol.Elements.Any())
                        {
                            smallScreenCol.Elements.AddLineBreak();
                        }

                        foreach (var ee in tr.Elements[i].Elements)
                        {
                            smallScreenCol.Elements.Add(ee);
                        }

                        smallScreenCol.Elements.AddText(": ");

                        foreach (var ee in col.Elements)
                        {
                            smallScreenCol.Elements.Add(ee);
                        }

                        i++;
                    }
                    smallScreenCol.Elements.AddHorizontalLine();

                    tr2.Elements.Add(smallScreenCol);
                }
            }

            // not mobile support i.e no tables
            if (header != null && !responsive)
            {
                table.HtmlAttributes = new j<string>("content");
            }

            return table;
        }

        /// <summary>
        /// Works like the generic AddTable, except that each item produces two rows, one from
        /// getRow and one from getExtraRow, both given htmlAttributesRow, followed by the optional
        /// separator. There is no responsive mode.
        /// </summary>
        public Table AddTableExtraRow<T>(System.Func<object[]> getHeader, System.Func<T, object[]> getRow, System.Func<T, object[]> getExtraRow, System.Collections.Generic.IEnumerable<T> items, bool firstColBold = true, bool firstRowBold = false, object htmlAttributesRow = null, object htmlAttributesCol = null, object htmlAttributesHeader = null, object[] separator = null)
        {
            var table = new Table();
            Add(table);

            var tr = new TableRow();
            tr.Headline = true;

            table.Elements.Add(tr);

            var header = getHeader();

            if (header != null)
            {
                foreach (var hc in header)
                {
                    if (hc is TableCol)
                        tr.Elements.Add(hc as TableCol);
                    else
                    {
                        var col = new TableCol();
                        tr.Elements.Add(col);

                        if (hc is Element)
                            col.Elements.Add(hc as Element);
                        else
                            col.Elements.Add(new Text() { Value = hc.ToString(), Bold = firstRowBold });
                    }
                }

                if (htmlAttributesHeader != null)
                {
                    foreach (var ee in tr.Elements.Where(m => m.HtmlAttributes == null))
                    {
                        ee.HtmlAttributes = htmlAttributesHeader;
                    }
                }
            }

            foreach (var item in items)
            {
                var tr2 = new TableRow();

                if (htmlAttributesRow != null)
                    tr2.HtmlAttributes = htmlAttributesRow;

                table.Elements.Add(tr2);

                var row = getRow(item);

				var first = true;
                foreach (var i in row)
                {
                    if (i is TableCol)
                        tr2.Elements.Add(i as TableCol);
                    else
                    {
                        var col = new TableCol();
                        tr2.Elements.Add(col);

                        if (i is Element)
                            col.Elements.Add(i as Element);
                        else if (i != null)
                            col.Elements.Add(new Text() { Value = i.ToString(), Bold = firstColBold && first });
                    }

					first = false;
                }

                var tr3 = new TableRow();

                if (htmlAttributesRow != null)
                    tr3.HtmlAttributes = htmlAttributesRow;

                table.Elements.Add(tr3);

                var extraRow = getExtraRow(item);

				// The extra row tracks its own first cell, so that cell is bold too when
				// firstColBold is set.
				var first3 = true;
                foreach (var i in extraRow)
                {
                    if (i is TableCol)
                        tr3.Elements.Add(i as TableCol);
                    else
                    {
                        var col = new TableCol();
                        tr3.Elements.Add(col);

                        if (i is Element)
                            col.Elements.Add(i as Element);
                        else if (i != null)
                            col.Elements.Add(new Text() { Value = i.ToString(), Bold = firstColBold && first3 });
                    }

                    first3 = false;
                }

                // Column attributes apply only to the cells of the main row, not to the extra row.
                if (htmlAttributesCol != null)
                {
                    foreach (var ee in tr2.Elements.Where(m => m.HtmlAttributes == null))
                    {
                        ee.HtmlAttributes = htmlAttributesCol;
                    }
                }

                if (separator != null)
                {

                    var tr4 = new TableRow();
                    table.Elements.Add(tr4);

                    foreach (var i in separator)
                    {
                        if (i is TableCol)
                            tr4.Elements.Add(i as TableCol);
                        else
                        {
                            var col = new TableCol();
                            tr4.Elements.Add(col);

                            if (i is Element)
                                tr4.Elements.Add(i as Element);
                            else if (i != null)
                                tr4.Elements.Add(new Text() { Value = i.ToString(), Bold = firstColBold && first });
                        }
                    }
                }
            }

            // Unlike AddTable<T>, 'content' is set whenever getHeader returns a header.
            if (header != null)
            {
                table.HtmlAttributes = new j<string>("content");
            }

            return table;
        }

        /// <summary>
        /// Returns null and adds neither headline nor table when items is empty. Count() enumerates
        /// items once here, and AddTable enumerates it again.
        /// </summary>
        public Table AddHeadlineAndTable<T>(int index, string text, System.Func<object[]> getHeader, System.Func<T, object[]> getRow, System.Collections.Generic.IEnumerable<T> items, bool firstColBold = true, bool firstRowBold = false)
        {
            if (items.Count() == 0)
            {
                return null;
            }

            var headline = new Headline() { Index = index };

            headline.Elements.AddText(text);

            Add(headline);

            return AddTable(getHeader, getRow, items, firstColBold, firstRowBold, null, null, null, null, null, false);
        }

        /// <summary>
        /// Collects matches depth first. First come the direct children that match, tested with
        /// IsInstanceOfType so subclasses match as well, then each child's matches from its own
        /// subtree. For children A (holding B) and C, all of the type, the order is A, C, B.
        /// </summary>
        public Element[] Find(System.Type type)
        {
            var result = new System.Collections.Generic.List<Element>();

            result.AddRange(this.Where(m => type.IsInstanceOfType(m)));

            this.ToList().ForEach(m => result.AddRange(m.Elements.Find(type)));

            return result.ToArray();
        }

        /// <summary>
        /// Same order as Find(Type), with the predicate applied to every element in the tree.
        /// </summary>
        public Element[] Find(System.Func<Element, bool> action)
        {
            var result = new System.Collections.Generic.List<Element>();

            result.AddRange(this.Where(m => action(m)));
            this.ToList().ForEach(m => result.AddRange(m.Elements.Find(action)));

            return result.ToArray();
        }

        /// <summary>
        /// parent is inserted at the position of the first element, then each element is removed
        /// from here and added to parent's collection, which makes parent its Parent. The elements
        /// need not be adjacent. The first one must be in this collection, because IndexOf gives -1
        /// otherwise and Insert rejects that index.
        /// </summary>
        public void Wrap(Element parent, System.Collections.Generic.IEnumerable<Element> elements)
        {
            if (!elements.Any()) return;

            // insert in the index where the first element is
            this.Insert(this.IndexOf(elements.First()), parent);

            foreach (var e in elements)
            {
                Remove(e);
                parent.Elements.Add(e);
            }
        }
    }

    /// <summary>
    /// A node of the markup tree; Elements holds its children.
    /// </summary>
    public class Element
    {
        public Element ()
        {
            // The handler is attached only here, so a collection assigned later through the
            // Elements setter gets no Parent updates.
            Elements = new ElementCollection ();
            Elements.CollectionChanged += Elements_CollectionChanged;
        }

        /// <summary>
        /// Sets Parent to this for every element added to or replaced into Elements. Removing an
        /// element does not clear its Parent, and adding it to another owned collection overwrites
        /// it.
        /// </summary>
        void  Elements_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (var i in e.NewItems)
                {
                    (i as Element).Parent = this;
                }
            }
        }

        public object Tag {
            get; 
			set;
        }

        /// <summary>
        /// Typed as object; the table helpers store either a j&lt;string&gt; value or the caller's
        /// own object here.
        /// </summary>
        public object HtmlAttributes { get; set; }

        public Element Parent { get; set; }
        public ElementCollection Elements { get; set; }

        /// <summary>
        /// Gets all elements contained and the parenting structure of elements.
        /// </summary>
        /// <value>All elements.</value>
        public ElementCollection AllElements
        {
            get
            {
				// Builds a new collection on each get: first the parent's AllElements, recursively
				// up to the root, then this element's children. For a root R with children A and
				// B, where A has child C, A.AllElements yields A, B, C. This collection has no
				// owner, so filling it changes no Parent.
				var result = new ElementCollection();

				if (Parent != null)
				{
					foreach (var me in Parent.AllElements)
					{
						result.Add(me);
					}
				}

                foreach (var e in Elements)
                {
                    result.Add(e);
                }

                return result;
            }
        }
    }
}
