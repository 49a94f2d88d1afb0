/*
 * Shows a web page inside a modal WinForms dialog built on an embedded Chromium browser, and
 * exposes a PluginController to the page's script as "external". Execute loads the URL, parks the
 * window off screen and blocks in ShowDialog; the loading-state handler then centers the window,
 * switches the splash screen and marks the form as loaded. CustomRequestHandler filters each
 * navigation by that loaded flag: after the first load, most addresses are handed to the system
 * browser, while before it, matches in OpenNewWindow open a child FormBrowser. A hidden key
 * combination reveals an address bar with developer and cache buttons.
 */
using CefSharp;
using CefSharp.WinForms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SELTARIX.Components;
using Cursors = System.Windows.Forms.Cursors;

namespace TELSALIA.Prideren.Plugin {
	public class FormBrowser : Form {
		protected string url = null;
		protected string status = null;
		protected PluginController controller = null;
		protected object error;
		
		protected ChromiumWebBrowser browser;
		/// <summary>
		/// Becomes true when a load finishes; from then on OnBeforeBrowse keeps only plugin,
		/// signalr and /CHILI/ addresses inside the form.
		/// </summary>
		protected bool loaded = false;
		/// <summary>
		/// Set while closing so that late loading-state events no longer Invoke onto a closing
		/// form.
		/// </summary>
		protected bool closed = false;
		
		protected bool navigation;

		private IContainer components = null;
		private Panel pnlAdress;
		private SELTARIX.Components.Components.TextBox tbAddress;
		private Label label1;
		private Button button1;
		private Panel pnlFooter;
		private Button btnClose;
		private Panel panel1;
		private ToolStrip pnlHeader;
		private ToolStripButton toolStripButton1;
		private ToolStripButton toolStripButton3;
		private ToolStripButton toolStripButton2;
		private ToolStripButton toolStripButton4;
		private Button button2;
		private ToolStrip tsNavigate;
		private ToolStripButton btnBack;
		private Button button3;
		private Button button4;

		/// <summary>
		/// Maps URL substrings, compared case-insensitively, to the status text passed to a child
		/// window's Execute; the key "*" matches any URL.
		/// </summary>
		public Dictionary<string, string> OpenNewWindow { get; set; }

		public ChromiumWebBrowser WebBrowser => browser;

		/// <summary>
		/// The close button and its footer panel are shown or hidden together.
		/// </summary>
		public bool ShowCloseButton {
			get => this.btnClose.Visible;
			set {
				this.btnClose.Visible = value;
				this.pnlFooter.Visible = value;
			}
		}
		/// <summary>
		/// Setting this refreshes toolbar visibility at once through updateEnabled.
		/// </summary>
		public bool Navigation {
			get => this.navigation;
			set {
				this.navigation = value;
				this.updateEnabled();
			}
		}

		public TimeSpan TimeOut = TimeSpan.FromMinutes(1);

		public FormBrowser(PluginController controller) {
			// Created with an empty address; Execute loads the real page.
			this.browser = new ChromiumWebBrowser("");
			this.browser.BackColor = Color.Black;

			this.browser.LoadingStateChanged += Browser_LoadingStateChanged;
			this.browser.FrameLoadStart += Browser_FrameLoadStart;
			this.browser.PreviewKeyDown += Browser_PreviewKeyDown;
			this.browser.LoadError += Browser_LoadError;

			this.browser.RequestHandler = new CustomRequestHandler(this, controller);
			// The cache lives in a "CEF" folder under local application data, the same folder
			// button4 opens.
			var requestContextSettings = new RequestContextSettings {
				CachePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\CEF"
			};
			this.browser.RequestContext = new RequestContext(requestContextSettings);
			this.browser.KeyboardHandler = new CustomKeyboardHandler(this, controller);
			this.browser.JavascriptObjectRepository.ResolveObject += this.JavascriptObjectRepository_ResolveObject;
			this.browser.MenuHandler = new CustomContextHandler();

			this.browser.Dock = DockStyle.Fill;
			this.Controls.Add(this.browser);

			InitializeComponent();

			CefSharpSettings.WcfEnabled = true;
			this.browser.JavascriptObjectRepository.Settings.LegacyBindingEnabled = true;
			this.browser.JavascriptObjectRepository.NameConverter = new CustomNotCamelCaseJavascriptNameConverter();
			// Legacy binding makes the controller reachable from page script as "external" without
			// an explicit bind call, and the name converter leaves .NET member names unchanged.
			this.browser.JavascriptObjectRepository.Register("external", controller, false, BindingOptions.DefaultBinder);
			this.controller = controller;

			this.tbAddress.Visible = false;
		}

		private static bool IsWebAddress(string url) {
			return Uri.TryCreate(url, UriKind.Absolute, out Uri uri)
				&& (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
		}

		private void JavascriptObjectRepository_ResolveObject(object sender, CefSharp.Event.JavascriptBindingEventArgs e) {
			var repo = e.ObjectRepository;
		}

		private void Browser_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e) {
		}

		private void Browser_FrameLoadStart(object sender, FrameLoadStartEventArgs e) {
		}

		private void Browser_LoadError(object sender, LoadErrorEventArgs e) {
			// Stored as "text - code".
			this.error = $"{e.ErrorText} - {e.ErrorCode}";
		}

		/// <summary>
		/// A child window shares the parent's OpenNewWindow dictionary object, so its own
		/// navigations follow the same rules.
		/// </summary>
		public FormBrowser(FormBrowser other, PluginController controller) : this(controller) {
			this.OpenNewWindow = other.OpenNewWindow;
		}

		/// <summary>
		/// Each conversion returns MemberInfo.Name as it stands, so script sees the exact .NET
		/// member names.
		/// </summary>
		public class CustomNotCamelCaseJavascriptNameConverter : CefSharp.JavascriptBinding.IJavascriptNameConverter {
			string CefSharp.JavascriptBinding.IJavascriptNameConverter.ConvertToJavascript(System.Reflection.MemberInfo memberInfo) => this.ConvertToJavascript(memberInfo);
			protected virtual string ConvertToJavascript(System.Reflection.MemberInfo memberInfo) => ConvertMemberInfoNameToCamelCase(memberInfo);

			string CefSharp.JavascriptBinding.IJavascriptNameConverter.ConvertReturnedObjectPropertyAndFieldToNameJavascript(System.Reflection.MemberInfo memberInfo) => this.ConvertReturnedObjectPropertyAndFieldToNameJavascript(memberInfo);
			protected virtual string ConvertReturnedObjectPropertyAndFieldToNameJavascript(System.Reflection.MemberInfo memberInfo) => ConvertMemberInfoNameToCamelCase(memberInfo);
			protected static string ConvertMemberInfoNameToCamelCase(System.Reflection.MemberInfo memberInfo) => memberInfo.Name;
		}
		public class CustomKeyboardHandler : CefSharp.IKeyboardHandler {
			protected PluginController controller;
			protected FormBrowser form;

			public CustomKeyboardHandler(FormBrowser form, PluginController controller) {
				this.controller = controller;
				this.form = form;
			}
			public bool OnKeyEvent(IWebBrowser chromiumWebBrowser, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey) {
				return false;
			}
			public bool OnPreKeyEvent(IWebBrowser chromiumWebBrowser, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey, ref bool isKeyboardShortcut) {
				// Only key-down events are handled; returning true consumes the key, returning
				// false lets Chromium process it.
				if (type == KeyType.KeyUp) return false;
				
				if (windowsKeyCode == 0x91) {
					// Hands the current main-frame address to the operating system, but only when
					// it is an http or https address.
					var current = this.form.browser.GetMainFrame().Url.ToString();
					if (FormBrowser.IsWebAddress(current)) Process.Start(current);
				} else if (modifiers.HasFlag(CefEventFlags.AltDown) && windowsKeyCode == 0x78) {
					// Eingabebox einblenden
					form.Invoke(new Action((() => {
						// Runs on the form's thread through Invoke; makes the address bar visible
						// and the window resizable, and button2_Click_1 reverses exactly these
						// steps.
						this.form.pnlAdress.Visible = true;
						this.form.tbAddress.Visible = true;
						this.form.MaximizeBox = true;
						this.form.MinimizeBox = true;
						this.form.FormBorderStyle = FormBorderStyle.Sizable;
					})));
				} else  return false;
				return true;
			}
		}

		public class CustomRequestHandler : CefSharp.Handler.RequestHandler {
			protected PluginController controller;
			protected FormBrowser form;

			public CustomRequestHandler(FormBrowser form, PluginController controller) {
				this.controller = controller;
				this.form = form;
			}
			/// <summary>
			/// Returning true cancels the navigation, so the order of checks matters: devtools
			/// pages are allowed, data: and about:blank are cancelled, and "prideren.blob" URLs go
			/// to the controller as downloads instead of loading.
			/// </summary>
			protected override bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect) {
				Trace.WriteLine("Navigating: " + request.Url.ToString());
				if (request.Url.StartsWith("devtools:")) return false;
				if (request.Url.StartsWith("data:")) return true;
				if (request.Url.ToString().Contains("about:blank")) return true;
				if (request.Url.ToString().Contains("prideren.blob")) {
					this.controller.DownloadAnStart(request.Url.ToString());
					return true;
				}
				if (this.form.loaded && !(
						request.Url.ToString().ToLower().Contains("/plugin/")
						|| request.Url.ToString().ToLower().Contains("signalr")
						|| request.Url.ToString().Contains("/CHILI/")
					)
				) {
					if (FormBrowser.IsWebAddress(request.Url.ToString())) {
						Process.Start(request.Url.ToString());
					}
					return true;
				} else if (null != this.form.OpenNewWindow) {
					if ((this.form.OpenNewWindow.Keys.Any(m => request.Url.ToString().ToLower().Contains(m.ToLower())) || this.form.OpenNewWindow.ContainsKey("*")) && this.form.url != request.Url.ToString()) {
						var key = this.form.OpenNewWindow.Keys.SingleOrDefault(m => request.Url.ToString().ToLower().Contains(m.ToLower())) ?? "*";
						var url = request.Url.ToString();
						// The engine calls this handler off the UI thread: the new window is opened on the form's thread.
						this.form.BeginInvoke(new Action(() => {
							// The child gets its own controller derived from the parent's; its
							// Execute blocks in ShowDialog inside this queued call.
							var child = new PluginController(this.controller);
							FormBrowser childForm = new FormBrowser(this.form, child);
							child.Browser = childForm;
							childForm.Execute(url, this.form.OpenNewWindow[key]);
						}));
						return true;
					}
				}
				return false;
			}
		}
		public class CustomContextHandler : CefSharp.IContextMenuHandler {
			public void OnBeforeContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model) {
				// Emptying the model leaves no context-menu entries to show.
				model.Clear();
			}

			public bool OnContextMenuCommand(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags) {
				return false;
			}

			public void OnContextMenuDismissed(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame) {
			}

			public bool RunContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback) {
				return false;
			}
		}

		/// <summary>
		/// Blocks until the dialog closes and returns true only when DialogResult is OK, which the
		/// close button sets. The finally block detaches the form from the controller even when
		/// loading or showing throws.
		/// </summary>
		public bool Execute(string url, string status) {
			this.url = url;
			this.status = status;
			this.tbAddress.Text = this.url;
			this.controller.Browser = this;
			try {
				this.loaded = false;
				this.DialogResult = DialogResult.Ignore;
				// A small window placed at Top -9999 stays out of sight until the loading-state
				// handler centers it after the first load.
				this.Width = 100;
				this.Height = 100;
				this.Top = -9999;
				this.browser.LoadUrl(url);
				this.updateEnabled();
				this.ShowDialog(this.controller.Parameters.ParentWnd);
				this.updateEnabled();
				return this.DialogResult == DialogResult.OK;
			} finally {
				this.controller.Browser = null;
			}
		}

		/// <summary>
		/// The form is disposed once Execute returns, so its result must be read from the return
		/// value.
		/// </summary>
		public static bool Navigate(PluginController controller, Win32Window parentWindow, string url, string status, Dictionary<string, string> openNewWindow = null) {
			using (var browser = new FormBrowser(controller)) {
				browser.OpenNewWindow = openNewWindow;
				return browser.Execute(url, status);
			}
		}

		private void webBrowser1_Navigated(object sender, WebBrowserNavigatedEventArgs e) {

		}

		private void webBrowser1_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e) {

		}

		private void Browser_LoadingStateChanged(object sender, LoadingStateChangedEventArgs e) {
			// Loading events arrive off the UI thread, hence the closed check and Invoke before
			// touching controls or the splash screen.
			if (this.closed) return;
			this.Invoke(new Action(() => {
				if (!e.IsLoading) {
					CenterToScreen();
					this.controller.HideSplash();
					this.loaded = true;
				} else {
					this.controller.ShowSplash(this.status);
				}
				this.updateEnabled();
			}));
		}

		private void webBrowser1_Navigating(object sender, WebBrowserNavigatingEventArgs e) {
		}

		private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e) {
			this.loaded = true;
			this.updateEnabled();
		}

		private void button1_Click(object sender, EventArgs e) {
			this.browser.LoadUrl(this.tbAddress.Text);
		}

		private void FormBrowser_KeyUp(object sender, KeyEventArgs e) {
		}

		private void button2_Click(object sender, EventArgs e) {
			this.DialogResult = DialogResult.OK;
		}

		private void toolStripButton1_Click(object sender, EventArgs e) {
			Process.Start("https://www.contoso.example/de-DE/Leistungen/Newsletter/Anmeldung");
		}

		private void toolStripButton3_Click(object sender, EventArgs e) {
			Process.Start("https://www.contoso.example/de-DE/Anfahrt");
		}

		private void toolStripButton2_Click(object sender, EventArgs e) {
			Process.Start("https://www.contoso.example/de-DE/Vertrieb");
		}
		private void toolStripButton4_Click(object sender, EventArgs e) {
			Process.Start("https://www.contoso.example/de-DE/Hilfe");
		}

		public void SetWindowSize(int width, int height, bool resizable) {
			// Resizes by the gap between requested and current browser size. Example: browser 800
			// wide in a form 816 wide, request 1000: the form grows by 200 to 1016, leaving the
			// browser at 1000.
			this.Width += width - this.WebBrowser.Width;
			this.Height += height - this.WebBrowser.Height;
			this.MaximizeBox = resizable;
			this.MinimizeBox = resizable;
			this.FormBorderStyle = resizable ? FormBorderStyle.Sizable : FormBorderStyle.FixedDialog;
			CenterToScreen();
		}

		private void button2_Click_1(object sender, EventArgs e) {
			this.pnlAdress.Visible = false;
			this.tbAddress.Visible = false;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
		}

		private void btnBack_Click(object sender, EventArgs e) {
			this.browser.Back();
		}

		/// <summary>
		/// The back button appears only while the browser has history to go back to.
		/// </summary>
		private void updateEnabled() {
			this.tsNavigate.Visible = this.navigation;
			this.btnBack.Visible = this.browser.CanGoBack;
		}

		private void button3_Click(object sender, EventArgs e) {
			this.browser.ShowDevTools();
		}

		private void FormBrowser_FormClosing(object sender, FormClosingEventArgs e) {
			this.closed = true;
		}

		private void button4_Click(object sender, EventArgs e) {
			// Opens the cache folder configured in the constructor.
			Process.Start(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\CEF");
		}

		protected override void Dispose(bool disposing) {
			// Disposes designer components; the base call handles the child controls.
			if (disposing && (this.components != null)) {
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout: the address panel and footer start hidden, and the bottom strip holds
		/// the four link buttons.
		/// </summary>
		private void InitializeComponent() {
			ComponentResourceManager resources = new ComponentResourceManager(typeof(FormBrowser));
			this.pnlAdress = new Panel();
			this.button3 = new Button();
			this.button2 = new Button();
			this.button1 = new Button();
			this.tbAddress = new SELTARIX.Components.Components.TextBox();
			this.label1 = new Label();
			this.pnlFooter = new Panel();
			this.btnClose = new Button();
			this.panel1 = new Panel();
			this.pnlHeader = new ToolStrip();
			this.toolStripButton1 = new ToolStripButton();
			this.toolStripButton3 = new ToolStripButton();
			this.toolStripButton2 = new ToolStripButton();
			this.toolStripButton4 = new ToolStripButton();
			this.tsNavigate = new ToolStrip();
			this.btnBack = new ToolStripButton();
			this.button4 = new Button();
			this.pnlAdress.SuspendLayout();
			this.pnlFooter.SuspendLayout();
			this.panel1.SuspendLayout();
			this.pnlHeader.SuspendLayout();
			this.tsNavigate.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlAdress
			// 
			this.pnlAdress.Controls.Add(this.button4);
			this.pnlAdress.Controls.Add(this.button3);
			this.pnlAdress.Controls.Add(this.button2);
			this.pnlAdress.Controls.Add(this.button1);
			this.pnlAdress.Controls.Add(this.tbAddress);
			this.pnlAdress.Controls.Add(this.label1);
			this.pnlAdress.Dock = DockStyle.Top;
			this.pnlAdress.Location = new Point(0, 30);
			this.pnlAdress.Name = "pnlAdress";
			this.pnlAdress.Size = new Size(916, 28);
			this.pnlAdress.TabIndex = 2;
			this.pnlAdress.Visible = false;
			// 
			// button3
			// 
			this.button3.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
			this.button3.Location = new Point(812, 2);
			this.button3.Name = "button3";
			this.button3.Size = new Size(62, 21);
			this.button3.TabIndex = 4;
			this.button3.Text = "DEV";
			this.button3.UseVisualStyleBackColor = true;
			this.button3.Click += new EventHandler(this.button3_Click);
			// 
			// button2
			// 
			this.button2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
			this.button2.Location = new Point(880, 2);
			this.button2.Name = "button2";
			this.button2.Size = new Size(24, 21);
			this.button2.TabIndex = 3;
			this.button2.Text = "X";
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new EventHandler(this.button2_Click_1);
			// 
			// button1
			// 
			this.button1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
			this.button1.Location = new Point(642, 4);
			this.button1.Name = "button1";
			this.button1.Size = new Size(79, 21);
			this.button1.TabIndex = 2;
			this.button1.Text = "Gehe zu";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new EventHandler(this.button1_Click);
			// 
			// tbAddress
			// 
			this.tbAddress.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.tbAddress.Location = new Point(64, 3);
			this.tbAddress.Name = "tbAddress";
			this.tbAddress.NullableSelector = null;
			this.tbAddress.Size = new Size(572, 20);
			this.tbAddress.TabIndex = 1;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new Point(12, 6);
			this.label1.Name = "label1";
			this.label1.Size = new Size(45, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Adresse";
			// 
			// pnlFooter
			// 
			this.pnlFooter.Controls.Add(this.btnClose);
			this.pnlFooter.Dock = DockStyle.Bottom;
			this.pnlFooter.Location = new Point(0, 527);
			this.pnlFooter.Name = "pnlFooter";
			this.pnlFooter.Size = new Size(916, 36);
			this.pnlFooter.TabIndex = 3;
			this.pnlFooter.Visible = false;
			// 
			// btnClose
			// 
			this.btnClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btnClose.Location = new Point(829, 6);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new Size(75, 23);
			this.btnClose.TabIndex = 0;
			this.btnClose.Text = "Schließen";
			this.btnClose.UseVisualStyleBackColor = true;
			this.btnClose.Click += new EventHandler(this.button2_Click);
			// 
			// panel1
			// 
			this.panel1.BackColor = Color.WhiteSmoke;
			this.panel1.Controls.Add(this.pnlHeader);
			this.panel1.Dock = DockStyle.Bottom;
			this.panel1.Location = new Point(0, 563);
			this.panel1.Name = "panel1";
			this.panel1.Size = new Size(916, 25);
			this.panel1.TabIndex = 4;
			// 
			// pnlHeader
			// 
			this.pnlHeader.BackColor = Color.FromArgb(165, 202, 106);
			this.pnlHeader.GripStyle = ToolStripGripStyle.Hidden;
			this.pnlHeader.Items.AddRange(new ToolStripItem[] {
				this.toolStripButton1,
				this.toolStripButton3,
				this.toolStripButton2,
				this.toolStripButton4});
			this.pnlHeader.Location = new Point(0, 0);
			this.pnlHeader.Name = "pnlHeader";
			this.pnlHeader.Padding = new Padding(4);
			this.pnlHeader.Size = new Size(916, 30);
			this.pnlHeader.TabIndex = 0;
			this.pnlHeader.Text = "toolStrip1";
			// 
			// toolStripButton1
			// 
			this.toolStripButton1.ForeColor = Color.White;
			this.toolStripButton1.ImageTransparentColor = Color.Magenta;
			this.toolStripButton1.Name = "toolStripButton1";
			this.toolStripButton1.Size = new Size(67, 19);
			this.toolStripButton1.Text = "Newsletter";
			this.toolStripButton1.Click += new EventHandler(this.toolStripButton1_Click);
			// 
			// toolStripButton3
			// 
			this.toolStripButton3.ForeColor = Color.White;
			this.toolStripButton3.ImageTransparentColor = Color.Magenta;
			this.toolStripButton3.Name = "toolStripButton3";
			this.toolStripButton3.Size = new Size(54, 19);
			this.toolStripButton3.Text = "Zentrale";
			this.toolStripButton3.Click += new EventHandler(this.toolStripButton3_Click);
			// 
			// toolStripButton2
			// 
			this.toolStripButton2.ForeColor = Color.White;
			this.toolStripButton2.ImageTransparentColor = Color.Magenta;
			this.toolStripButton2.Name = "toolStripButton2";
			this.toolStripButton2.Size = new Size(51, 19);
			this.toolStripButton2.Text = "Vertrieb";
			this.toolStripButton2.Click += new EventHandler(this.toolStripButton2_Click);
			// 
			// toolStripButton4
			// 
			this.toolStripButton4.ForeColor = Color.White;
			this.toolStripButton4.ImageTransparentColor = Color.Magenta;
			this.toolStripButton4.Name = "toolStripButton4";
			this.toolStripButton4.Size = new Size(36, 19);
			this.toolStripButton4.Text = "Hilfe";
			this.toolStripButton4.Click += new EventHandler(this.toolStripButton4_Click);
			// 
			// tsNavigate
			// 
			this.tsNavigate.BackColor = Color.FromArgb(165, 202, 106);
			this.tsNavigate.GripStyle = ToolStripGripStyle.Hidden;
			this.tsNavigate.Items.AddRange(new ToolStripItem[] {
				this.btnBack});
			this.tsNavigate.Location = new Point(0, 0);
			this.tsNavigate.Name = "tsNavigate";
			this.tsNavigate.Padding = new Padding(4);
			this.tsNavigate.Size = new Size(916, 30);
			this.tsNavigate.TabIndex = 5;
			this.tsNavigate.Text = "toolStrip1";
			// 
			// btnBack
			// 
			this.btnBack.Font = new Font("Segoe UI", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			this.btnBack.ForeColor = Color.White;
			this.btnBack.ImageTransparentColor = Color.Magenta;
			this.btnBack.Name = "btnBack";
			this.btnBack.Size = new Size(60, 19);
			this.btnBack.Text = "« Zurück";
			this.btnBack.Click += new EventHandler(this.btnBack_Click);
			// 
			// button4
			// 
			this.button4.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
			this.button4.Location = new Point(749, 3);
			this.button4.Name = "button4";
			this.button4.Size = new Size(62, 21);
			this.button4.TabIndex = 5;
			this.button4.Text = "Cache";
			this.button4.UseVisualStyleBackColor = true;
			this.button4.Click += new EventHandler(this.button4_Click);
			// 
			// FormBrowser
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(916, 588);
			this.Controls.Add(this.pnlAdress);
			this.Controls.Add(this.pnlFooter);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.tsNavigate);
			this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.Name = "FormBrowser";
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "Contoso";
			this.FormClosing += new FormClosingEventHandler(this.FormBrowser_FormClosing);
			this.KeyUp += new KeyEventHandler(this.FormBrowser_KeyUp);
			this.pnlAdress.ResumeLayout(false);
			this.pnlAdress.PerformLayout();
			this.pnlFooter.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.pnlHeader.ResumeLayout(false);
			this.pnlHeader.PerformLayout();
			this.tsNavigate.ResumeLayout(false);
			this.tsNavigate.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
